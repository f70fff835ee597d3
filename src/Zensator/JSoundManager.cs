using UnityEngine;

namespace Zensator
{
    public class JSoundManager : JSingleton<JSoundManager>
    {
        /// <summary>
        /// Plays the clip as background music on this object's AudioSource. The same clip already
        /// playing is left running unless restart is set.
        /// </summary>
        public void PlayBGM(string fileName, bool loop, bool restart)
        {
            AudioClip clip = JAssetManager.GetAsset("04. Sounds/" + fileName, true) as AudioClip;

            AudioSource source = GetComponent<AudioSource>();
            if (null == source)
            {
                source = gameObject.AddComponent<AudioSource>();
            }

            if (false == restart && source.isPlaying && source.clip == clip)
            {
                source.loop = loop;
                return;
            }

            source.clip = clip;
            source.loop = loop;
            source.Play();
        }
    }
}

using System;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public class JSceneManager : JSingleton<JSceneManager>
    {
        /// <summary>
        /// Scenes are JScene objects kept inactive until chosen. The others are deactivated first
        /// (unless additive), then the one named sceneName is activated. All of it happens before
        /// this returns, so the new scene's OnEnable has already run.
        /// </summary>
        public Task ChangeScene(string sceneName, Action onLoaded = null, object param = null, bool additive = false)
        {
            JScene nextScene = null;
            foreach (JScene scene in Resources.FindObjectsOfTypeAll<JScene>())
            {
                if (scene.gameObject.name == sceneName)
                {
                    nextScene = scene;
                }
                else if (false == additive)
                {
                    scene.gameObject.SetActive(false);
                }
            }

            if (null == nextScene)
            {
                Debug.LogError("[JSceneManager] ChangeScene: no scene named " + sceneName);
                return Task.CompletedTask;
            }

            nextScene.gameObject.SetActive(true);
            onLoaded?.Invoke();
            return Task.CompletedTask;
        }
    }
}

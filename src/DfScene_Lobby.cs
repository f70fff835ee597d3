/*
 * Shows the lobby window whenever this scene component is enabled and hides it when disabled.
 */
using System.Runtime.Serialization.Formatters.Binary;
using DG.Tweening;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace Zensator.DinoFireFighter
{
    public class DfScene_Lobby : JScene
    {
        public GameObject Window_Lobby;


        public override void OnEnable()
        {
            base.OnEnable();

            Window_Lobby.SetActive( true );
        }
        public override void OnDisable()
        {
            // A destroyed Unity object compares equal to null, so this skips the hide during
            // teardown.
            if ( null != Window_Lobby )
            {
                Window_Lobby.SetActive( false );
            }

            base.OnDisable();
        }
    }
}

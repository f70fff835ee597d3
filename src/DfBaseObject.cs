/*
 * Gives Unity components a base class whose properties reach shared scene and avatar objects
 * through the DfRoot singleton. Each property reads DfRoot.Instance on every access, so nothing is
 * cached. The four scene and avatar properties go one step further through Root, so they throw
 * NullReferenceException while DfRoot.Instance is null.
 */
using System.Runtime.Serialization.Formatters.Binary;
using DG.Tweening;

using UnityEngine;
using UnityEngine.SceneManagement;
using Newtonsoft.Json;


namespace Zensator.DinoFireFighter
{
    public class DfBaseObject : MonoBehaviour
    {
        public DfRoot Root
        {
            get
            {
                return DfRoot.Instance;
            }
        }


        public DfScene_Lobby Scene_Lobby
        {
            get
            {
                return Root.Scene_Lobby;
            }
        }
        public DfScene_MainGame Scene_MainGame
        {
            get
            {
                return Root.Scene_MainGame;
            }
        }


        public DfAvatar MainAvatar
        {
            get
            {
                return Root.MainAvatar;
            }
        }
        public DfAvatarPlayerController MainAvatarController
        {
            get
            {
                return Root.MainAvatarController;
            }
        }
    }
}

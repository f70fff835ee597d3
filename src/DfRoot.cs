/*
 * Acts as a single scene-wide hub holding the scene and sound managers, the lobby and main-game
 * scenes, the main avatar, game settings and item data. Awake publishes the static instance, sets
 * up asset loading and the GUI path, and seeds virtual data, then Start loads the configured start
 * scene. Screen fades tween the alpha of one shared image over one second.
 */
using System;
using DG.Tweening;
using Zensator;
using UnityEngine;
using UnityEngine.UI;

namespace Zensator.DinoFireFighter
{
    public class DfRoot : MonoBehaviour
    {
        #region Main


        [Serializable]
        public class NManager
        {
            public JSceneManager SceneManager;
            public JSoundManager SoundManager;
            public DfScene_Lobby Scene_Lobby;
            public DfScene_MainGame Scene_MainGame;
            public DfAvatar MainAvatar;
        }

        public NManager Manager = new NManager();

        public DfScene_Lobby Scene_Lobby => Manager.Scene_Lobby;

        public DfScene_MainGame Scene_MainGame => Manager.Scene_MainGame;

        public DfAvatar MainAvatar => Manager.MainAvatar;

        public Camera MainCamera { get; set; }

        /// <summary>
        /// The `as` cast yields null when the avatar's controller is not a
        /// DfAvatarPlayerController.
        /// </summary>
        public DfAvatarPlayerController MainAvatarController => MainAvatar.AvatarController as DfAvatarPlayerController;

        #endregion

        [Serializable]
        public class NGameSetting
        {
            public Image FadeInOutImage;

            public bool Sound = true;
            public bool FadeInOut = true;

            public int StartStage = 1;
            public float GameSpeed = 1.0F;

            public int MaxLevelPerStage = 5;
            public string StartScene = "DfScene_Lobby";
        }

        public NGameSetting GameSetting = new NGameSetting();

        /// <summary>
        /// Indexed by eItemType cast to int; six slots.
        /// </summary>
        public DfDataInfo_Item[] ItemInfos = new DfDataInfo_Item[6];

        public static DfRoot Instance;

        public void Awake()
        {
            // Assigned in Awake so other components can reach it from their own Start.
            Instance = this;

            JAssetManager.DefaultAssetType = eAssetType.UnityResources;
            JWindow_base.GuiPath = "05. Gui/";

            DfNetDataCenter.InitVirtualDatas();
        }



        public void Start()
        {
            changeStartScene();
        }

        void changeStartScene()
        {
            Manager.SceneManager.ChangeScene(GameSetting.StartScene).WrapErrors();
            return;
        }

        public void ChangeToLobby()
        {
            Manager.SceneManager.ChangeScene("DfScene_Lobby").WrapErrors();
            return;
        }

        public void ChangeToStageSelect()
        {
            ChangeToLobby();
            // Activates the Stage popup on the lobby window held in Manager, right after the scene
            // change is requested.
            Scene_Lobby.Window_Lobby.GetComponent<DfWindow_Lobby>().ActivePopUp(DfWindow_Lobby.ePopupType.Stage);
        }


        public DfDataInfo_Item GetItemInfo(eItemType itemType)
        {
            // An item type whose integer value is 6 or more throws IndexOutOfRangeException.
            return ItemInfos[(int)itemType];
        }

        public void FadeIn(Action onComplete = null)
        {
            GameSetting.FadeInOutImage.gameObject.SetActive(true);
            // The image is activated before fading to full opacity, and the callback runs only
            // once it is opaque.
            GameSetting.FadeInOutImage.DOFade(1F, 1F).SetEase(Ease.InCirc).onComplete = () =>
            {
                onComplete?.Invoke();
            };
        }

        public void FadeOut(Action onComplete = null)
        {
            // With no active fade image, nothing is tweened and the callback runs at once.
            if (!GameSetting.FadeInOutImage.gameObject.activeSelf)
            {
                onComplete?.Invoke();
                return;
            }

            GameSetting.FadeInOutImage.DOFade(0F, 1F).SetEase(Ease.InCirc).onComplete = () =>
            {
                onComplete?.Invoke();
                // The image is hidden after the callback, so the next FadeOut without a FadeIn
                // returns immediately.
                GameSetting.FadeInOutImage.gameObject.SetActive(false);
            };
        }

    }
}

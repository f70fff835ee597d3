/*
 * Runs one playable level of the main game scene. Enabling the component pauses play, starts
 * loading the level chosen in DfNetDataCenter and fades the screen; disabling it tears that level
 * down. OpenLevel is the central path: it stores the stage and level, removes any previous level
 * object, spawns the level prefab and its tutorials, rebuilds the minimap icons from the level's
 * item and AI children, and finally switches the game to Playing. Update counts down the shared
 * GameTimer only while Playing, using a time-scaled delta. Restart and next-level calls reuse
 * OpenLevel with the same static stage and level fields.
 */
using System;
using System.Threading.Tasks;
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;

namespace Zensator
{
    namespace DinoFireFighter
    {
        public class DfScene_MainGame : JScene
        {
            [Serializable]
            public class NSetting
            {
                public DfWindow_MainGame Window_MainGame;
                public DfWindow_Tutorial Window_Tutorial;
            }

            /// <summary>
            /// Assigned in Awake, so it points at the most recently awakened scene object.
            /// </summary>
            public static DfScene_MainGame Instance = null;
            public NSetting Setting = new NSetting();
            public static float TimeScale = 1f;
            /// <summary>
            /// Recomputed every frame in Update as Time.deltaTime times TimeScale, for example 0.02
            /// * 2 = 0.04, and kept static so other code can read the same scaled step.
            /// </summary>
            public static float DeltaTime;

            public DfRoot Root
            {
                get { return DfRoot.Instance; }
            }
            public DfAvatar MainAvatar
            {
                get { return Root.MainAvatar; }
            }
            public DfAvatarPlayerController MainAvatarController
            {
                get { return Root.MainAvatarController; }
            }

            private DfStageGameMap _gameLevelRoot = null;

            public DfStageGameMap GameLevelRoot
            {
                get { return _gameLevelRoot; }
            }

            public void Awake()
            {
                Instance = this;

                // Wired in Awake because Unity runs Awake before OnEnable, and OpenLevel, started
                // from OnEnable, calls DfWindow_Tutorial.Instance.
                DfWindow_Tutorial.Instance = Setting.Window_Tutorial;
            }
            public override void OnEnable()
            {
                base.OnEnable();

                // Pausing first keeps Update from draining GameTimer while the level is still
                // loading; OpenLevel switches to Playing only at its end.
                DfNetDataCenter.GameState = eGameState.Pause;

                Setting.Window_MainGame.gameObject.SetActive(true);

                JEventHandler.RegisterEvent<float>("OnChangeTimeScale", OnChangeTimeScale);
                
                // The task is not awaited, so the fade below starts while loading continues.
                OpenLevel(DfNetDataCenter.Stage, DfNetDataCenter.GameLevel).WrapErrors();

                DfRoot.Instance.FadeOut(null);
            }
            public override void OnDisable()
            {
                base.OnDisable();

                // Removes the handler registered by name in OnEnable, so a disabled scene no
                // longer receives the event.
                JEventHandler.UnregisterEvent("OnChangeTimeScale");

                // Guarded because the scene can be disabled before any level has finished loading.
                if(null != _gameLevelRoot)
                {
                    Destroy(_gameLevelRoot.gameObject);
                }

                if(null != Setting.Window_MainGame)
                {
                    Setting.Window_MainGame.gameObject.SetActive(false);
                }

                CloseLevel();
            }

            public void Update()
            {
                DeltaTime = Time.deltaTime * TimeScale;

                // The timer counts down only in the Playing state.
                if(eGameState.Playing == DfNetDataCenter.GameState)
                {
                    DfNetDataCenter.GameTimer -= DeltaTime;
                    // Clamped at zero, for example 0.01 - 0.04 = -0.03 becomes 0, and the retry
                    // popup is then opened.
                    if(0f > DfNetDataCenter.GameTimer)
                    {
                        DfNetDataCenter.GameTimer = 0;
                        Setting.Window_MainGame.OpenRetryPopup();
                    }
                }
            }

            public async Task OpenLevel(int stage, int level)
            {
                // Stored before anything is awaited, because the minimap rate index below reads
                // these static fields rather than the parameters.
                DfNetDataCenter.Stage = stage;
                DfNetDataCenter.GameLevel = level;

                // The old level is destroyed before the await, so two levels never sit under this
                // transform at once.
                if(null != _gameLevelRoot)
                {
                    Destroy(_gameLevelRoot.gameObject);
                }

                await PreloadAssets();

                // The prefab path pads both numbers to two digits: stage 1, level 3 gives "01.
                // Levels/Level01-03", spawned as a child of this scene.
                GameObject gameLevel = await JAssetManager.InstantiateAsync(string.Format("01. Levels/Level{0:00}-{1:00}", stage, level), Vector3.zero, Quaternion.identity, transform, false);

                // Tutorial names use unpadded numbers, such as "Popup_1-3"; level 1 additionally
                // gets "Popup_1_Cause_of_the_fire".
                DfWindow_Tutorial.Instance.CreateTutorial(string.Format("Popup_{0}-{1}", stage, level)).WrapErrors();
                if(1 == level)
                    DfWindow_Tutorial.Instance.CreateTutorial(string.Format("Popup_{0}_Cause_of_the_fire", stage)).WrapErrors();

                // The level prefab's root must carry DfStageGameMap, and OnStartGameLevel runs
                // before the minimap is built from its MapInfos.
                _gameLevelRoot = gameLevel.GetComponent<DfStageGameMap>();
                _gameLevelRoot.OnStartGameLevel();
                //MiniMap
                DfStageGameMap.MapInfo _mapInfo = _gameLevelRoot.GetComponent<DfStageGameMap>().MapInfos;
                // The previous level's icons go first, however the level was left.
                DfWindow_MainGame.Instance.DestroyMiniMapIcons();
                // Both arrays are sized by child count so slot i lines up with child i in the
                // loops below.
                DfWindow_MainGame.Instance.MiniMap_Items = new DfWindow_MainGame.NMiniMap_Icon[_mapInfo.Items.transform.childCount];
                DfWindow_MainGame.Instance.MiniMap_Avatars = new DfWindow_MainGame.NMiniMap_Icon[_mapInfo.AIAvatars.transform.childCount];
               int itemChildCount = _mapInfo.Items.transform.childCount;
               int aiChildCount = _mapInfo.AIAvatars.transform.childCount;

                Vector2 mapSize = new Vector2(_mapInfo.SizeX, _mapInfo.SizeZ);

                RectTransform minimapRectTransform = DfWindow_MainGame.Instance.MiniMap.GetComponent<RectTransform>();
                Vector2 minimapSize = new Vector2(minimapRectTransform.rect.width, minimapRectTransform.rect.height);

                // The scale follows the longer map axis. With a 100x50 map, a 200-wide minimap and
                // rate 1, multiple = 100 / 200 * 1 = 0.5.
                float multiple;
                if (mapSize.x >= mapSize.y)
                {
                    // MinimapRate holds five entries per stage: stage 2, level 3 reads index
                    // (2-1)*5 + 3-1 = 7.
                    multiple = mapSize.x / minimapSize.x * DfWindow_MainGame.Instance.MinimapRate[(DfNetDataCenter.Stage - 1) * 5 + DfNetDataCenter.GameLevel - 1];
                }
                else
                {
                    multiple=  mapSize.y / minimapSize.y * DfWindow_MainGame.Instance.MinimapRate[(DfNetDataCenter.Stage - 1) * 5 + DfNetDataCenter.GameLevel - 1];
                }


                for (int i =0; i < itemChildCount; i ++)
                {
                    Transform child = _mapInfo.Items.transform.GetChild(i);
                    Vector3 childPosition = child.transform.position;

                    // The item type doubles as a child index into the icon prefab container, so
                    // type 2 takes its third child.
                    int type = (int)child.GetComponent<DfMapItem>().NetData.ItemType;

                    Transform iconTransform = Instantiate(DfWindow_MainGame.Instance.MiniMap_IconPrefabs.transform.GetChild(type));
                    // The copy is reset and moved under the icon container; its real placement
                    // comes from anchoredPosition below.
                    iconTransform.position = new Vector3(0, 0, 0);
                    iconTransform.SetParent(DfWindow_MainGame.Instance.MiniMap_Icons.transform);
                    iconTransform.gameObject.SetActive(true);

                    DfWindow_MainGame.Instance.MiniMap_Items[i]=new DfWindow_MainGame.NMiniMap_Icon();
                    DfWindow_MainGame.Instance.MiniMap_Items[i].Key = child.GetComponent<DfMapItem>().NetData.Key;
                    DfWindow_MainGame.Instance.MiniMap_Items[i].Prefab = iconTransform.gameObject;


                    // World x and z become minimap x and y, and height is dropped; with multiple
                    // 0.5, an item at x=40, z=10 lands at (20, 5).
                    DfWindow_MainGame.Instance.MiniMap_Items[i].Prefab.GetComponent<RectTransform>().anchoredPosition = new Vector3(multiple*childPosition.x, multiple * childPosition.z, 0);


                }
                for (int i = 0; i < aiChildCount;i++)
                {
                    Transform child = _mapInfo.AIAvatars.transform.GetChild(i);

                    // Only children that carry an AI controller receive an icon.
                    if (null == child.GetComponent<DfAvatarAIController>())
                        continue;
                    Vector3 childPosition = child.transform.position;

                    // Child 6 of the icon prefab container serves every AI avatar, whatever its
                    // type.
                    Transform iconTransform = Instantiate(DfWindow_MainGame.Instance.MiniMap_IconPrefabs.transform.GetChild(6));
                    iconTransform.position = new Vector3(0, 0, 0);
                    iconTransform.SetParent(DfWindow_MainGame.Instance.MiniMap_Icons.transform);
                    iconTransform.gameObject.SetActive(true);
                    DfWindow_MainGame.Instance.MiniMap_Avatars[i] = new DfWindow_MainGame.NMiniMap_Icon();
                    DfWindow_MainGame.Instance.MiniMap_Avatars[i].Key = child.GetComponent<DfAvatar>().Key;
                    DfWindow_MainGame.Instance.MiniMap_Avatars[i].Prefab = iconTransform.gameObject;
                    DfWindow_MainGame.Instance.MiniMap_Avatars[i].Prefab.GetComponent<RectTransform>().anchoredPosition = new Vector3(multiple * childPosition.x, multiple * childPosition.z, 0);
                }
                // A tutorial popup is chosen first, and its dialog index is reset to -1
                // afterwards.
                DfWindow_MainGame.Instance.Popup_InitTutorial.Root.GetComponent<DfWindow_InitTutorial>().PopupChooseTutorial();
                DfWindow_MainGame.Instance.Popup_InitTutorial.Root.GetComponent<DfWindow_InitTutorial>().CurrentDialogIndex = -1;

                Setting.Window_MainGame.RefreshWindow();

                // Called last, so the countdown starts only once the level, tutorials and minimap
                // exist.
                PlayLevel();
            }

            public void CloseLevel()
            {
                // Removes only the tutorials; the level object itself is destroyed by OnDisable or
                // the next OpenLevel.
                DfWindow_Tutorial.Instance.DeleteTutorial();
            }

            public void PlayLevel()
            {
                DfNetDataCenter.GameState = eGameState.Playing;
            }
            public void PauseLevel()
            {
                DfNetDataCenter.GameState = eGameState.Pause;
            }

            public void RestartLevel()
            {
                // Tutorials are cleared first because OpenLevel creates them again for the same
                // stage and level.
                CloseLevel();

                OpenLevel(DfNetDataCenter.Stage, DfNetDataCenter.GameLevel).WrapErrors();
            }

            /// <summary>
            /// With MaxLevelPerStage 5 and level 5, the counter becomes 6 and the method returns
            /// false without opening anything, leaving GameLevel at 6.
            /// </summary>
            public bool OpenNextLevel()
            {
                DfNetDataCenter.GameLevel++;
                if(DfNetDataCenter.GameLevel > Root.GameSetting.MaxLevelPerStage)
                {
                    Debug.Log("Last Level");
                    return false;
                }

                OpenLevel(DfNetDataCenter.Stage, DfNetDataCenter.GameLevel).WrapErrors();

                return true;
            }

            public async Task PreloadAssets()
            {
                // The download is skipped whenever the asset lookup already returns an object.
                if(null != JAssetManager.GetAsset("HudPrefabName", false))
                    return;

                await JAssetManager.LoadAsync<GameObject>("06. Gui/DfHeadUpDisplay_Dinosaur", true);
            }

            public void OnChangeTimeScale(float speed)
            {
            }
        }
    }
}

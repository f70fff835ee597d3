/*
 * Drives the in-game HUD and its popups. Update checks each frame for items and the joystick being
 * released, refreshes the level, timer, score and item counts, and places the player and exit
 * icons on the minimap. The popups (retry, result, pause, help) pause and resume play by writing
 * the shared DfNetDataCenter.GameState and DfScene_MainGame.TimeScale, often also raising
 * "OnChangeTimeScale". Nested serializable classes group the scene references for each panel. The
 * level-clear path records the result and then shows the result popup after a delay.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Zensator.DinoFireFighter
{
	public class DfWindow_MainGame : JWindow_base
	{
		#region TutorialWindow
		[Serializable]
		[SerializeField]
		public class NTutorialWindow
		{
			public Text				TutorialText;
			/// <summary>
			/// Defaults to true, while Popup_InitTutorial.IsTutorial defaults to false. The
			/// tutorial window reads only the latter.
			/// </summary>
			public bool IsTutorial = true; 	
		}
		#endregion

		#region HUD Window
		[Serializable]
		public class NHudWindow
		{
			public GameObject		WindowRoot;
		}
		#endregion

		#region Item Window
		[Serializable]
		public class NItemWindow
		{
			/// <summary>
			/// Each array is indexed by the eItemType value. UpdateInformation and
			/// RefreshItemWindow loop over ItemCounts.Length and NetItems.Length, so these arrays
			/// must be at least as long as both.
			/// </summary>
			public Image[]			ItemGuage	= new Image[6];
			public Text[]			ItemCounts	= new Text[6];
			public Image[]			ItemDelay	= new Image[6];
		}
		#endregion

		#region Clear Condition Window
		[Serializable]
		public class NClearConditionWindow
		{
			public GameObject 		ClearConditionRoot;

			public GameObject 		FiresCount;
			public GameObject 		DinosCount;
			public GameObject 		SparksCount;

			/// <summary>
			/// Off screen the panel sits at -_positionX, and opened it sits at +_positionX.
			/// </summary>
			internal float 			_positionX = 250f; 	// 히든위치
			internal float 			_positionY = -100f; // 조건이 하나씩 추가될때마다 -150f씩 아래로 내려감.

			private Text 			_firesText;
			private Text 			_dinosText;
			private Text 			_sparksText;

			internal bool 			isOpened = false;

			/// <summary>
			/// Must run before Update, because Update writes through the three Text references
			/// found here. It also needs DfStageGameMap.Instance.
			/// </summary>
			public void Init()
			{
				isOpened = false;
				ClearConditionRoot.transform.localPosition = new Vector3(-_positionX, ClearConditionRoot.transform.localPosition.y, ClearConditionRoot.transform.localPosition.z);

				// 타입별 숫자 표시 Text
				_firesText		= FiresCount.transform.Find("Count").GetComponent<Text>();
				_dinosText 		= DinosCount.transform.Find("Count").GetComponent<Text>();
				_sparksText 	= SparksCount.transform.Find("Count").GetComponent<Text>();

				// Rows stack from the fires row. With fires at y = -100 and all conditions on,
				// dinos go to -250 and sparks to -400. If fires are off, dinos take -100.
				_positionY		= FiresCount.transform.localPosition.y;

				FiresCount.SetActive( DfStageGameMap.Instance.GameLevelClearCondition.PutOffAllFires );
				// FiresCount itself is never moved. Only the rows below it shift up to fill gaps
				// left by disabled conditions.
				if( DfStageGameMap.Instance.GameLevelClearCondition.PutOffAllFires ) { _positionY -= 150f; }

				DinosCount.SetActive( DfStageGameMap.Instance.GameLevelClearCondition.SaveDinos );
				DinosCount.transform.localPosition = new Vector3(DinosCount.transform.localPosition.x, _positionY, DinosCount.transform.localPosition.z);
				if( DfStageGameMap.Instance.GameLevelClearCondition.SaveDinos ) { _positionY -= 150f; }

				SparksCount.SetActive( DfStageGameMap.Instance.GameLevelClearCondition.Spark );
				SparksCount.transform.localPosition = new Vector3(SparksCount.transform.localPosition.x, _positionY, SparksCount.transform.localPosition.z);
			}

			public void Update()
			{
				// Returns early without a map, so the texts keep their last values.
				if( null == DfStageGameMap.Instance )
					return;

				_firesText.text	= string.Format("{0} / {1}", DfStageGameMap.Instance.GameLevelClearCondition.PutOffFiresCount, 	DfStageGameMap.Instance.GameLevelClearCondition._totalFiresCount);
				_dinosText.text	= string.Format("{0} / {1}", DfStageGameMap.Instance.GameLevelClearCondition.SaveDinosCount, 	DfStageGameMap.Instance.GameLevelClearCondition._totalDinosCount);
				_sparksText.text = string.Format("{0} / {1}", DfStageGameMap.Instance.GameLevelClearCondition.PutOffSparksCount, 	DfStageGameMap.Instance.GameLevelClearCondition._totalSparksCount);
			}
		}
		#endregion

		#region Information
		[Serializable]
		public class NInformation
		{
			public Text				Level;
			public Text				Timer;
			public Text				Score;

			public Text				Diamond_Blue;
			public Text				Diamond_Red;

		}
		#endregion

		#region Indicator
		[Serializable]
		public class NIndicator
		{
			public GameObject		Exit;
		}
		#endregion

		#region Retry Popup
		[Serializable]
		public class NPopup_Retry
		{
			public GameObject		Root;

			public Text				AccScore;
			public Text				CurScore;
			public Text				ReaminTime;
		}
		#endregion

		#region Result Popup
		[Serializable]
		public class NPopup_Result
		{
			public GameObject		Root;

			public Text				AccScore;
			public Text				CurScore;
			public Text				ReaminTime;

			public Image[]			ClearIcon;
			public Sprite			ClearIcon_back;
			public Sprite			ClearIcon_fill;
		}

		#endregion

		#region Pause Popup
		[Serializable]
		public class NPopup_Pause
		{
			public GameObject		Root;
		}
		#endregion

		#region Help Popup
		[Serializable]
		public class NPopup_Help
		{
			public GameObject		Root;
		}
		#endregion

		#region 튜토리얼 판단 Popup
		[Serializable]
		public class NPopup_InitTutorial
		{
			public GameObject		Root;
			public bool 			IsTutorial = false;
		}
		#endregion

		#region MiniMap
		[Serializable]
		public class NMiniMap_Icon
		{
			public int 			Key;
			public GameObject	Prefab;
		}
		#endregion

		// Colors
		private static readonly Color COLOR_ACTIVATE = Color.white;
		/// <summary>
		/// A grey of 160/255 on each channel marks pagination arrows and dots that are inactive.
		/// </summary>
		private static readonly Color COLOR_DEACTIVATE = new Color(160 / 255f, 160 / 255f, 160 / 255f, 1f);

		/// <summary>
		/// Assigned in Awake. The tutorial window reaches this class only through this field.
		/// </summary>
		public static DfWindow_MainGame Instance;

		// HUD Components - Windows
		public NTutorialWindow		TutorialWindow = new NTutorialWindow();
		public NHudWindow			HudWindow = new NHudWindow();
		public NItemWindow			ItemWindow = new NItemWindow();
		public NClearConditionWindow ClearConditionWindow = new NClearConditionWindow();
		public NInformation			Information = new NInformation();
		public NIndicator			Indicator = new NIndicator();

		// 팝업
		public NPopup_Retry			Popup_Retry = new NPopup_Retry();
		public NPopup_Result		Popup_Result = new NPopup_Result();
		public NPopup_Pause			Popup_Pause = new NPopup_Pause();
		public NPopup_Help			Popup_Help = new NPopup_Help();
		public NPopup_InitTutorial	Popup_InitTutorial = new NPopup_InitTutorial();
		public NMiniMap_Icon MiniMap_Setting 	= new NMiniMap_Icon();

		// MiniMap
		[SerializeField]
		public GameObject MiniMap;
		public GameObject MiniMap_IconPrefabs;
		public GameObject MiniMap_Icons;
		public GameObject MiniMap_Player;
		public GameObject MiniMap_Exit;
		/// <summary>
		/// Indexed as (Stage - 1) * 5 + GameLevel - 1, so stage 2 level 3 uses entry 8. The list
		/// needs one entry for each level.
		/// </summary>
		public List<float> MinimapRate = new List<float>();		// 레벨별 미니맵 줌

		public NMiniMap_Icon[] MiniMap_Items = null;
		public NMiniMap_Icon[] MiniMap_Avatars = null;

		/// <summary>
		/// Filled by FindExitObject. Update reads it for the minimap exit icon, so FindExitObject
		/// must run once a map is loaded.
		/// </summary>
		private GameObject _exitObject;


		public Joystick VirtualJoystick;
		/// <summary>
		/// Set while an item button is held. Update uses it to release the item when the mouse or
		/// touch ends outside the button.
		/// </summary>
		public bool ItemOn;
		public bool JoySticOn;
		public eItemType CurrentItemType;

		private int _pageIndex;
		private int _maxPage;
		private Button _btnClose;
		private Button _btnPrev;
		private Button _btnNext;

		private GameObject _contentRoot;
		private List<GameObject> _contentPages = new List<GameObject>();
		private List<GameObject> _contentDots = new List<GameObject>();



		// Properties ==================================================================
		public DfRoot Root { get { return DfRoot.Instance; } }

		// Methods =====================================================================

		public override void Awake()
		{
			base.Awake();
			Instance = this;
		}

		/// <summary>
		/// Registers the pickup handler for this enable only (it is removed on Disable) and hides
		/// every result-type popup.
		/// </summary>
		public override void OnEnable()
		{
			base.OnEnable();

			JEventHandler.ExecuteEvent( "OnChangeTimeScale", 1.0f );
			RegisterGlobalEvent<DfMapItem>("OnPickupItem", OnPickupItem, eEntityEventAutoRemove.Disable);

			RefreshWindow();
		}

		// HUD를 처음 표시했을때 설정
		public void RefreshWindow()
		{
			{
				Popup_Retry.Root.SetActive(false);
				Popup_Result.Root.SetActive(false);
				Popup_Pause.Root.SetActive(false);
			}

			RefreshItemWindow();
		}
			
		public void Update()
		{
			// 계속 사용아이템은 꾹 누르지 않더라도 펑하고 쓰이기 때문에
			{
				if( true == ItemOn )
				{
					// A mouse release with no touches ends a held item even if the pointer has
					// left the button.
					if( 0 == Input.touchCount && true == Input.GetMouseButtonUp(0) )
					{
						OnMouseUp_Item( CurrentItemType );
					}
				}

				// While both the joystick and an item are held, dropping to one touch means one of
				// them was let go. Both are released, because the code cannot tell which one it
				// was.
				if (ItemOn && Input.touchCount == 1 && JoySticOn)
				{
					VirtualJoystick.OnPointerUp(null);
					OnMouseUp_Item(CurrentItemType);
				}

				if (Input.touchCount == 0 && JoySticOn)
				{
					VirtualJoystick.OnPointerUp(null);
				}
			}

			UpdateInformation();

			// 미니맵
			DfStageGameMap gameMap = DfScene_MainGame.Instance.GameLevelRoot;
			if( gameMap == null )
				return;
			// Assumes DfAvatarPlayerController.Instance exists whenever a map is loaded.
			Vector3 playerPos = DfAvatarPlayerController.Instance.transform.position;

            Vector2 mapSize = new Vector2(gameMap.GetComponent<DfStageGameMap>().MapInfos.SizeX, gameMap.GetComponent<DfStageGameMap>().MapInfos.SizeZ);
            RectTransform miniMapTransform = Instance.MiniMap.GetComponent<RectTransform>();
            Vector2 miniMapTransformSize = new Vector2(miniMapTransform.rect.width, miniMapTransform.rect.height);

            float playerToMinimap;
            // Scales world position by the map's longer side against the matching minimap side. A
            // 100 by 50 map on a 200-wide minimap with rate 1 gives 0.5, so a player at x 40, z 10
            // sits at (20, 5).
            if (mapSize.x >= mapSize.y)
            {
				playerToMinimap = mapSize.x / miniMapTransformSize.x * MinimapRate[(DfNetDataCenter.Stage - 1) * 5 + DfNetDataCenter.GameLevel - 1];
			}
			else
            {
				playerToMinimap = mapSize.y / miniMapTransformSize.y * MinimapRate[(DfNetDataCenter.Stage - 1) * 5 + DfNetDataCenter.GameLevel - 1];
            }

			// World x maps to minimap x and world z maps to minimap y, both measured from the
			// anchors.
			MiniMap_Player.GetComponent<RectTransform>().anchoredPosition = new Vector3( playerToMinimap * playerPos.x, playerToMinimap * playerPos.z, 0);

			MiniMap_Exit.GetComponent<RectTransform>().anchoredPosition = new Vector3(
				playerToMinimap * _exitObject.transform.position.x, 
				playerToMinimap * _exitObject.transform.position.z,
				0);
		}

		public void DestroyMiniMapIcons()
		{
			if (MiniMap_Items != null)
			{
				foreach (NMiniMap_Icon item in MiniMap_Items)
				{
					if (item != null)
					{
						Destroy(item.Prefab);
					}
				}
				// Setting the arrays to null makes repeat calls do nothing, because several popup
				// handlers call this method.
				MiniMap_Items = null;
			}

			if (MiniMap_Avatars != null)
			{
				foreach (NMiniMap_Icon avatar in MiniMap_Avatars)
				{
					if (avatar != null)
					{
						Destroy(avatar.Prefab);
					}
				}
				MiniMap_Avatars = null;
			}
		}

		public void FindExitObject()
		{
			// Finds by object name and returns null if no such object is active.
			_exitObject = GameObject.Find("MapObject_Exit");
		}

		public void UpdateInformation()
		{
            Information.Level.text = $"{DfNetDataCenter.Stage}-{DfNetDataCenter.GameLevel}";

            // The format "0" rounds the timer to a whole number.
            Information.Timer.text = $"{DfNetDataCenter.GameTimer:0}";

            Information.Score.text = $"{DfNetDataCenter.Score}";

			// HUD: Items
			for (int i = 0; i < ItemWindow.ItemCounts.Length; i++)
			{
				// 소수점 올림으로 표시 - 20181127
				ItemWindow.ItemCounts[i].text = string.Format("{0}", Mathf.CeilToInt(DfNetDataCenter.GetItem((eItemType)i).Count));
			}

			// Items 0 and 1 are consumed gradually. While in use, their gauge shows the fractional
			// part of the count, so 1.25 shows a quarter full.
			for (int i = 0; i <= 1; i++)
			{
				var itemInfo = DfNetDataCenter.NetItems[i];

				if (itemInfo.Using)
				{
					ItemWindow.ItemGuage[i].fillAmount = Mathf.Clamp01(itemInfo.Count % 1);
				}
			}

			// Other items show a full gauge when any are left and an empty one when none are.
			for (int i = 2; i < DfNetDataCenter.NetItems.Length; i++)
			{
				if(DfNetDataCenter.NetItems[i].Count <= 0)
				{
					ItemWindow.ItemGuage[i].fillAmount = 0;
				}
				else
				{
					ItemWindow.ItemGuage[i].fillAmount = 1;
				}
			}

			ClearConditionWindow.Update();
		}

		public void OnClick_ToLobby()
		{
			Root.ChangeToLobby();
		}

		public void OnClick_Retry()
		{
			OnClickRetry_Retry();
		}

		public void RefreshItemWindow()
		{
			// 사마귀 수정용
			for (int i = 0; i < ItemWindow.ItemCounts.Length; i++)
			{
				ItemWindow.ItemCounts[i].text = string.Format("{0}", Mathf.CeilToInt(DfNetDataCenter.GetItem((eItemType)i).Count));
			}

			for (int i = 0; i <= 1; i++)
			{
				var itemInfo = DfNetDataCenter.NetItems[i];

				if(0 >= itemInfo.Count)
				{
					ItemWindow.ItemGuage[i].fillAmount = 0;
				}
				else
				{
					// Mathf.Approximately는, 벽한 0이 나오지 않고 계속 -0.0000000098으로 되는 문제가 발생해서, 베리파이로 음수를 0으로 치환함.
					ItemWindow.ItemGuage[i].fillAmount = Mathf.Clamp01((itemInfo.Count - 0.0000001f) % 1);	// 정수를 제외한 소수부분만 표기함.
				}
			}

			for (int i = 2; i < DfNetDataCenter.NetItems.Length; i++)
			{
				if(DfNetDataCenter.NetItems[i].Count <= 0)
				{
					ItemWindow.ItemGuage[i].fillAmount = 0;
				}
				else
				{
					ItemWindow.ItemGuage[i].fillAmount = 1;
				}
			}
		}

		public void OnPickupItem( DfMapItem item )
		{
			Debug.Log( "[DfWindow_MainGame] OnPickupItem" );
			RefreshItemWindow();
		}

		public void OnClick_UseItem( int itemType )
		{
			OnClick_UseItem((eItemType)itemType);
		}
		
		// 계속누르고 있어도, 카운트가 1씩 내려가는 아이템
		public void OnClick_UseItem(eItemType itemType)
		{
			Debug.Log( "OnClick_UseItem:" + itemType.ToString() );
			// Casting to int indexes NetItems directly, so enum order must match NetItems order.
			var itemInfo = DfNetDataCenter.NetItems[(int)itemType];
			if( null != itemInfo )
			{
				Root.MainAvatarController.UseItem( itemInfo );
			}

			RefreshItemWindow();
		}

		public void OnMouseDown_Item( int itemType )
		{
			OnMouseDown_Item((eItemType)itemType);
		}

		// 계속 누르고 있어야만 카운트가 내려가는 아이템
		public void OnMouseDown_Item(eItemType itemType)
		{
			// ItemOn is set even when the count is 0, so the later release still calls UseItemEnd.
			CurrentItemType = itemType;
			ItemOn = true;

			Debug.Log( "OnMouseDown_Item:" + itemType.ToString() );
			var itemInfo = DfNetDataCenter.NetItems[(int)itemType];
			if(itemInfo.Count > 0)
				Root.MainAvatarController.UseItemStart( itemInfo );
		}

		public void OnMouseUp_Item( int itemType )
		{
			OnMouseUp_Item((eItemType)itemType);
		}

		public void OnMouseUp_Item(eItemType itemType)
		{
			// eItemType.Max marks that no item is held.
			CurrentItemType = eItemType.Max;
			ItemOn = false;

			Debug.Log( "OnMouseUp_Item:" + itemType.ToString() );
			var itemInfo = DfNetDataCenter.NetItems[(int)itemType];
			Root.MainAvatarController.UseItemEnd( itemInfo );
		}

		// SceneChange
		// 미니맵 아이콘도 다시 초기화 해줘야 함!
		public void OpenRetryPopup()
		{
			DfNetDataCenter.GameState = eGameState.Pause;
			Popup_Retry.Root.SetActive( true );

			Popup_Retry.CurScore.text = string.Format("{0}", DfNetDataCenter.Score);
			float leftSec = DfNetDataCenter.GameTimer;
			int minute = (int)(leftSec / 60f);
			// Minutes and seconds are truncated and not zero-padded, so 75.9 seconds shows "1 :
			// 15".
			int sec = (int)(leftSec % 60f);

			Popup_Retry.ReaminTime.text = string.Format("{0} : {1}", minute, sec);

			DfScene_MainGame.TimeScale = 0f;
			JEventHandler.ExecuteEvent( "OnChangeTimeScale", 0.0f );

			// Icons are removed here so the retry or exit path starts without stale minimap
			// entries.
			DestroyMiniMapIcons();
		}

		public void OnClickRetry_Close()
		{
			Root.ChangeToStageSelect();
			Close();
			DfScene_MainGame.TimeScale = 1f;
			JEventHandler.ExecuteEvent( "OnChangeTimeScale", 1.0f );
			DfAvatarPlayerController.Instance.DestroyAllHUD();
		}

		public void OnClickRetry_Retry()
		{
			DfScene_MainGame.Instance.RestartLevel();
			RefreshWindow();
			// Play resumes here without a separate GameState write in this method.
			DfScene_MainGame.TimeScale = 1f;
			JEventHandler.ExecuteEvent( "OnChangeTimeScale", 1.0f );

			DestroyMiniMapIcons();
		}

		public void OnClickPause_Exit()
		{
			DestroyMiniMapIcons();
			Popup_Pause.Root.SetActive(false);
			Root.ChangeToStageSelect();
			Close();
			DfNetDataCenter.GameState = eGameState.Playing;
			DfScene_MainGame.TimeScale = 1f;
			JEventHandler.ExecuteEvent( "OnChangeTimeScale", 1.0f );
		}

		public void OnClickPause_Continue()
		{
			Popup_Pause.Root.SetActive(false);
			DfNetDataCenter.GameState = eGameState.Playing;
			DfScene_MainGame.TimeScale = 1f;
			JEventHandler.ExecuteEvent( "OnChangeTimeScale", 1.0f );
		}

		public void OpenHelpPopup()
		{
			Popup_Help.Root.SetActive( true );
			DfNetDataCenter.GameState = eGameState.Pause;
			DfScene_MainGame.TimeScale = 0f;
			DfAvatarPlayerController.Instance.DestroyAllHUD();
			InitHelpButton();
		}

		// 게임 재개
		public void CloseHelpPopup()
		{
			Popup_Help.Root.SetActive( false );
			DfNetDataCenter.GameState = eGameState.Playing;
			DfScene_MainGame.TimeScale = 1f;
			JEventHandler.ExecuteEvent( "OnChangeTimeScale", 1.0f );
		}

		public void OpenLevelClearPopup()
		{

			// Guards against repeat calls once the result state is set, so the record is saved and
			// the delayed popup scheduled only once.
			if(DfNetDataCenter.GameState == eGameState.Result){
				return;
			}

			// Stage and level are passed 0-based to the local record and 1-based to the server.
			DfNetDataCenter.GameState = eGameState.Result;
			// 로컬
			if(!NetworkManager.isGuestLogin)
				StarDataManager.Instance.CheckNewRecord(0, DfNetDataCenter.Stage -1, DfNetDataCenter.GameLevel - 1, DfNetDataCenter.StarCount((int)DfNetDataCenter.GameTimer));
			 
			DfAvatarPlayerController.Instance.DestroyAllHUD();
			// 서버
			if(!NetworkManager.isGuestLogin)
				NetworkManager.StageClear(0, DfNetDataCenter.Stage, DfNetDataCenter.GameLevel);

			// 별 개수를 알 수 있다.
			StageClearStar();

			// Called by name after 2 seconds, so renaming openLevelClearPopupImpl breaks this
			// call. The Invoke delay depends on Unity's Time.timeScale.
			Invoke("openLevelClearPopupImpl", 2.0f);
		}

		public void StageClearStar()
		{
			// Needs at least three ClearIcon entries. With a star count of 2, icons 0 and 1 are
			// filled and icon 2 keeps the back sprite.
			for( int i=0; i<3; i++ )
			{
				Popup_Result.ClearIcon[i].sprite = Popup_Result.ClearIcon_back;
				if( i < DfNetDataCenter.StarCount((int)DfNetDataCenter.GameTimer) )
				{
					Popup_Result.ClearIcon[i].sprite = Popup_Result.ClearIcon_fill;
				}
			}
		}

		private void openLevelClearPopupImpl()
		{
			OffscreenMarkersCameraScript.Remove();

			Popup_Result.Root.SetActive( true );

			Popup_Result.CurScore.text = string.Format("{0}", DfNetDataCenter.Score);
			float leftSec = DfNetDataCenter.GameTimer;
			int minute = (int)(leftSec / 60f);
			int sec = (int)(leftSec % 60f);

			Popup_Result.ReaminTime.text = string.Format("{0} : {1}", minute, sec);
		}

		public void OnClickLevelClear_Close()
		{
			DestroyMiniMapIcons();
			Root.ChangeToStageSelect();
			Close();
		}

		public void OnClickLevelClear_NextLevel()
		{
			DestroyMiniMapIcons();
			// If no next level opens, the player goes to stage select instead.
			if( false == DfScene_MainGame.Instance.OpenNextLevel() )
			{
				Root.ChangeToStageSelect();
				Close();
			}

			Popup_Result.Root.SetActive(false);
		}

		public void OpenClearConditionWindow()
		{
			// isOpened flips as soon as the 0.5-second tween starts, so a second click during the
			// tween reverses it.
			ClearConditionWindow.ClearConditionRoot.transform.DOLocalMoveX(ClearConditionWindow._positionX, 0.5f);
			ClearConditionWindow.isOpened = true;
		}

		public void CloseClearConditionWindow()
		{
			ClearConditionWindow.ClearConditionRoot.transform.DOLocalMoveX(-ClearConditionWindow._positionX, 0.5f);
			ClearConditionWindow.isOpened = false;
		}

		public void OnClick_ClearConditionWindow()
		{
			if( ClearConditionWindow.isOpened )
				CloseClearConditionWindow();
			else
				OpenClearConditionWindow();
		}

		public void OnClick_Pause()
		{
			Popup_Pause.Root.SetActive(true);
			DfNetDataCenter.GameState = eGameState.Pause;
			DfScene_MainGame.TimeScale = 0f;
			DfAvatarPlayerController.Instance.DestroyAllHUD();
		}

		/// <summary>
		/// Looks up children by fixed paths under Popup_Help.Root. The page count is the number of
		/// children under Contents, and Navigator needs at least that many dot children.
		/// </summary>
		public void InitHelpButton()
		{
			_pageIndex = 0;
			_contentRoot = Popup_Help.Root.transform.Find("Contents").gameObject;
			_maxPage = _contentRoot.transform.childCount;
			_btnClose = Popup_Help.Root.transform.Find("Header/ButtonClose").GetComponent<Button>();
			_btnPrev = Popup_Help.Root.transform.Find("Pagination/ButtonPrev").GetComponent<Button>();
			_btnPrev.GetComponent<Image>().color = COLOR_DEACTIVATE;
			_btnNext = Popup_Help.Root.transform.Find("Pagination/ButtonNext").GetComponent<Button>();

			// 다음 페이지로 넘어가는 화살표
			if( 1 >= _maxPage )
			{
				_btnNext.GetComponent<Image>().color = COLOR_DEACTIVATE;
			}
			else
			{
				_btnNext.GetComponent<Image>().color = COLOR_ACTIVATE;
			}

			_contentPages.Clear();
			_contentDots.Clear();

			Transform navRoot = Popup_Help.Root.transform.Find("Navigator");
			for (int i = 0; i < _maxPage; ++i)
			{
				_contentPages.Add(_contentRoot.transform.GetChild(i).gameObject);
				_contentDots.Add(navRoot.GetChild(i).gameObject);
			}
			ChangePage(_pageIndex);

			// Removing the listeners before adding them keeps repeated help opens from stacking
			// duplicate handlers.
			_btnPrev.onClick.RemoveListener(this.OnClickPrevButton);
			_btnNext.onClick.RemoveListener(this.OnClickNextButton);
			_btnPrev.onClick.AddListener(this.OnClickPrevButton);
			_btnNext.onClick.AddListener(this.OnClickNextButton);
		}

		public void ChangePage(int pageIndex)
		{
			// An out-of-range index only logs a message and changes nothing.
			if (0 > pageIndex || _maxPage <= pageIndex)
			{
				Debug.Log("[DfWindwo_Tutorial] ChangePage: Out of IndexRange");
				return;
			}

			// 뒤로 가는 화살표
			if( 0 < pageIndex )
			{
				_btnPrev.GetComponent<Image>().color = COLOR_ACTIVATE;
			}
			else
			{
				_btnPrev.GetComponent<Image>().color = COLOR_DEACTIVATE;
			}

			// 앞으로 가는 화살표
			if( pageIndex < _maxPage - 1 )
			{
				_btnNext.GetComponent<Image>().color = COLOR_ACTIVATE;
			}
			else
			{
				_btnNext.GetComponent<Image>().color = COLOR_DEACTIVATE;
			}

			for (int i = 0; i < _maxPage; ++i)
			{
				if (i == pageIndex)
				{
					_contentPages[i].SetActive(true);
					_contentDots[i].GetComponent<Image>().color = COLOR_ACTIVATE;
				}
				else
				{
					_contentPages[i].SetActive(false);
					_contentDots[i].GetComponent<Image>().color = COLOR_DEACTIVATE;
				}
			}
		}

		public void OnClickPrevButton()
		{
			// _pageIndex changes only after the bound check, so it always stays within 0 to
			// _maxPage - 1.
			if (0 >= _pageIndex)
			{
				return;
			}
			ChangePage(--_pageIndex);
		}

		public void OnClickNextButton()
		{
			if (_maxPage - 1 <= _pageIndex)
			{
				return;
			}
			ChangePage(++_pageIndex);
		}
	}
}

/*
 * Runs the step-by-step opening tutorial over the main game. Open pauses play and shows the
 * dialog. Each left click advances the dialog once the current line has finished typing. A single
 * dialog index picks both the line to type and the side effect to run, such as highlighting a UI
 * target, closing the window so the player can act, or briefly blocking input. The window reads
 * and writes the IsTutorial flag on DfWindow_MainGame's Popup_InitTutorial, which decides whether
 * clicks advance the dialog at all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Zensator.DinoFireFighter
{
	public class DfWindow_InitTutorial : JWindow_base
	{
		#region NInitTutorialWindow
		[Serializable]
		public class NSetting
		{
			public GameObject[]		Circle;
			public GameObject[]		Arrow;
			public GameObject[]		Masks;
			public GameObject		DialogNextImg;
			public GameObject		DialogBlock;
			public GameObject		Dialog;
			public GameObject		Block;
			public GameObject		Tutorial;
			public GameObject		ChooseBeginTutorial;
			public Text				DialogText;
		}
		#endregion

		/// <summary>
		/// Set in Awake, so other code can reach the window only after this object has awoken.
		/// </summary>
		public static DfWindow_InitTutorial		Instance;

		public NSetting							Setting = new NSetting();

		private int								_currentDialogIndex = -1;

		// Properties ==================================================================

		public int CurrentDialogIndex { get { return _currentDialogIndex; } set { _currentDialogIndex = value; } }

		// Methods =====================================================================

		public override void Awake()
		{
			base.Awake();
			Instance = this;
		}
		
		public void Update()
		{
			// A click advances the dialog only when all of these hold: the tutorial flag is on,
			// the dialog is showing, the 2-second Block is off, and typing has finished (shown by
			// DialogNextImg).
			if( DfWindow_MainGame.Instance.Popup_InitTutorial.IsTutorial )
			{
				if( true == Setting.Dialog.activeSelf )
				{
					if( false == Setting.Block.activeSelf )
					{
						if( Input.GetMouseButtonDown(0) )
						{
							if( true == Setting.DialogNextImg.activeSelf )
							{	
								NextDialogScript();
							}
						}
					}
				}
			}
		}

		public override void Open()
		{
			gameObject.SetActive( true );
			// Open and Close both set the game state and TimeScale, so every Close resumes play.
			DfNetDataCenter.GameState = eGameState.Pause;
			DfScene_MainGame.TimeScale = 0f;

			Setting.Tutorial.SetActive( true );

			OpenDialog();
			NextDialogScript();	
		}

		public override void Close()
		{
			Setting.Tutorial.SetActive( false );
			DfNetDataCenter.GameState = eGameState.Playing;
			DfScene_MainGame.TimeScale = 1f;

			CloseDialog();
		}

		public void OpenDialog()
		{
			Setting.DialogText.text = DialogScript(_currentDialogIndex);
			Setting.Dialog.SetActive( true );
		}

		public void CloseDialog()
		{
			Setting.Dialog.SetActive( false );
		}

		public void NextDialogScript()
		{
			Setting.DialogNextImg.SetActive(false);
			// Hiding the next indicator here keeps Update from advancing again until Typing shows
			// it once the line is done.
			StartCoroutine( Typing(Setting.DialogText, DialogScript(++_currentDialogIndex), 0.07f) );

			// Cases act on the new index. Steps 4 and 6 close the window so the player can act,
			// and the next Open then advances to 5 or 7. Step 10 ends the tutorial for good.
			switch( _currentDialogIndex )
			{
			// 9. 이제 게임 목표를 확인해보자
			case 9:
				SetFocusUI(2, false);
				break;
			// 소화기 찾기
			case 3:
				SetFocusUI(0, true);
				break;
			// 소화기 구하러가기
			case 4:
				SetFocusUI(0, false);
				Close();
				break;
			// 소화기 사용하기
			case 5:
				SetFocusUI(1, true);
				break;
			// 소화기 사용완료
			case 6:
				SetFocusUI(1, false);
				Close();
				break;
			// 소화기 불끄기 완료
			case 7:
				Setting.Block.SetActive(true);
				DfScene_MainGame.Instance.MainAvatarController.StopExtinguisher();
				// Started by name, so renaming OffBlock breaks this call. Until it fires, Update
				// ignores clicks.
				StartCoroutine("OffBlock");
				break;
			// 버튼 설명
			case 8:
				SetFocusUI(2, true);
				break;
			case 10:
				DfWindow_MainGame.Instance.Popup_InitTutorial.IsTutorial = false;
				Close();
				break;
			}
		}

		public string DialogScript( int index)
		{		
			// Indices with no entry (below 0, 4, 6, and 10 or above) fall to the default string.
			// In NextDialogScript steps 4, 6 and 10 close the window.
			switch( index )
			{
			case 0:
				return "화재 발생! 소화기로 불을 끄고 공룡을 대피시키자!";	
			case 1:
				return "불을 끄기 위해서는 소화기가 필요해.";	
			case 2:
				return "키보드 WASD키 또는 조이패드를 \n이용해 소방대원을 움직일 수 있어!";	
			case 3:
				return "소방대원을 움직여서 저기에 있는 소화기를 얻어보자.";	
			case 5:
				return "이제 소화기 아이템을 사용해서 불을 꺼보자!";		
			case 7:
				return "잘했어! 불을 끄는데 성공했어!";	
			case 8:
				return "이 버튼을 눌러 게임에 필요한 내용을 \n다시 살펴볼 수 있어.";	
			case 9:
				return "이제 게임 목표를 확인하고 게임을 클리어해보자."; 	
			default:
				return "endText";
			}
		}

		public IEnumerator OffBlock()
		{
			yield return new WaitForSeconds(2f);
			
			Setting.Block.SetActive(false);
			Debug.Log("off block");
		}

		private IEnumerator Typing(Text typingText, string message, float speed)
		{
			// Reveals one more character on each wait. For a 10-character line at 0.07 seconds,
			// the whole line shows after about 0.7 seconds. An empty message shows the next
			// indicator at once.
			for(int i = 0; i < message.Length; i++)
			{
				typingText.text = message.Substring(0, i + 1);

				yield return new WaitForSeconds(speed);
			}
			Setting.DialogNextImg.SetActive(true);
		}

		public void SetFocusUI(int index, bool view)
		{
			// Circle, Arrow and Masks are parallel arrays, and index must be in range in all
			// three. The script uses 0, 1 and 2.
			Setting.Circle[index].SetActive(view);
			Setting.Arrow[index].SetActive(view);
			Setting.Masks[index].SetActive(view);
		}

		public void PopupChooseTutorial()
		{
			// Only stage 1, level 1 offers the tutorial. It pauses the game while the choice is
			// shown. Every other level clears the flag.
			if (DfNetDataCenter.Stage == 1 && DfNetDataCenter.GameLevel == 1) {
				DfNetDataCenter.GameState = eGameState.Pause;
				DfScene_MainGame.TimeScale = 0f;
				Setting.ChooseBeginTutorial.SetActive(true);
			} else {
				DfWindow_MainGame.Instance.Popup_InitTutorial.IsTutorial = false;
			}
		}

		public void OnClick_YesButton(){

			DfWindow_MainGame.Instance.Popup_InitTutorial.IsTutorial = true;

			Setting.ChooseBeginTutorial.SetActive(false);
			Setting.Tutorial.SetActive(true);
			// Open shows Tutorial as well, and also pauses play, which the chooser had already
			// done.
			Open();
		}

		public void OnClick_NoButton(){
			
			// Declining undoes the pause that PopupChooseTutorial set.
			DfNetDataCenter.GameState = eGameState.Playing;
			DfScene_MainGame.TimeScale = 1f;

			Setting.ChooseBeginTutorial.SetActive(false);
			
			DfWindow_MainGame.Instance.Popup_InitTutorial.IsTutorial = false;
		}
	}
}

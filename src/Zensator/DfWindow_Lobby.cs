/*
 * Drives the lobby window's popups and hands control to the main game scene. Awake builds a table
 * of popup groups indexed by ePopupType. OpenPopup shows exactly one of them by comparing each
 * index with the requested type, while a few handlers switch single objects on top of what is
 * shown. Stage and level buttons write their choices into DfNetDataCenter, and picking a level
 * fades the screen, closes the window and loads DfScene_MainGame, which reads those same fields
 * when it enables. Close buttons on the inner popups return to Main.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Zensator
{
    namespace DinoFireFighter
    {
        public class DfWindow_Lobby : JWindow_base
        {
            /// <summary>
            /// Each value is an index into _popups, and Max serves as the array length, so Max must
            /// stay last and new popups go before it.
            /// </summary>
            public enum ePopupType
            {
                Login,
                SignUp,
                Guest,
                Main,
                Stage,
                Level,
                UserInfo,
                Rank,
                Max,
            }
            [Serializable] public class NBaseSetting
            {
                public GameObject StarButton;
            }
            /// <summary>
            /// Every popup function toggles Root, so each popup needs its Root assigned in the
            /// inspector.
            /// </summary>
            [Serializable] public class NPopupBase
            {
                public GameObject Root;
            }
            [Serializable] public class NLoginPopup : NPopupBase
            {
                public GameObject LoginPanel;
                public InputField UserID;
                public InputField UserPassword;
            }
            [Serializable] public class NSignUpPopup : NPopupBase
            {
                public GameObject SingupPanel;
                public InputField UserID;
                public InputField NickName;
                public InputField Password;
                public InputField CheckPassword;
                public InputField EMail;
            }
            [Serializable] public class NGuestPopup : NPopupBase
            {
                public GameObject GradeScroll;
                public Text CurrentGrade;
                public GameObject[] Grades;
            }
            [Serializable] public class NMainPopup : NPopupBase
            {
            }
            [Serializable] public class NStagePopup : NPopupBase
            {
            }
            [Serializable] public class NLevelPopup : NPopupBase
            {
                /// <summary>
                /// Five star slots are preallocated, matching the five levels per stage that the
                /// minimap rate index in DfScene_MainGame assumes.
                /// </summary>
                public Level_Stars[] Level_Stars = new Level_Stars[5];
            }
            [Serializable] public class NUserInfoPopup : NPopupBase
            {

            }
            [Serializable] public class NRankPopup : NPopupBase
            {
                public Transform ListViewRoot;
                public GameObject ListViewPrefab;
            }


            public static DfWindow_Lobby Instance = null;
            public NBaseSetting BaseSetting = new NBaseSetting();
            public NLoginPopup LoginPopup = new NLoginPopup();
            public NSignUpPopup SignUpPopup = new NSignUpPopup();
            public NGuestPopup GuestPopup = new NGuestPopup();
            public NMainPopup MainPopup = new NMainPopup();
            public NStagePopup StagePopup = new NStagePopup();
            public NLevelPopup LevelPopup = new NLevelPopup();
            public NUserInfoPopup UserInfoPopup = new NUserInfoPopup();
            public NRankPopup RankPopup = new NRankPopup();


            protected NPopupBase[] _popups = null;
            protected int _selectedStage = 0;
            public override void Awake()
            {
                base.Awake();
                Instance = this;
                // Every slot below Max is filled here, so the loops in OpenPopup and CloseAllPopup
                // reach only assigned entries.
                _popups = new NPopupBase[(int)ePopupType.Max];
                _popups[(int)ePopupType.Login] = LoginPopup;
                _popups[(int)ePopupType.SignUp] = SignUpPopup;
                _popups[(int)ePopupType.Guest] = GuestPopup;
                _popups[(int)ePopupType.Main] = MainPopup;
                _popups[(int)ePopupType.Stage] = StagePopup;
                _popups[(int)ePopupType.Level] = LevelPopup;
                _popups[(int)ePopupType.UserInfo] = UserInfoPopup;
                _popups[(int)ePopupType.Rank] = RankPopup;
            }
            public void Start()
            {
            }
            public override void OnEnable()
            {
                JSoundManager.Instance.PlayBGM("Casual Game Music 13", true, false);
                BaseSetting.StarButton.SetActive(true);
                // The lobby always opens with no popup visible.
                CloseAllPopup();
            }

            public void OpenPopup(ePopupType popupType)
            {
                for(int i = 0; i < _popups.Length; i++)
                {
                    // Only the matching index is switched on: asking for Stage (4) activates slot
                    // 4 and deactivates the other seven.
                    _popups[i].Root.SetActive(i == ((int)popupType));
                }
            }

            public void CloseAllPopup()
            {
                foreach(var iter in _popups)
                {
                    iter.Root.SetActive(false);
                }

            }

            public void OnClick_OpenMainPopup()
            {
                OpenPopup(ePopupType.Main);
            }

            public void OnClickMain_StageSelection()
            { 
                OpenPopup(ePopupType.Stage);
            }

            public void OnClickMain_Rank()
            {
                OpenPopup(ePopupType.Rank);
            }
            public void OnClickMain_UserInfo()
            {
                OpenPopup(ePopupType.UserInfo);
            }
            public void OnClick_ClosePopup()
            {
                CloseAllPopup();
            }
            public void OnClickLevel_Close()
            {
                OpenPopup(ePopupType.Main);
            }
            public void OnClickStage_Close()
            {
                OpenPopup(ePopupType.Main);
            }
            public void OnClickUserInfo_Close()
            {
                OpenPopup(ePopupType.Main);
            }
            public void OnClickRank_Close()
            {
                OpenPopup(ePopupType.Main);
            }
            public void OnClick_Login()
            {
                OpenPopup(ePopupType.Login);
            }
            public void OnClickLogin_GuestLogin()
            {
                // Shown on top without hiding the login popup, unlike OpenPopup.
                GuestPopup.Root.SetActive(true);
            }
            public void OnClickGuest_GradeScrollDown()
            {
                GuestPopup.GradeScroll.SetActive(true);
            }
            public void OnClickGuest_GradeScrollUp()
            {
                GuestPopup.GradeScroll.SetActive(false);
            }
            /// <summary>
            /// The button's grade string is compared with each grade object's Text; only the
            /// matching object's first child, its selection mark, stays active.
            /// </summary>
            public void OnClickGuest_GradeSelect(string grade)
            {
                foreach(GameObject iter in GuestPopup.Grades)
                {
                    Text text = iter.GetComponent<Text>();

                    iter.transform.GetChild(0).gameObject.SetActive(grade == text.text);
                }

                GuestPopup.CurrentGrade.text = grade;
            }
            public void OnClickGuest_ClosePopup()
            {
                OpenPopup(ePopupType.Login);
            }
            public void OnClickStage_Select(int stage)
            {
                // The stage stays in DfNetDataCenter until a level is chosen, when the main scene
                // reads both values.
                DfNetDataCenter.Stage = stage;
                OpenPopup(ePopupType.Level);
            }
            public void OnClickLevel_Select(int level)
            {
                JSoundManager.Instance.PlayBGM("Casual Game Music 17", true, false);
                DfNetDataCenter.GameLevel = level;
                // The window close and the scene change run from the FadeIn callback instead of
                // immediately.
                DfRoot.Instance.FadeIn(() =>
                {
                    Close();
                    // DfScene_MainGame's OnEnable loads the level from the Stage and GameLevel
                    // just set.
                    JSceneManager.Instance.ChangeScene("DfScene_MainGame", null, null, false).WrapErrors();
                });
            }
            public void OnClickLevel_Select()
            {
                // The stage is read from the page URL; a value of 0 or less falls back to the Main
                // popup.
                DfNetDataCenter.Stage = JUtil.GetStageInUrl();
                // Login is started when the user is not logged in, and the popup choice below does
                // not wait on its result.
                if(false == NetworkManager.isLogin)
                    NetworkManager.Login();
                if(0 < DfNetDataCenter.Stage)
                {
                    OpenPopup(ePopupType.Level);
                }
                else
                {
                    OnClick_OpenMainPopup();
                }
            }
            public void OnClick_Exit()
            {
                Application.Quit();
            }
            public void ActivePopUp(ePopupType popupType)
            {
                // Guards against casts outside the table, since an enum variable can hold any int;
                // unlike OpenPopup, other popups stay as they are.
                if(popupType < 0 || popupType >= ePopupType.Max)
                {
                    return;
                }

                _popups[(int)popupType].Root.SetActive(true);
            }
        }
    }
}

/*
 * Drives the lobby as a player would, through Play.Run commands that click lobby methods or wait
 * frames. It then checks which popups are open, which music plays and which scene is active. Every
 * test begins with Play.Start, optionally given a page address. Popups and Near are shared with
 * GeneralTests.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zensator.DinoFireFighter;

namespace Game.Tests
{
    public class LobbyTests
    {
        /// <summary>
        /// A command is this prefix plus a lobby method name, optionally followed by a space and an
        /// argument, as in "OnClickStage_Select 1".
        /// </summary>
        const string ClickLobby = "click DfWindow_Lobby.";

        // The lobby's popups shown, by name.
        internal static string Popups() => string.Join(",", DfWindow_Lobby.Instance.transform.Cast<Transform>()
            .Where(t => t.name.StartsWith("Popup_") && t.gameObject.activeSelf).Select(t => t.name));

        static string Music()
        {
            // Gives the name of the clip playing on the root's AudioSource, or null when there is
            // no source or it is stopped.
            var a = DfRoot.Instance.GetComponent<AudioSource>();
            return a != null && a.isPlaying ? a.clip.name : null;
        }

        /// <summary>
        /// Passes when the vectors lie within 0.001 of each other. The minimap checks pass Vector2
        /// values, which convert implicitly.
        /// </summary>
        internal static void Near(Vector3 e, Vector3 a) => Assert.True(Vector3.Distance(e, a) < 1e-3f, e + " != " + a);

        [Fact]
        public void Start()
        {
            var root = Play.Start();
            // A fresh start shows the lobby with no popup open, the star button visible, the lobby
            // music playing and every net item at count 1.
            Assert.True(root.Scene_Lobby.gameObject.activeSelf);
            Assert.False(root.Scene_MainGame.gameObject.activeSelf);
            Assert.True(DfWindow_Lobby.Instance.BaseSetting.StarButton.activeInHierarchy);
            Assert.Equal("", Popups());
            Assert.Equal("Casual Game Music 13", Music());
            Assert.All(DfNetDataCenter.NetItems, i => Assert.Equal(1f, i.Count));
        }

        [Fact]
        public void LobbyNavigation()
        {
            Play.Start();
            // Each click leaves only the listed popup shown. Opening the main popup hides the
            // login one, each Close returns to Popup_Main, and the last step closes everything.
            var steps = new[] { ("OnClick_Login", "Popup_Login"), ("OnClick_OpenMainPopup", "Popup_Main"),
                ("OnClickMain_StageSelection", "Popup_Stage"), ("OnClickStage_Close", "Popup_Main"),
                ("OnClickMain_Rank", "Popup_Rank"), ("OnClickRank_Close", "Popup_Main"),
                ("OnClickMain_UserInfo", "Popup_UserInfo"), ("OnClickUserInfo_Close", "Popup_Main"),
                ("OnClickStage_Select 1", "Popup_Level"), ("OnClickLevel_Close", "Popup_Main"), ("OnClick_ClosePopup", "") };
            foreach (var (click, shown) in steps)
            {
                Play.Run(ClickLobby + click);
                Assert.Equal(shown, Popups());
            }
        }

        [Fact]
        public void GuestLoginAndGrade()
        {
            Play.Start();
            var guest = DfWindow_Lobby.Instance.GuestPopup;
            // Selecting "Grade 3" marks the third of the six grades by its first child and shows
            // that name in CurrentGrade.
            Play.Run(ClickLobby + "OnClick_Login", ClickLobby + "OnClickLogin_GuestLogin", ClickLobby + "OnClickGuest_GradeScrollDown");
            Assert.Equal("Popup_Login,Popup_Guest", Popups());
            Assert.True(guest.GradeScroll.activeSelf);
            Play.Run(ClickLobby + "OnClickGuest_GradeSelect Grade 3");
            Assert.Equal(new[] { false, false, true, false, false, false }, guest.Grades.Select(g => g.transform.GetChild(0).gameObject.activeSelf));
            Assert.Equal("Grade 3", guest.CurrentGrade.text);
            Play.Run(ClickLobby + "OnClickGuest_GradeScrollUp");
            Assert.False(guest.GradeScroll.activeSelf);
            Play.Run(ClickLobby + "OnClickGuest_ClosePopup");
            Assert.Equal("Popup_Login", Popups());
        }

        [Fact]
        public void EnterALevel()
        {
            var root = Play.Start();
            // Level 1-2 starts with other counts than the lobby's 1 each.
            Resources.Load<GameObject>("01. Levels/Level01-02").GetComponent<DfStageGameMap>().Setting.StartItemsCount = new[] { 3, 2, 1, 0, 4, 5 };
            Play.Run(ClickLobby + "OnClickStage_Select 1");
            Assert.Equal("Popup_Level", Popups());
            // After 47 frames the fade is partway and the lobby is still visible. Thirteen more,
            // 60 in all, complete the switch to the main game scene with the level parented under
            // it.
            Play.Run(ClickLobby + "OnClickLevel_Select 2", "wait 47");
            var fade = root.GameSetting.FadeInOutImage;
            Assert.Equal("Casual Game Music 17", Music());
            Assert.True(fade.gameObject.activeSelf);
            Assert.InRange(fade.color.a, 0.3f, 0.99f);
            Assert.True(DfWindow_Lobby.Instance.gameObject.activeInHierarchy);
            Play.Run("wait 13");
            Assert.False(DfWindow_Lobby.Instance.gameObject.activeInHierarchy);
            Assert.False(root.Scene_Lobby.gameObject.activeSelf);
            Assert.True(root.Scene_MainGame.gameObject.activeSelf);
            Assert.Equal("Level01-02", DfStageGameMap.Instance.name);
            Assert.Same(root.Scene_MainGame.transform, DfStageGameMap.Instance.transform.parent);
            var tutorials = root.Scene_MainGame.Setting.Window_Tutorial.transform;
            Assert.NotNull(tutorials.Find("Popup_1-2"));
            // The item counts asserted next match the StartItemsCount set on the loaded asset
            // above.
            Assert.InRange(DfNetDataCenter.GameTimer, 89f, 90f);
            Assert.Equal(new[] { 3f, 2f, 1f, 0f, 4f, 5f }, DfNetDataCenter.NetItems.Select(i => i.Count));
            // Minimap: the longer side, 90 deep, on 200 px at rate 1 gives 0.45; item 0 at (2, 8), the dinosaur at (2, 52).
            var w = DfWindow_MainGame.Instance;
            Assert.Equal(6, w.MiniMap_Items.Length);
            Assert.Same(w.MiniMap_Icons.transform, w.MiniMap_Items[0].Prefab.transform.parent);
            Near(new Vector2(0.9f, 3.6f), w.MiniMap_Items[0].Prefab.GetComponent<RectTransform>().anchoredPosition);
            Near(new Vector2(0.9f, 23.4f), w.MiniMap_Avatars[0].Prefab.GetComponent<RectTransform>().anchoredPosition);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
        }

        [Fact]
        public void StageFromThePageAddress()
        {
            // With stage=2 in the address, OnClickLevel_Select stays on Popup_Level with stage 2
            // and logs in once over two clicks. Without it, the same click opens Popup_Main with
            // stage 0 and still leaves the player logged in.
            Play.Start("http://host/game?stage=2");
            Play.Run(ClickLobby + "OnClickLevel_Select", ClickLobby + "OnClickLevel_Select");
            Assert.Equal("Popup_Level", Popups());
            Assert.Equal(2, DfNetDataCenter.Stage);
            Assert.Equal(1, NetworkManager.LoginCount);

            Play.Start();
            Play.Run(ClickLobby + "OnClickLevel_Select");
            Assert.Equal("Popup_Main", Popups());
            Assert.Equal(0, DfNetDataCenter.Stage);
            Assert.True(NetworkManager.isLogin);
        }

        [Fact]
        public void Quit()
        {
            Play.Start();
            Assert.False(Host.QuitRequested);
            // The exit click only raises Host.QuitRequested.
            Play.Run(ClickLobby + "OnClick_Exit");
            Assert.True(Host.QuitRequested);
        }
    }
}

/*
 * Drives whole gameplay flows through the live game: timer and time-out, movement, items, hazards,
 * rescue, monsters, doors, sparks, clear goals and exit, results, retry, pause, help and tutorial
 * popups, minimap and animation speed. Live holds static shortcuts to the running singletons and
 * two helpers. Put teleports the player and lets frames pass, and ClearGoals meets all of level
 * 1-2's goals in a fixed walk. Tests begin with Play.EnterLevel and advance time through Run lines
 * such as "wait N", so the frame counts in the asserts are tied to those waits. AssertPage checks
 * paged popups and is shared with MainGameRuleTests.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Zensator;
using Zensator.DinoFireFighter;
using static Game.Tests.Live;

namespace Game.Tests
{
    /// <summary>Shortcuts into the running game (the layout is example/Scene.cs "Level layout").</summary>
    static class Live
    {
        /// <summary>
        /// These are expression-bodied, so each access reads Instance afresh and nothing is cached
        /// across reloads.
        /// </summary>
        public static DfAvatarPlayerController Player => DfAvatarPlayerController.Instance;
        public static DfWindow_MainGame MainWindow => DfWindow_MainGame.Instance;
        public static DfStageGameMap Map => DfStageGameMap.Instance;
        public static DfWindow_Lobby Lobby => DfRoot.Instance.Scene_Lobby.Window_Lobby.GetComponent<DfWindow_Lobby>();
        public static DfWindow_InitTutorial.NSetting TutorialSetting => MainWindow.Popup_InitTutorial.Root.GetComponent<DfWindow_InitTutorial>().Setting;
        public static GameObject Find(string name) => GameObject.Find(name);
        /// <summary>
        /// Returns the first object of type T found, or null when none exists. Tests use the null
        /// result to check that an object was removed.
        /// </summary>
        public static T One<T>() where T : Object => Object.FindObjectOfType<T>();
        public static void Run(params string[] lines) => Play.Run(lines);

        /// <summary>Stands the player at (x, 0, z) and lets frames pass.</summary>
        public static void Put(float x, float z, int frames = 2)
        {
            // Sets the position directly, without walking there. The frames that follow, 2 by
            // default, let whatever is at the new spot react.
            Player.Avatar.Position = new Vector3(x, 0f, z);
            Run("wait " + frames);
        }

        /// <summary>Throw at the fire pair, spray the third fire, rescue the dinosaur, remove the spark.</summary>
        public static void ClearGoals()
        {
            // At z = 26, item 2 is thrown, and 90 frames let it land and put out the two fires
            // ahead.
            Put(0f, 26f);
            Run("click DfWindow_MainGame.OnClick_UseItem 2", "wait 90");
            // At z = 40, item 0 is held for 110 frames to put out the third fire, then released.
            Put(0f, 40f);
            Run("click DfWindow_MainGame.OnMouseDown_Item 0", "wait 110", "click DfWindow_MainGame.OnMouseUp_Item 0");
            // (2, 50) rescues the dinosaur. (0, 60) reaches the spark, which is removed with a
            // click, so every goal is met before the caller walks to the exit at z = 70.
            Put(2f, 50f);
            Put(0f, 60f);
            Run("click DfHeadUpDisplay_Touch.OnClickIcon", "wait 100");
        }
    }

    public class MainGameTests
    {
        [Fact]
        public void TimerAndTimeOut()
        {
            Play.EnterLevel(1, 2);
            // 50 frames take one second off the timer, so one frame counts as 0.02 s of game time.
            float start = DfNetDataCenter.GameTimer;
            Run("wait 50");
            Assert.Equal(start - 1f, DfNetDataCenter.GameTimer, 2);
            DfNetDataCenter.Score = 1234;
            // 0.05 s left runs out within the next 5 frames (0.1 s), which triggers the time-out.
            DfNetDataCenter.GameTimer = 0.05f;
            Run("wait 5");
            // On time-out, the retry popup shows the score and 0 : 0. Time stops, the game pauses,
            // and the minimap's item list and icons are cleared.
            Assert.True(MainWindow.Popup_Retry.Root.activeSelf);
            Assert.Equal("1234", MainWindow.Popup_Retry.CurScore.text);
            Assert.Equal("0 : 0", MainWindow.Popup_Retry.ReaminTime.text);
            Assert.Equal(0f, DfScene_MainGame.TimeScale);
            Assert.Equal(eGameState.Pause, DfNetDataCenter.GameState);
            Assert.Null(MainWindow.MiniMap_Items);
            Assert.Equal(0, MainWindow.MiniMap_Icons.transform.childCount);
            Run("wait 20");
            // The timer stops at 0 rather than going negative.
            Assert.Equal(0f, DfNetDataCenter.GameTimer);
        }

        [Fact]
        public void MoveAndJump()
        {
            Play.EnterLevel(1, 2);
            // Holding right for 14 frames, then 5 to stop, leaves the player at x = 3. The trail
            // holds the origin plus a point at x = 2.4, the next one more than 2 units away.
            Run("axis Horizontal 1", "wait 14", "axis Horizontal 0", "wait 5");
            Assert.Equal(3f, Player.Avatar.Position.x, 2);
            Assert.Equal(0f, Player.Avatar.Position.y, 2);
            Assert.Equal(2, Player.PathPointCount);
            Assert.Equal(2.4f, Player.GetPathPoint(0).x, 2);
            // A joystick input of (0, -1) moves the player back along z.
            Run("joystick 0 -1", "wait 4", "joystick 0 0", "wait 5");
            Assert.Equal(-1f, Player.Avatar.Position.z, 2);
            // Holding Space lifts the player above 2 units, and 60 frames after release it is back
            // on the ground.
            Run("key Space down", "wait 15");
            Assert.True(Player.Avatar.Position.y > 2f);
            Run("key Space up", "wait 60");
            Assert.Equal(0f, Player.Avatar.Position.y, 2);
            // Outside Playing, movement input is ignored.
            DfNetDataCenter.GameState = eGameState.Result;
            var before = Player.Avatar.Position;
            Run("axis Horizontal 1", "wait 10");
            Assert.Equal(before.x, Player.Avatar.Position.x, 2);
        }

        [Fact]
        public void PickUpItems()
        {
            Play.EnterLevel(1, 2);
            // The gauge is lowered first so the pickup can be seen refilling it to 1.
            MainWindow.ItemWindow.ItemGuage[0].fillAmount = 0.5f;
            // (2, 8) holds the extinguisher pickup. The count goes from 1 to 2, the pickup and its
            // minimap entry go, and the minimap icons drop from 7 to 6.
            Put(2f, 8f);
            Assert.Equal(2f, DfNetDataCenter.NetItems[0].Count);
            Assert.Equal(1f, MainWindow.ItemWindow.ItemGuage[0].fillAmount, 3);
            Assert.Null(Find("Item_FireExtinguisher_ForInitTutorial"));
            Assert.Null(MainWindow.MiniMap_Items[0]);
            Assert.Equal(6, MainWindow.MiniMap_Icons.transform.childCount);
            Assert.Equal("2", MainWindow.ItemWindow.ItemCounts[0].text);
        }

        [Fact]
        public void SprayExtinguisher()
        {
            Play.EnterLevel(1, 2);
            var monster = One<DfAvatarMonsterController>();
            // At 3.5 across, the monster is out of spray reach: after 20 frames it lives and no
            // score is given.
            monster.transform.position = new Vector3(3.5f, 0f, 45f);
            Put(0f, 40f);
            Run("click DfWindow_MainGame.OnMouseDown_Item 0", "wait 20");
            Assert.NotNull(One<DfAvatarMonsterController>());
            Assert.Equal(0, DfNetDataCenter.Score);
            // A mouse click releases the held spray.
            Run("mouse down", "mouse up");
            // At (1, 43), the monster is within reach and the spray destroys it for 5000 points.
            // 90 more frames put out one fire for 1000 more, making 6000.
            monster.transform.position = new Vector3(1f, 0f, 43f);
            Put(0f, 40f);
            Run("click DfWindow_MainGame.OnMouseDown_Item 0", "wait 20");
            Assert.True(Player.ExtinguisherSetting.ExtinguisherEffectRoot.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.True(Player.Animator.GetBool("UsingExtinguish"));
            Assert.Null(One<DfAvatarMonsterController>());
            Assert.Equal(5000, DfNetDataCenter.Score);
            Run("wait 90");
            Assert.Equal(6000, DfNetDataCenter.Score);
            Assert.Equal(1, Map.GameLevelClearCondition.PutOffFiresCount);
            Assert.NotNull(Find("Fire3"));
            Run("mouse down", "mouse up");
            Assert.False(DfNetDataCenter.NetItems[0].Using);
            Assert.False(Player.Animator.GetBool("UsingExtinguish"));
            Assert.False(Player.ExtinguisherSetting.ExtinguisherEffectRoot.GetComponentInChildren<ParticleSystem>().isPlaying);
            // Starting from 1, between 0.12 and 0.14 of the extinguisher is spent across both
            // sprays.
            Assert.InRange(DfNetDataCenter.NetItems[0].Count, 0.86f, 0.88f);
            // Fire3 disappears 100 frames later without adding score, so a fire is scored once,
            // when it is put out.
            Run("wait 100");
            Assert.Null(Find("Fire3"));
            Assert.Equal(6000, DfNetDataCenter.Score);
        }

        [Fact]
        public void ThrowExtinguisher()
        {
            Play.EnterLevel(1, 2);
            Put(0f, 26f);
            // At 25 frames the item is spent but no projectile exists yet. It appears by 55 frames
            // and is gone by 85, leaving an explosion at z = 36, 10 ahead of the player.
            Run("click DfWindow_MainGame.OnClick_UseItem 2", "wait 25");
            Assert.Equal(0f, DfNetDataCenter.NetItems[2].Count);
            Assert.Null(Find("ThrowExtinguisher(Clone)"));
            Run("wait 30");
            Assert.NotNull(Find("ThrowExtinguisher(Clone)"));
            Run("wait 30");
            Assert.Null(Find("ThrowExtinguisher(Clone)"));
            Assert.Equal(new Vector3(0f, 0f, 36f), Find("Explosion(Clone)").transform.position);
            // The explosion puts out two fires at 1000 points each. The fire objects themselves go
            // only after another 110 frames.
            Assert.Equal(2, Map.GameLevelClearCondition.PutOffFiresCount);
            Assert.Equal(2000, DfNetDataCenter.Score);
            Run("wait 110");
            Assert.Null(Find("Fire1"));
            Assert.Null(Find("Fire2"));
            Assert.NotNull(Find("Fire3"));
        }

        [Fact]
        public void Loudspeaker()
        {
            Play.EnterLevel(1, 2);
            // The dinosaur HUD appears between 25 and 35 frames after use, enlarged, at (2, 0,
            // 52), and is removed within 150 more frames.
            Run("click DfWindow_MainGame.OnClick_UseItem 3", "wait 25");
            Assert.Equal(0f, DfNetDataCenter.NetItems[3].Count);
            Assert.Null(One<DfHeadUpDisplay_Dinosaur>());
            Run("wait 10");
            var hud = One<DfHeadUpDisplay_Dinosaur>();
            Assert.True(hud.transform.localScale.x > 1f);
            Assert.Equal(new Vector3(2f, 0f, 52f), hud.transform.position);
            Run("wait 150");
            Assert.Null(One<DfHeadUpDisplay_Dinosaur>());
            // A second use from (-2, 14), after the count read 0, must still show the HUD.
            Put(-2f, 14f);
            Run("click DfWindow_MainGame.OnClick_UseItem 3", "wait 35");
            Assert.NotNull(One<DfHeadUpDisplay_Dinosaur>());
        }

        [Fact]
        public void GasMask()
        {
            Play.EnterLevel(1, 2);
            // Walking up 1 unit from (-10, 10) costs 2 HP. Once the mask is on, 10 more frames of
            // walking cost none and the player keeps moving.
            Put(-10f, 10f);
            Run("axis Vertical 1", "wait 9");
            Assert.Equal(11f, Player.Avatar.Position.z, 1);
            Assert.Equal(98f, Player.CurrentHP, 0);
            Run("click DfWindow_MainGame.OnClick_UseItem 4");
            float z = Player.Avatar.Position.z, hp = Player.CurrentHP;
            Run("wait 10");
            Assert.Equal(z + 2f, Player.Avatar.Position.z, 1);
            Assert.Equal(hp, Player.CurrentHP);
            Assert.True(Player.IsUsingGasMask);
            Assert.Equal(0f, DfNetDataCenter.NetItems[4].Count);
        }

        [Fact]
        public void FireAxe()
        {
            Play.EnterLevel(1, 2);
            // Used away from a door, the axe is not consumed: the count stays 1.
            Run("click DfWindow_MainGame.OnClick_UseItem 5", "wait 45");
            Assert.Equal(1f, DfNetDataCenter.NetItems[5].Count);
            Put(0f, 56f);
            // At the locked door the axe is spent at once. The door goes only 30 to 45 frames
            // later, worth 3000 points.
            Run("click DfWindow_MainGame.OnClick_UseItem 5", "wait 30");
            Assert.Equal(0f, DfNetDataCenter.NetItems[5].Count);
            Assert.NotNull(Find("Door_Locked"));
            Run("wait 15");
            Assert.Null(Find("Door_Locked"));
            Assert.Equal(3000, DfNetDataCenter.Score);
        }

        [Fact]
        public void HazardsAndHP()
        {
            Play.EnterLevel(1, 2);
            // 50 frames at (0, 44) cost 10 HP, and 50 at (13, 30) cost 20 more. The HUD gauge
            // shows HP / 100, e.g. 0.9 at 90.
            Put(0f, 44f, 50);
            Assert.Equal(90f, Player.CurrentHP, 0);
            Assert.Equal(Player.CurrentHP / 100f, One<DfHeadUpDisplay_Player>().HpGuage.fillAmount, 3);
            Put(13f, 30f, 50);
            Assert.Equal(70f, Player.CurrentHP, 0);
            Assert.False(MainWindow.Popup_Retry.Root.activeSelf);
            // Staying 200 more frames drives HP below zero, which opens the retry popup and pauses
            // the game.
            Run("wait 200");
            Assert.True(Player.CurrentHP < 0f);
            Assert.True(MainWindow.Popup_Retry.Root.activeSelf);
            Assert.Equal(eGameState.Pause, DfNetDataCenter.GameState);
        }

        [Fact]
        public void RescueDinosaurs()
        {
            Play.EnterLevel(1, 2);
            var dino = One<DfAvatarAIController>();
            // Reaching the dinosaur at (2, 50) rescues it. Its escape effect plays, its body is
            // hidden, its collider is disabled and its minimap entry is removed.
            Put(2f, 50f);
            Assert.Equal(1, Map.GameLevelClearCondition.SaveDinosCount);
            Assert.True(dino.AISetting.EscapeEffect.GetComponentInChildren<ParticleSystem>().isPlaying);
            Assert.False(dino.AISetting.Bodies[0].activeSelf);
            Assert.False(dino.GetComponent<CapsuleCollider>().enabled);
            Assert.Null(MainWindow.MiniMap_Avatars[0]);
            // A rescued dinosaur no longer gets a loudspeaker HUD.
            Run("click DfWindow_MainGame.OnClick_UseItem 3", "wait 35");
            Assert.Null(One<DfHeadUpDisplay_Dinosaur>());
            Run("axis Horizontal 1", "wait 30", "axis Horizontal 0");
            Assert.True(dino.Animator.GetBool("Moving"));
            Run("wait 100");
            // The rescued dinosaur follows the player's trail and stops within 0.1 of path point
            // 1, the second-newest, without being counted a second time.
            var target = Player.GetPathPoint(1);
            Assert.True(JUtil.DistanceXZ(dino.Avatar.Position, target) < 0.1f);
            Assert.False(dino.Animator.GetBool("Moving"));
            Assert.Equal(1, Map.GameLevelClearCondition.SaveDinosCount);
        }

        [Fact]
        public void Monsters()
        {
            Play.EnterLevel(1, 2);
            var monster = One<DfAvatarMonsterController>();
            // From (18, 30), the monster closes in within 20 frames to an x between 16 and 17.9.
            Put(18f, 30f, 20);
            float x = monster.Avatar.Position.x;
            Assert.InRange(x, 16f, 17.9f);
            // At (29, 30), the monster holds still: its x does not change over 20 frames.
            Put(29f, 30f);
            x = monster.Avatar.Position.x;
            Run("wait 20");
            Assert.Equal(x, monster.Avatar.Position.x);
            // A fresh level resets the monster. With the player at (9, 30) for 100 frames, it ends
            // beyond x = 10.5 and HP stays 100. 50 frames at (14, 35) cost more than 10 HP.
            Play.EnterLevel(1, 2);
            monster = One<DfAvatarMonsterController>();
            Put(9f, 30f, 100);
            Assert.True(monster.Avatar.Position.x > 10.5f);
            Assert.Equal(100f, Player.CurrentHP);
            Put(14f, 35f, 50);
            Assert.True(Player.CurrentHP < 90f);
        }

        [Fact]
        public void Doors()
        {
            Play.EnterLevel(1, 2);
            Put(0f, 56f);
            // The door HUD shows near the locked door at (0, 56). It is removed when the player
            // steps to (-10, 58), leaving the door in place.
            Assert.True(One<DfHeadUpDisplay_Door>().gameObject.activeSelf);
            Put(-10f, 58f);
            Assert.Null(One<DfHeadUpDisplay_Door>());
            Assert.NotNull(Find("Door_Locked"));
            // At (0, 22), the unlocked door starts opening with an effect. After 10 frames it
            // stands between 1 and 89 degrees, and 20 frames later it rests at 90.
            Put(0f, 22f, 10);
            Assert.NotNull(Find("DoorEffect(Clone)"));
            var door = Find("Door_Unlocked").transform;
            Assert.InRange(door.eulerAngles.y, 1f, 89f);
            Run("wait 20");
            Assert.Equal(90f, door.eulerAngles.y, 1);
        }

        [Fact]
        public void Sparks()
        {
            Play.EnterLevel(1, 2);
            // The spark at (0, 60) offers a touch HUD. One click removes the spark and the HUD
            // within a frame, for 1500 points.
            Put(0f, 60f);
            Assert.NotNull(One<DfHeadUpDisplay_Touch>());
            Run("click DfHeadUpDisplay_Touch.OnClickIcon", "wait 1");
            Assert.Equal(1500, DfNetDataCenter.Score);
            Assert.Equal(1, Map.GameLevelClearCondition.PutOffSparksCount);
            Assert.Null(Find("Spark"));
            Assert.Null(One<DfHeadUpDisplay_Touch>());
        }

        [Fact]
        public void ClearConditionsAndExit()
        {
            Play.EnterLevel(1, 2);
            var root = MainWindow.ClearConditionWindow.ClearConditionRoot.transform;
            // Each click slides the goals window between x = 250 and -250 over 30 frames. The fire
            // count starts at 0 / 3.
            Run("click DfWindow_MainGame.OnClick_ClearConditionWindow", "wait 30");
            Assert.Equal(250f, root.localPosition.x);
            Assert.Equal("0 / 3", MainWindow.ClearConditionWindow.FiresCount.GetComponentInChildren<Text>().text);
            Run("click DfWindow_MainGame.OnClick_ClearConditionWindow", "wait 30");
            Assert.Equal(-250f, root.localPosition.x);
            var exit = Find("MapObject_Exit").GetComponentInChildren<ParticleSystem>();
            Assert.False(exit.isPlaying);
            ClearGoals();
            Assert.Equal("3 / 3", MainWindow.ClearConditionWindow.FiresCount.GetComponentInChildren<Text>().text);
            Assert.Equal("1 / 1", MainWindow.ClearConditionWindow.DinosCount.GetComponentInChildren<Text>().text);
            Assert.Equal("1 / 1", MainWindow.ClearConditionWindow.SparksCount.GetComponentInChildren<Text>().text);
            // With all goals met, the exit effect, the exit indicator 3 units above (0, 0, 70) and
            // the minimap exit appear. The level still ends only when the player reaches z = 70.
            Assert.True(exit.isPlaying);
            Assert.True(MainWindow.Indicator.Exit.activeSelf);
            Assert.Equal(new Vector3(0f, 3f, 70f), MainWindow.Indicator.Exit.transform.position);
            Assert.True(MainWindow.MiniMap_Exit.activeSelf);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Put(0f, 70f);
            Assert.Equal(eGameState.Result, DfNetDataCenter.GameState);
        }

        [Fact]
        public void LevelClearAndResult()
        {
            // Level 4 is used so that Next can be seen moving on to level 5.
            Play.EnterLevel(1, 4);
            ClearGoals();
            Put(0f, 70f);
            Assert.Equal(eGameState.Result, DfNetDataCenter.GameState);
            // Every star is lit. The star key for level 4 ends in 3, while ClearedStages records
            // (0, 1, 4).
            Assert.All(MainWindow.Popup_Result.ClearIcon, i => Assert.Equal("StarFill", i.sprite.name));
            Assert.Equal(3, PlayerPrefs.GetInt("Star_0_0_3"));
            Assert.Equal(new[] { (0, 1, 4) }, NetworkManager.ClearedStages);
            // The result popup opens between 90 and 105 frames after the clear. Remaining time
            // uses whole minutes and seconds, as in the retry popup.
            Run("wait 90");
            Assert.False(MainWindow.Popup_Result.Root.activeSelf);
            Run("wait 15");
            Assert.True(MainWindow.Popup_Result.Root.activeSelf);
            Assert.Equal(DfNetDataCenter.Score.ToString(), MainWindow.Popup_Result.CurScore.text);
            int left = (int)DfNetDataCenter.GameTimer;
            Assert.Equal($"{left / 60} : {left % 60}", MainWindow.Popup_Result.ReaminTime.text);
            Run("click DfWindow_MainGame.OnClickLevelClear_NextLevel", "wait 5");
            Assert.Equal(5, DfNetDataCenter.GameLevel);
            Assert.Equal("Level01-05", Map.name);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Assert.False(MainWindow.Popup_Result.Root.activeSelf);
            // As a guest, the level 5 clear is neither added to ClearedStages nor saved as stars.
            NetworkManager.isGuestLogin = true;
            ClearGoals();
            Put(0f, 70f, 110);
            Assert.Single(NetworkManager.ClearedStages);
            Assert.False(PlayerPrefs.HasKey("Star_0_0_4"));
            // Next from level 5 returns to the lobby's stage popup and hides the game scene.
            Run("click DfWindow_MainGame.OnClickLevelClear_NextLevel", "wait 2");
            Assert.True(Lobby.StagePopup.Root.activeSelf);
            Assert.False(DfRoot.Instance.Scene_MainGame.gameObject.activeSelf);
        }

        [Fact]
        public void CloseResultToStageSelect()
        {
            Play.EnterLevel(1, 2);
            ClearGoals();
            // 110 frames let the result popup open before Close is clicked.
            Put(0f, 70f, 110);
            Run("click DfWindow_MainGame.OnClickLevelClear_Close", "wait 2");
            Assert.True(DfRoot.Instance.Scene_Lobby.gameObject.activeSelf);
            Assert.True(Lobby.StagePopup.Root.activeSelf);
            Assert.Null(MainWindow.MiniMap_Items);
        }

        [Fact]
        public void Retry()
        {
            Play.EnterLevel(1, 2);
            // The extinguisher is picked up before the time-out, so the retry can be seen
            // restoring it.
            Put(2f, 8f);
            DfNetDataCenter.GameTimer = 0.05f;
            Run("wait 5");
            Assert.True(MainWindow.Popup_Retry.Root.activeSelf);
            Run("click DfWindow_MainGame.OnClick_Retry", "wait 5");
            Assert.False(MainWindow.Popup_Retry.Root.activeSelf);
            // Retry restores the level: count 1, the pickup back, and 90 s on the clock less the 5
            // waited frames (89.9). The player is at the origin, all 7 minimap icons return, the
            // state is Playing and time scale is 1.
            Assert.Equal(1f, DfNetDataCenter.NetItems[0].Count);
            Assert.NotNull(Find("Item_FireExtinguisher_ForInitTutorial"));
            Assert.InRange(DfNetDataCenter.GameTimer, 89.8f, 90f);
            Assert.Equal(Vector3.zero, Player.Avatar.Position);
            Assert.Equal(7, MainWindow.MiniMap_Icons.transform.childCount);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Assert.Equal(1f, DfScene_MainGame.TimeScale);
            DfNetDataCenter.GameTimer = 0.05f;
            // Closing from the retry popup goes to the lobby and puts the time scale back to 1,
            // which the time-out had set to 0.
            Run("wait 5", "click DfWindow_MainGame.OnClickRetry_Close", "wait 2");
            Assert.True(DfRoot.Instance.Scene_Lobby.gameObject.activeSelf);
            Assert.True(Lobby.StagePopup.Root.activeSelf);
            Assert.Equal(1f, DfScene_MainGame.TimeScale);
        }

        [Fact]
        public void Pause()
        {
            Play.EnterLevel(1, 2);
            Put(0f, 56f);
            // While paused, the timer and time scale stay frozen for 20 frames. After Continue the
            // timer runs again and the door HUD remains, so the axe still works.
            Run("click DfWindow_MainGame.OnClick_Pause");
            float t = DfNetDataCenter.GameTimer;
            Run("wait 20");
            Assert.True(MainWindow.Popup_Pause.Root.activeSelf);
            Assert.Equal(t, DfNetDataCenter.GameTimer);
            Assert.Equal(0f, DfScene_MainGame.TimeScale);
            Run("click DfWindow_MainGame.OnClickPause_Continue", "wait 20");
            Assert.False(MainWindow.Popup_Pause.Root.activeSelf);
            Assert.True(DfNetDataCenter.GameTimer < t);
            Assert.NotNull(One<DfHeadUpDisplay_Door>());
            Run("click DfWindow_MainGame.OnClick_UseItem 5", "wait 45");
            Assert.Equal(3000, DfNetDataCenter.Score);
            Run("click DfWindow_MainGame.OnClick_Pause", "click DfWindow_MainGame.OnClickPause_Exit", "wait 2");
            Assert.True(Lobby.StagePopup.Root.activeSelf);
            Assert.False(DfRoot.Instance.Scene_MainGame.gameObject.activeSelf);
        }

        [Fact]
        public void Help()
        {
            Play.EnterLevel(1, 2);
            // Opening help pauses the game and stops time. It starts on page 0 of 3.
            Run("click DfWindow_MainGame.OpenHelpPopup");
            var help = MainWindow.Popup_Help.Root.transform;
            Assert.Equal(eGameState.Pause, DfNetDataCenter.GameState);
            Assert.Equal(0f, DfScene_MainGame.TimeScale);
            AssertPage(help, 0, 3);
            var next = help.Find("Pagination/ButtonNext").GetComponent<Button>();
            next.onClick.Invoke();
            AssertPage(help, 1, 3);
            // Two Next presses from page 1 stop at page 2, the last.
            next.onClick.Invoke();
            next.onClick.Invoke();
            AssertPage(help, 2, 3);
            help.Find("Pagination/ButtonPrev").GetComponent<Button>().onClick.Invoke();
            AssertPage(help, 1, 3);
            Run("click DfWindow_MainGame.CloseHelpPopup");
            Assert.False(help.gameObject.activeSelf);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Assert.Equal(1f, DfScene_MainGame.TimeScale);
        }

        /// <summary>Only page `page` and its dot lit; arrows grey at the ends.</summary>
        internal static void AssertPage(Transform popup, int page, int pages)
        {
            // For each page, its content is active only on the current page. Its navigator dot has
            // a red channel of 1 there and 160 / 255 elsewhere.
            for (int i = 0; i < pages; i++)
            {
                Assert.Equal(i == page, popup.Find("Contents").GetChild(i).gameObject.activeSelf);
                Assert.Equal(i == page ? 1f : 160f / 255f, popup.Find("Navigator").GetChild(i).GetComponent<Image>().color.r, 3);
            }
            // Prev is grey on the first page and Next on the last, checked by the same red value.
            Assert.Equal(page > 0 ? 1f : 160f / 255f, popup.Find("Pagination/ButtonPrev").GetComponent<Image>().color.r, 3);
            Assert.Equal(page < pages - 1 ? 1f : 160f / 255f, popup.Find("Pagination/ButtonNext").GetComponent<Image>().color.r, 3);
        }

        [Fact]
        public void TutorialPopups()
        {
            Play.EnterLevel(1, 2);
            // Walking up 1 unit opens popup 1-2 and stops time. After it closes, the still-held
            // axis carries the player past z = 4.5.
            Run("axis Vertical 1", "wait 10");
            var popup = Find("Popup_1-2").transform;
            Assert.Equal(0f, DfScene_MainGame.TimeScale);
            Assert.Equal(1f, Player.Avatar.Position.z, 1);
            AssertPage(popup, 0, 2);
            popup.Find("Pagination/ButtonNext").GetComponent<Button>().onClick.Invoke();
            Run("wait 2");
            AssertPage(popup, 1, 2);
            popup.Find("Header/ButtonClose").GetComponent<Button>().onClick.Invoke();
            Run("wait 20");
            Assert.Null(Find("Popup_1-2"));
            Assert.Equal(1f, DfScene_MainGame.TimeScale);
            Assert.True(Player.Avatar.Position.z > 4.5f);
            // Level 1-1 shows a 3-page popup at (-6, 2) that closes within 2 frames and restarts
            // time.
            Play.EnterLevel(1, 1);
            Put(-6f, 2f);
            popup = Find("Popup_1_Cause_of_the_fire").transform;
            Assert.Equal(0f, DfScene_MainGame.TimeScale);
            AssertPage(popup, 0, 3);
            popup.Find("Header/ButtonClose").GetComponent<Button>().onClick.Invoke();
            Run("wait 2");
            Assert.Null(Find("Popup_1_Cause_of_the_fire"));
            Assert.Equal(1f, DfScene_MainGame.TimeScale);
            // A missing popup is stood in for by a Popup_1-1; closing it keeps the level's own.
            Play.Start();
            Resources.Register("07. Tutorials/Popup_1_Cause_of_the_fire", null);
            // Enters through lobby clicks rather than Play.EnterLevel, declining the opening
            // tutorial with No.
            Run("click DfWindow_Lobby.OnClickStage_Select 1", "click DfWindow_Lobby.OnClickLevel_Select 1", "wait 60", "click DfWindow_InitTutorial.OnClick_NoButton");
            Put(-6f, 2f);
            Find("Popup_1-1").transform.Find("Header/ButtonClose").GetComponent<Button>().onClick.Invoke();
            Put(0f, 2f);
            Assert.NotNull(Find("Popup_1-1"));
        }

        [Fact]
        public void FirstLevelTutorial()
        {
            Play.EnterLevel(1, 1);
            // On this entry to 1-1, the choice popup is not shown and play starts. It appears only
            // after Retry, with time stopped.
            Assert.False(TutorialSetting.ChooseBeginTutorial.activeSelf);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Put(2f, 8f);
            Assert.False(TutorialSetting.Tutorial.activeSelf);
            Run("click DfWindow_MainGame.OnClick_Retry", "wait 5");
            Assert.True(TutorialSetting.ChooseBeginTutorial.activeSelf);
            Assert.Equal(0f, DfScene_MainGame.TimeScale);
            var tutorial = MainWindow.Popup_InitTutorial.Root.GetComponent<DfWindow_InitTutorial>();
            // Yes starts the dialog with only its first character shown. The next marker stays
            // hidden until 200 frames have shown the whole line.
            Run("click DfWindow_InitTutorial.OnClick_YesButton");
            Assert.True(TutorialSetting.Dialog.activeSelf);
            Assert.Equal(tutorial.DialogScript(0).Substring(0, 1), TutorialSetting.DialogText.text);
            Assert.False(TutorialSetting.DialogNextImg.activeSelf);
            Run("wait 200");
            Assert.Equal(tutorial.DialogScript(0), TutorialSetting.DialogText.text);
            Assert.True(TutorialSetting.DialogNextImg.activeSelf);
            // Three more clicks, each given 200 frames, reach dialog 3, which highlights circle 0.
            for (int i = 1; i <= 3; i++)
                Run("mouse down", "mouse up", "wait 200");
            Assert.Equal(3, tutorial.CurrentDialogIndex);
            Assert.True(TutorialSetting.Circle[0].activeSelf);
            Run("mouse down", "mouse up");
            Assert.False(TutorialSetting.Tutorial.activeSelf);
            Assert.False(TutorialSetting.Circle[0].activeSelf);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            // Picking up the extinguisher advances to dialog 5, highlights circle 1 and pauses the
            // game until the next click.
            Put(2f, 8f);
            Assert.Equal(5, tutorial.CurrentDialogIndex);
            Assert.True(TutorialSetting.Circle[1].activeSelf);
            Assert.Equal(eGameState.Pause, DfNetDataCenter.GameState);
            Run("wait 200", "mouse down", "mouse up");
            Assert.False(TutorialSetting.Tutorial.activeSelf);
            Put(0f, 56f);
            Run("click DfWindow_MainGame.OnClick_UseItem 5", "wait 45");
            Assert.Equal(3000, DfNetDataCenter.Score);
            Put(0f, 40f);
            // Pressing spray at z = 40 jumps to dialog 7 and shows the block, and the extinguisher
            // animation does not start.
            Run("click DfWindow_MainGame.OnMouseDown_Item 0", "wait 2");
            Assert.Equal(7, tutorial.CurrentDialogIndex);
            Assert.True(TutorialSetting.Block.activeSelf);
            Assert.False(Player.Animator.GetBool("UsingExtinguish"));
            for (int i = 8; i <= 10; i++)
                Run("wait 200", "mouse down", "mouse up");
            // After dialogs 8 to 10, the tutorial ends and play resumes.
            Assert.Equal(10, tutorial.CurrentDialogIndex);
            Assert.False(MainWindow.Popup_InitTutorial.IsTutorial);
            Assert.False(TutorialSetting.Tutorial.activeSelf);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
        }

        [Fact]
        public void Minimap()
        {
            Play.EnterLevel(1, 2);
            // With MinimapRate[1] set to 2, minimap positions come out at 0.9 times world x and z.
            // The player at (10, 20) gives (9, 18), and the exit at z = 70 gives 63.
            MainWindow.MinimapRate[1] = 2f;
            Put(10f, 20f);
            Assert.Equal(new Vector2(9f, 18f), ((RectTransform)MainWindow.MiniMap_Player.transform).anchoredPosition);
            Assert.Equal(new Vector2(0f, 63f), ((RectTransform)MainWindow.MiniMap_Exit.transform).anchoredPosition);
            // Re-entering through the lobby rebuilds all 7 minimap icons.
            Run("click DfWindow_MainGame.OnClick_ToLobby", "click DfWindow_Lobby.OnClickStage_Select 1", "click DfWindow_Lobby.OnClickLevel_Select 2", "wait 60");
            Assert.Equal(7, MainWindow.MiniMap_Icons.transform.childCount);
        }

        [Fact]
        public void TimeScale()
        {
            Play.EnterLevel(1, 2);
            Animator[] animators = null;
            // Collects the three animators on each call, so the call after Retry checks the
            // animators present then. It then times out and expects every one at speed 0.
            void TimeOut()
            {
                animators = new[] { Player.Animator, One<DfAvatarAIController>().Animator, One<DfAvatarMonsterController>().Animator };
                DfNetDataCenter.GameTimer = 0.05f;
                Run("wait 5");
                Assert.All(animators, a => Assert.Equal(0f, a.speed));
            }
            TimeOut();
            // With TimeScale 0.5 and the event sent with 2, the animators are expected back at
            // speed 1.
            DfScene_MainGame.TimeScale = 0.5f;
            JEventHandler.ExecuteEvent("OnChangeTimeScale", 2f);
            Assert.All(animators, a => Assert.Equal(1f, a.speed));
            // After Retry, a second time-out freezes the animators again.
            Run("click DfWindow_MainGame.OnClickRetry_Retry", "wait 5");
            TimeOut();
        }
    }
}

/*
 * Exercises finer game rules in a running level 1-2: how the player's trail of path points is
 * spaced, capped and ordered, when HP loss opens the retry popup, how the clear-goal flags switch
 * off and gate the exit, and that out-of-range page changes are ignored. Each test starts from
 * Play.EnterLevel, then drives the game through the Live shortcuts, direct calls and scripted Run
 * lines.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Zensator;
using Zensator.DinoFireFighter;
using static Game.Tests.Live;

namespace Game.Tests
{
    public class MainGameRuleTests
    {
        [Fact]
        public void PathPoints_SpacedTwoApart_AtMost101_NewestFirst_EventOnlyWhenAdded()
        {
            Play.EnterLevel(1, 2);
            int fired = 0;
            // Counts path point update events so the test can tell accepted points from rejected
            // ones.
            JEventHandler.RegisterEvent(Player.Avatar, "OnEvent_PlayerPathPointUpdated", () => fired++);
            Player.ClearPathPoints();
            Player.AddPathPoint(Vector3.zero);
            // A point exactly 2 units from the last kept one is rejected: the count stays 1 and
            // only the first add fired.
            Player.AddPathPoint(new Vector3(0f, 0f, 2f));
            Assert.Equal(1, Player.PathPointCount);
            Assert.Equal(1, fired);
            // At 2.1 units the point is kept and placed at index 0, ahead of the origin, so the
            // newest point comes first.
            Player.AddPathPoint(new Vector3(0f, 0f, 2.1f));
            Assert.Equal(2, fired);
            Assert.Equal(2.1f, Player.GetPathPoint(0).z);
            Assert.Equal(0f, Player.GetPathPoint(1).z);
            for (int i = 1; i <= 150; i++)
                Player.AddPathPoint(new Vector3(0f, 0f, 2.1f + 3f * i));
            // Trace: the 150 points are 3 apart, so all are accepted (fired 2 + 150 = 152), but
            // only 101 are kept. Index 0 is i = 150, 2.1 + 450 = 452.1. Index 100 is i = 50, 2.1 +
            // 150 = 152.1.
            Assert.Equal(101, Player.PathPointCount);
            Assert.Equal(152, fired);
            Assert.Equal(452.1f, Player.GetPathPoint(0).z, 2);
            Assert.Equal(152.1f, Player.GetPathPoint(100).z, 2);
        }

        [Fact]
        public void DamageHP_RetryOnlyBelowZero()
        {
            Play.EnterLevel(1, 2);
            // HP reaching exactly 0 keeps the game playing; only a value below zero opens the
            // retry popup.
            Player.DamageHP(100f);
            Assert.Equal(0f, Player.CurrentHP);
            Assert.False(MainWindow.Popup_Retry.Root.activeSelf);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            DfNetDataCenter.GameTimer = 125.9f;
            Player.DamageHP(0.5f);
            Assert.Equal(-0.5f, Player.CurrentHP);
            Assert.True(MainWindow.Popup_Retry.Root.activeSelf);
            // 125.9 seconds left shows as 2 : 5. That is whole minutes and seconds without
            // padding, with the fraction dropped.
            Assert.Equal("2 : 5", MainWindow.Popup_Retry.ReaminTime.text);
            Assert.Equal(eGameState.Pause, DfNetDataCenter.GameState);
        }

        [Fact]
        public void ClearConditions_GoalFlagsSwitchOff_ExitOnlyWithPlayerInside()
        {
            Play.EnterLevel(1, 2);
            var goals = Map.GameLevelClearCondition;
            var exit = Find("MapObject_Exit").GetComponentInChildren<ParticleSystem>();
            // Standing on the exit before any goal is met does not end the level.
            Put(0f, 70f);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Assert.False(exit.isPlaying);
            foreach (var fire in Object.FindObjectsOfType<DfMapObject>().Where(m => m.MapObjectType == eMapObjectType.Fire))
                fire.PutOutFire(eItemType.ThrowExtinguisher);
            Run("wait 105");
            // Each named flag reads true while its goal is still open. IsClear[0] follows the fire
            // goal.
            Assert.Equal(new[] { true, false, false }, goals.IsClear);
            Assert.False(goals.PutOffAllFires);
            Assert.True(goals.SaveDinos);
            Assert.True(goals.Spark);
            Put(2f, 50f);
            Assert.False(goals.SaveDinos);
            // With a spark still in place, the exit effect stays off even after the rescue.
            Assert.False(exit.isPlaying);
            Put(0f, 60f);
            Run("click DfHeadUpDisplay_Touch.OnClickIcon", "wait 2");
            Assert.False(goals.Spark);
            Assert.True(exit.isPlaying);
            // The monster is moved into the exit area. The level must not end until the player
            // stands there too.
            One<DfAvatarMonsterController>().transform.position = new Vector3(0f, 0f, 71f);
            Put(0f, 64f, 3);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Put(0f, 70f);
            Assert.Equal(eGameState.Result, DfNetDataCenter.GameState);
        }

        [Fact]
        public void ChangePage_OutOfRange_Ignored()
        {
            Play.EnterLevel(1, 2);
            // The help popup is moved to page 1 of 3. Then -1 and 3 fall outside 0..2 and leave it
            // there.
            Run("click DfWindow_MainGame.OpenHelpPopup", "click DfWindow_MainGame.OnClickNextButton");
            MainWindow.ChangePage(-1);
            MainWindow.ChangePage(3);
            MainGameTests.AssertPage(MainWindow.Popup_Help.Root.transform, 1, 3);
            // Walking forward opens the two-page tutorial popup, where -1 and 2 are both out of
            // range.
            Run("click DfWindow_MainGame.CloseHelpPopup", "axis Vertical 1", "wait 10");
            DfWindow_Tutorial.Instance.ChangePage(-1);
            DfWindow_Tutorial.Instance.ChangePage(2);
            MainGameTests.AssertPage(Find("Popup_1-2").transform, 0, 2);
        }
    }
}

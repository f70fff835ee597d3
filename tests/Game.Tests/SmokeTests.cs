using UnityEngine;
using Xunit;
using Zensator.DinoFireFighter;

namespace Game.Tests
{
    public class SmokeTests
    {
        [Fact]
        public void LevelOpens()
        {
            Play.EnterLevel(1, 2);
            Assert.Equal(eGameState.Playing, DfNetDataCenter.GameState);
            Assert.NotNull(DfStageGameMap.Instance);
        }
    }
}

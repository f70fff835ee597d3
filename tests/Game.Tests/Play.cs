using System.IO;
using Example;
using Xunit;
using Zensator.DinoFireFighter;

// The game keeps its state in statics, as a Unity game does: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Drives the example's scene with its typed commands, as a player would.</summary>
    static class Play
    {
        public static DfRoot Start(string pageAddress = null) => Scene.Load(pageAddress);

        /// <summary>Runs the commands; a command the example rejects fails the test.</summary>
        public static string Run(params string[] lines)
        {
            var output = new StringWriter();
            foreach (var line in lines)
                Commands.Run(line, output);
            Assert.DoesNotContain("error:", output.ToString());
            return output.ToString();
        }

        /// <summary>From the lobby into a level; stage 1 level 1's tutorial question is declined.</summary>
        public static DfRoot EnterLevel(int stage, int level)
        {
            var root = Start();
            Run("click DfWindow_Lobby.OnClickStage_Select " + stage, "click DfWindow_Lobby.OnClickLevel_Select " + level, "wait 60");
            if (stage == 1 && level == 1)
                Run("click DfWindow_InitTutorial.OnClick_NoButton");
            return root;
        }
    }
}

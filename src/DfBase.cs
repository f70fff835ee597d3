/*
 * Holds shared constants: background-music and click-sound file names, and a message key. Also
 * holds two static fields that any code can change. GameLevel here starts at 1, separately from
 * DfNetDataCenter.GameLevel.
 */
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace Zensator.DinoFireFighter
{
    public static class DfBase
    {
        public const string MainBGMSoundFileName = "Casual Game Music 13";
        public const string StageBGMSoundFileName = "Casual Game Music 17";
        public const string ButtonClickSoundFileName = "";

        public const string OnChangeTimeScale = "OnChangeTimeScale";


        public static int GameLevel = 1;

        public static bool ItemInput = false;
    }
}

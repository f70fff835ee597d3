/*
 * Holds the game's runtime data as static state. Serializable record classes describe game state,
 * user, avatar and item data. A static center owns one game-state record, one user record and a
 * six-slot item array. Stage and GameLevel read and write through the game-state record, while
 * score, diamonds, timer and game state are plain static fields.
 */
using System;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;


namespace Zensator.DinoFireFighter
{
    // Net RAW Data
    [Serializable]
    public class DfNetData : JNetData
    {
        public DfNetData()
        {
        }
    }

    [Serializable]
    public class DfNetData_GameState : DfNetData
    {
        public int     Stage = 0;
        public int     GameLevel = 0;
        public int     GameScore = 0;

        public DfNetData_GameState()
        {
        }
    }

    [Serializable]
    public class DfNetData_User : DfNetData
    {
        public string  UserID;
        public string  Password;

        public DfNetData_User()
        {
        }
    }

    [Serializable]
    public class DfNetData_Avatar : DfNetData
    {
        public float   HP = 100;
        public float   MaxHP = 100;

        public float   MoveSpeed = 3;
        public float   RotSpeed = 30;

        public DfNetData_Avatar()
        {
        }
    }

    [Serializable]
    public class DfNetData_Item : DfNetData
    {
        public eItemType ItemType;
        public float   Count;
        public bool    Using;
        public int     Key;

        /// <summary>
        /// Looked up through DfRoot.Instance on every read rather than stored, so it has no backing
        /// field and is not part of the serialized data.
        /// </summary>
        public DfDataInfo_Item DataInfo => DfRoot.Instance.GetItemInfo(ItemType);

        public DfNetData_Item()
        {
        }
    }

    [System.Serializable]
    public class DfDataInfo_Item
    {
        public eItemType ItemType;
        public string    ItemName;
        public GameObject MapItemPrefab;
        public Texture   Icon;


        public DfDataInfo_Item()
        {
        }
    }

    public static class DfNetDataCenter
    {
        public static DfNetData_GameState NetGameState;
        public static DfNetData_User      NetUser;

        /// <summary>
        /// GetItem indexes this array by the integer value of an eItemType, and the static
        /// constructor fills slot i with type (eItemType)i.
        /// </summary>
        public static DfNetData_Item[]    NetItems;


        public static int    Stage
        {
            get
            {
                return NetGameState.Stage;
            }
            set
            {
                NetGameState.Stage = value;
            }
        }

        public static int    GameLevel
        {
            get
            {
                return NetGameState.GameLevel;
            }
            set
            {
                NetGameState.GameLevel = value;
            }
        }

        public static int    Diamond_Blue;
        public static int    Diamond_Red;


        public static int    Score;

        public static eGameState GameState;

        public static float  GameTimer;
        

        /// <summary>
        /// Runs once before any member is first used, so both records and all six item slots exist
        /// before other code reads them, each item with Count 0.
        /// </summary>
        static DfNetDataCenter()
        {
            NetGameState = new DfNetData_GameState();
            NetUser = new DfNetData_User();

            NetItems = new DfNetData_Item [ 6 ];
            for ( int i = 0; i < NetItems.Length; i++ )
            {
                NetItems[i] = new DfNetData_Item();
                NetItems[i].ItemType = ( eItemType ) i;
                NetItems[i].Count = 0;
            }
        }

        /// <summary>
        /// Replaces all six slots with fresh items of Count 1, so earlier Using or Key values are
        /// dropped. Each slot gets a fixed type, and GetItem finds it there only if that type's
        /// integer value equals the slot index.
        /// </summary>
        public static void InitVirtualDatas()
        {
            NetItems[0] = new DfNetData_Item();
            NetItems[0].ItemType = eItemType.Extinguisher;
            NetItems[0].Count = 1;

            NetItems[1] = new DfNetData_Item();
            NetItems[1].ItemType = eItemType.LiquidExtinguisher;
            NetItems[1].Count = 1;

            NetItems[2] = new DfNetData_Item();
            NetItems[2].ItemType = eItemType.ThrowExtinguisher;
            NetItems[2].Count = 1;

            NetItems[3] = new DfNetData_Item();
            NetItems[3].ItemType = eItemType.LoudSpeaker;
            NetItems[3].Count = 1;

            NetItems[4] = new DfNetData_Item();
            NetItems[4].ItemType = eItemType.GasMask;
            NetItems[4].Count = 1;

            NetItems[5] = new DfNetData_Item();
            NetItems[5].ItemType = eItemType.FireAx;
            NetItems[5].Count = 1;
        }

        /// <summary>
        /// Resets only Score and the timer; Stage, items, diamonds and GameState keep their values.
        /// </summary>
        public static void InitGameLevel( float gameTime )
        {
            Score = 0;
            GameTimer = gameTime;
        }

        /// <summary>
        /// Counts how many of the thresholds 0, 10 and 20 the remaining time strictly exceeds: 15
        /// gives 2, 10 gives 1, 21 gives 3, and 0 or less gives 0.
        /// </summary>
        public static int  StarCount( int remaintime )
        {
            const int count = 3;
            float[] times = new float [ count ];

            times[0] = 0;
            times[1] = 10;
            times[2] = 20;

            int starcount = 0;

            for( int i = 0; i < count; i++ )
            {
                if( remaintime > times[i] && starcount < i+1 )
                {
                    starcount++;
                }
            }

            return starcount;
        }

        /// <summary>
        /// An enum value outside 0 to 5 throws IndexOutOfRangeException. The shared array entry
        /// itself is returned, so changes made through it persist.
        /// </summary>
        public static DfNetData_Item GetItem( eItemType itemType )
        {
            return NetItems[ ( int ) itemType ];
        }
    }
}

using UnityEngine;

namespace Zensator.DinoFireFighter
{
    /// <summary>
    /// Keeps the best star count of each level on this device (PlayerPrefs).
    /// </summary>
    public class StarDataManager
    {
        private static StarDataManager _instance;

        public static StarDataManager Instance
        {
            get
            {
                if (null == _instance)
                {
                    _instance = new StarDataManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Stores stars and returns true only when it beats the kept count of that level.
        /// </summary>
        public bool CheckNewRecord(int game, int stageIndex, int levelIndex, int stars)
        {
            string key = string.Format("Star_{0}_{1}_{2}", game, stageIndex, levelIndex);
            if (stars <= PlayerPrefs.GetInt(key, 0))
                return false;

            PlayerPrefs.SetInt(key, stars);
            PlayerPrefs.Save();
            return true;
        }
    }
}

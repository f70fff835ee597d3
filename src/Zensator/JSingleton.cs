using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// One live instance per type: the cached one while it lives, else the one found in the
    /// scene, else a new GameObject named after the type carrying it.
    /// </summary>
    public class JSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity's == treats a destroyed instance as null, so it is looked up again.
                if (null == _instance)
                {
                    _instance = Object.FindObjectOfType<T>();
                    if (null == _instance)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }
                return _instance;
            }
        }
    }
}

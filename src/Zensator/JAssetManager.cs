using System.Collections.Generic;
using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Where assets are loaded from.
    /// </summary>
    public enum eAssetType
    {
        UnityResources,
    }

    /// <summary>
    /// Loads assets by key (a Resources path), keeping the cached ones by that key.
    /// </summary>
    public static class JAssetManager
    {
        public static eAssetType DefaultAssetType = eAssetType.UnityResources;

        private static Dictionary<string, Object> _assets = new Dictionary<string, Object>();

        /// <summary>
        /// Completes on a later turn of the frame loop, as Resources.LoadAsync does. Null when no
        /// asset has this key.
        /// </summary>
        public static async Task<T> LoadAsync<T>(string key, bool cache) where T : Object
        {
            await Task.Yield();

            T asset = getCached(key) as T;
            if (null == asset)
            {
                asset = Resources.Load<T>(key);
                if (cache && null != asset)
                {
                    _assets[key] = asset;
                }
            }
            return asset;
        }

        /// <summary>
        /// The cached asset, or with load set, the asset loaded now (and cached). Null when
        /// missing.
        /// </summary>
        public static Object GetAsset(string key, bool load)
        {
            Object asset = getCached(key);
            if (null == asset && load)
            {
                asset = Resources.Load(key);
                if (null != asset)
                {
                    _assets[key] = asset;
                }
            }
            return asset;
        }

        /// <summary>
        /// The instance is named after the asset (no "(Clone)"), so it can be found by that
        /// name. Unless instantiateInWorldSpace is set, position and rotation are taken relative
        /// to parent.
        /// </summary>
        public static async Task<GameObject> InstantiateAsync(string key, Vector3 position, Quaternion rotation, Transform parent, bool instantiateInWorldSpace)
        {
            GameObject prefab = await LoadAsync<GameObject>(key, true);
            if (null == prefab)
            {
                Debug.LogError("[JAssetManager] InstantiateAsync: no asset " + key);
                return null;
            }

            GameObject instance = Object.Instantiate(prefab, position, rotation, parent);
            if (false == instantiateInWorldSpace && null != parent)
            {
                instance.transform.localPosition = position;
                instance.transform.localRotation = rotation;
            }
            instance.name = prefab.name;
            return instance;
        }

        private static Object getCached(string key)
        {
            Object asset;
            if (_assets.TryGetValue(key, out asset) && null != asset)
            {
                return asset;
            }
            return null;
        }
    }
}

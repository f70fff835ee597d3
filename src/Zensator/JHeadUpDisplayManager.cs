using System.Threading.Tasks;
using UnityEngine;

namespace Zensator
{
    public class JHeadUpDisplayManager : JSingleton<JHeadUpDisplayManager>
    {
        /// <summary>
        /// Makes a HUD from the prefab under key, placed under parent or else under the canvas of
        /// its type, and initializes it for target. Null when the prefab is missing.
        /// </summary>
        public async Task<JHeadUpDisplay> MakeHud(eHudType hudType, string prefabKey, Transform target, Transform parent = null)
        {
            GameObject prefab = await JAssetManager.LoadAsync<GameObject>(prefabKey, true);
            if (null == prefab)
            {
                Debug.LogError("[JHeadUpDisplayManager] MakeHud: no asset " + prefabKey);
                return null;
            }

            JHeadUpDisplayCanvas canvas = getCanvas(hudType);
            GameObject go = Instantiate(prefab, null != parent ? parent : canvas.transform);

            JHeadUpDisplay hud = go.GetComponent<JHeadUpDisplay>();
            hud.Initialize(canvas, target, parent);
            return hud;
        }

        /// <summary>
        /// The child canvas of that type, created on first use.
        /// </summary>
        private JHeadUpDisplayCanvas getCanvas(eHudType hudType)
        {
            foreach (JHeadUpDisplayCanvas canvas in GetComponentsInChildren<JHeadUpDisplayCanvas>(true))
            {
                if (hudType == canvas.HudType)
                    return canvas;
            }

            GameObject go = new GameObject(hudType.ToString());
            go.transform.SetParent(transform, false);
            JHeadUpDisplayCanvas newCanvas = go.AddComponent<JHeadUpDisplayCanvas>();
            newCanvas.HudType = hudType;
            return newCanvas;
        }
    }
}

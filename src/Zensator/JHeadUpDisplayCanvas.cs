using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// The kinds of HUD, each drawn on its own canvas.
    /// </summary>
    public enum eHudType
    {
        Overlay2D,
    }

    /// <summary>
    /// The canvas the HUDs of one type are drawn on.
    /// </summary>
    public class JHeadUpDisplayCanvas : MonoBehaviour
    {
        public eHudType HudType;
    }
}

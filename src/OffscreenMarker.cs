/*
 * Registers each marker with the offscreen-marker camera script while enabled and calls that
 * script's Remove when disabled; Icon, Arrow and Color describe its look.
 */
using UnityEngine;

namespace Zensator.DinoFireFighter
{
    class OffscreenMarker : MonoBehaviour
    {
        public Texture Icon;
        public Texture Arrow;
        public Color Color = Color.white;
        void OnEnable()
        {
            OffscreenMarkersCameraScript instance = OffscreenMarkersCameraScript.Instance();
            // Registration is skipped when Instance() returns nothing.
            if (instance)
            {
                instance.Register(this);
            }
        }

        void OnDisable()
        {
            OffscreenMarkersCameraScript.Remove();
        }
    }
}

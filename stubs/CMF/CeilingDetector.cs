// Stand-in for the CMF character movement library: CeilingDetector. Nothing reports ceiling
// contacts here, so HitCeiling stays false.
using UnityEngine;

namespace CMF
{
    public class CeilingDetector : MonoBehaviour
    {
        [System.NonSerialized] bool _ceilingWasHit;

        public bool HitCeiling()
        {
            return _ceilingWasHit;
        }

        public void ResetFlags()
        {
            _ceilingWasHit = false;
        }
    }
}

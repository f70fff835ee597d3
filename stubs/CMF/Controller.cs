// Stand-in for the CMF character movement library: the Controller base class the game's avatar
// controllers derive from.
using UnityEngine;

namespace CMF
{
    public abstract class Controller : MonoBehaviour
    {
        public abstract Vector3 GetVelocity();
        public abstract Vector3 GetMovementVelocity();
        public abstract bool IsGrounded();

        public delegate void VectorEvent(Vector3 v);
        [System.NonSerialized] public VectorEvent OnJump;
        [System.NonSerialized] public VectorEvent OnLand;
    }
}

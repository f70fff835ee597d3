// Stand-in for the CMF character movement library: VectorMath helpers.
using UnityEngine;

namespace CMF
{
    public static class VectorMath
    {
        /// <summary>Dot product of v with the normalized direction.</summary>
        public static float GetDotProduct(Vector3 v, Vector3 direction)
        {
            return Vector3.Dot(v, direction.normalized);
        }

        /// <summary>The part of v along direction.</summary>
        public static Vector3 ExtractDotVector(Vector3 v, Vector3 direction)
        {
            direction = direction.normalized;
            return direction * Vector3.Dot(v, direction);
        }

        /// <summary>v without its part along direction.</summary>
        public static Vector3 RemoveDotVector(Vector3 v, Vector3 direction)
        {
            return v - ExtractDotVector(v, direction);
        }

        /// <summary>Moves current toward target by at most speed × deltaTime, never past it.</summary>
        public static Vector3 IncrementVectorTowardTargetVector(Vector3 current, float speed, float deltaTime, Vector3 target)
        {
            return Vector3.MoveTowards(current, target, speed * deltaTime);
        }
    }
}

// Stand-in for the CMF character movement library: Mover, which finds the ground below the body's
// capsule with a ray and moves the body by the velocity it is given each physics step, keeping a
// grounded body on the ground. Walls do not stop it.
using UnityEngine;

namespace CMF
{
    public class Mover : MonoBehaviour
    {
        /// <summary>How far below the capsule bottom the ground is still found.</summary>
        public float stepHeight = 0.25f;

        [System.NonSerialized] bool _isGrounded;
        [System.NonSerialized] bool _extendSensorRange;
        [System.NonSerialized] Vector3 _groundPoint;
        [System.NonSerialized] Vector3 _groundNormal = Vector3.up;

        CapsuleCollider Capsule => GetComponent<CapsuleCollider>();

        Vector3 Centre
        {
            get
            {
                var capsule = Capsule;
                return capsule != null ? transform.TransformPoint(capsule.center) : transform.position;
            }
        }

        float HalfHeight
        {
            get
            {
                var capsule = Capsule;
                return capsule != null ? capsule.height * 0.5f * Mathf.Abs(transform.lossyScale.y) : 0f;
            }
        }

        /// <summary>
        /// Casts a ray down from the capsule centre, over half the height plus stepHeight (plus
        /// another stepHeight while the sensor range is extended), ignoring triggers and this
        /// object's own colliders.
        /// </summary>
        public void CheckForGround()
        {
            float range = HalfHeight + stepHeight * (_extendSensorRange ? 2f : 1f);

            // Raycast gives the nearest hit only, so own colliders are switched off for the cast.
            var own = GetComponentsInChildren<Collider>(true);
            var wasEnabled = new bool[own.Length];
            for (int i = 0; i < own.Length; i++)
            {
                wasEnabled[i] = own[i].enabled;
                own[i].enabled = false;
            }

            RaycastHit hit;
            _isGrounded = Physics.Raycast(Centre, Vector3.down, out hit, range, Physics.DefaultRaycastLayers, QueryTriggerInteraction.Ignore);

            for (int i = 0; i < own.Length; i++)
                own[i].enabled = wasEnabled[i];

            if (_isGrounded)
            {
                _groundPoint = hit.point;
                _groundNormal = hit.normal;
            }
            else
            {
                _groundNormal = Vector3.up;
            }
        }

        public bool IsGrounded()
        {
            return _isGrounded;
        }

        public Vector3 GetGroundNormal()
        {
            return _groundNormal;
        }

        public void SetExtendSensorRange(bool isExtended)
        {
            _extendSensorRange = isExtended;
        }

        /// <summary>
        /// Moves the body by velocity × Time.deltaTime (called from FixedUpdate). When grounded and
        /// not moving up, the capsule bottom is set onto the last ground point's height.
        /// </summary>
        public void SetVelocity(Vector3 velocity)
        {
            Vector3 position = transform.position + velocity * Time.deltaTime;
            transform.position = position;
            if (_isGrounded && velocity.y <= 0f)
            {
                float bottom = Centre.y - HalfHeight;
                position.y += _groundPoint.y - bottom;
                transform.position = position;
            }
        }

        /// <summary>The capsule's radius becomes half the thickness.</summary>
        public void SetColliderThickness(float thickness)
        {
            var capsule = Capsule;
            if (capsule != null)
                capsule.radius = thickness * 0.5f;
        }
    }
}

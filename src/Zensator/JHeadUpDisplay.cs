/*
 * Keeps this HUD's world position equal to its target's, copying it on Initialize, on OnEnable and
 * in LateUpdate. LateUpdate runs after every Update, so moves the target made that frame are
 * caught. With no target yet, the HUD stays where it was placed.
 */
using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// A HUD drawn over a target object: it follows the target's position while the target
    /// lives.
    /// </summary>
    public class JHeadUpDisplay : MonoBehaviour
    {
        protected Transform _targetTM;

        public virtual void Initialize(JHeadUpDisplayCanvas hud_canvas, Transform targetTM, Transform parentTM = null)
        {
            _targetTM = targetTM;
            followTarget();
        }

        public virtual void LateUpdate()
        {
            followTarget();
        }

        public virtual void OnEnable()
        {
            followTarget();
        }

        public virtual void OnDisable()
        {
        }

        public virtual void Destroy()
        {
            Object.Destroy(gameObject);
        }

        private void followTarget()
        {
            // Unity's != treats a destroyed target as null, so once the target is gone the HUD
            // simply stops moving.
            if (null != _targetTM)
            {
                transform.position = _targetTM.position;
            }
        }
    }
}

using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// A scene root object. JSceneManager activates one scene object at a time; each scene sets
    /// itself up in OnEnable and tears down in OnDisable.
    /// </summary>
    public class JScene : MonoBehaviour
    {
        public virtual void OnEnable()
        {
        }

        public virtual void OnDisable()
        {
        }
    }
}

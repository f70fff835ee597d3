using UnityEngine;

namespace Zensator.DinoFireFighter
{
    /// <summary>
    /// The star marks of one level in the lobby's level popup.
    /// </summary>
    public class Level_Stars : MonoBehaviour
    {
    }
}

// Stand-in for the on-screen virtual joystick asset (Joystick): the direction its touch sets, read
// through Horizontal and Vertical. The host moves it with SetDirection; OnPointerUp releases it.
using UnityEngine;
using UnityEngine.EventSystems;

public class Joystick : MonoBehaviour
{
    [System.NonSerialized] Vector2 _input;

    public float Horizontal => _input.x;
    public float Vertical => _input.y;

    /// <summary>The host's touch: a direction longer than 1 is cut to length 1, as the asset's handle range does.</summary>
    public void SetDirection(Vector2 direction)
    {
        _input = direction.magnitude > 1f ? direction.normalized : direction;
    }

    /// <summary>Releases the stick to zero. eventData may be null.</summary>
    public virtual void OnPointerUp(PointerEventData eventData)
    {
        _input = Vector2.zero;
    }
}

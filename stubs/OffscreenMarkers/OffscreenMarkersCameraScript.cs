// Stand-in for the off-screen marker camera script asset (OffscreenMarkersCameraScript): keeps the
// markers registered with the live camera script. It draws nothing.
using System.Collections.Generic;
using UnityEngine;

public class OffscreenMarkersCameraScript : MonoBehaviour
{
    [System.NonSerialized] List<Component> _markers;

    public IReadOnlyList<Component> Markers => _markers ??= new List<Component>();

    /// <summary>The script on an active object, or null.</summary>
    public static OffscreenMarkersCameraScript Instance()
    {
        return FindObjectOfType<OffscreenMarkersCameraScript>();
    }

    public void Register(Component marker)
    {
        _markers ??= new List<Component>();
        if (!_markers.Contains(marker))
            _markers.Add(marker);
    }

    /// <summary>Clears every marker registered with the live script.</summary>
    public static void Remove()
    {
        var instance = Instance();
        if (instance != null)
            instance._markers?.Clear();
    }
}

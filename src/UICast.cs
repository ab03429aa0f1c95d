using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Tells whether the current touch is held on a UI element, so that it is not taken as a hop.
/// </summary>
public static class UICast
{
    public static bool IsGlobalTouch
    {
        get
        {
            return Input.touchCount > 0 && EventSystem.current != null &&
                   EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
        }
    }
}

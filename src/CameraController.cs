using UnityEngine;

/// <summary>
/// On the main camera: switches its blur effect, used behind the character selection.
/// </summary>
public class CameraController : MonoBehaviour
{
    public Behaviour blurEffect;

    public void EnableBlur()
    {
        blurEffect.enabled = true;
    }

    public void DisableBlur()
    {
        blurEffect.enabled = false;
    }
}

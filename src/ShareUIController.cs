using System;
using UnityEngine;

/// <summary>
/// The share panel: the picture it shows, and a tap on it.
/// </summary>
public class ShareUIController : MonoBehaviour
{
    public static event Action TouchShareUI = null;

    public Texture2D ImgTex { get; set; }

    public void OnTouch()
    {
        if (TouchShareUI != null)
            TouchShareUI();
    }
}

using UnityEngine;

/// <summary>
/// A thrown object (tag "Throwed"); TargetTag names whom it is aimed at.
/// </summary>
public class FiredObjectController : MonoBehaviour
{
    public string TargetTag = "Player";
}

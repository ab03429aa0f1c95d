using UnityEngine;

/// <summary>
/// Base of the objects fixed on a cell: the scene's player, the object's own collider and its
/// model, the first child.
/// </summary>
public class FixedObjectController : MonoBehaviour
{
    protected PlayerController playerController;
    protected Collider colliderUnit;
    protected GameObject body;

    protected void Awake()
    {
        playerController = FindObjectOfType<PlayerController>();
        colliderUnit = GetComponent<Collider>();
        body = transform.GetChild(0).gameObject;
    }
}

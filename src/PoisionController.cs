/*
 * Acts as a hazard the player can touch. Unless the player is immortal, touching it hides it and
 * multiplies the health drain by affectIndex for timeAffect seconds. It then sets the drain back
 * to 1 and returns the object to the pool.
 */
using UnityEngine;
using System.Collections;

public class PoisionController : FixedObjectController
{
    [SerializeField]
    private float timeAffect = 4f;

    [SerializeField, Range(1f, 5f)]
    private float affectIndex = 2f;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player") && !playerController.IsImmortal)
        {
            // The default of 2 doubles the drain rate.
            playerController.BleedIndex = affectIndex;
            colliderUnit.enabled = false;
            body.SetActive(false);

            StartCoroutine(ActivePoision());
        }
    }

    private IEnumerator ActivePoision()
    {
        float t = timeAffect;
        while (t > 0)
        {
            t -= Time.deltaTime;
            yield return null;
        }
        playerController.BleedIndex = 1;
        ObjectPool.Instance.PoolObject(gameObject);
    }
}

using UnityEngine;

/// <summary>
/// A power-up (tag "PowerUp"): on the player's touch it grants its power and goes back to the pool.
/// </summary>
public class CollectObjectController : FixedObjectController
{
    public PowerUp typePower;

    private void OnTriggerEnter(Collider other)
    {
        if (other.tag.Equals("Player"))
        {
            switch (typePower)
            {
                case PowerUp.Shield:
                    playerController.ShieldNumber++;
                    break;
                case PowerUp.Smash:
                    playerController.IsSmash = true;
                    break;
                case PowerUp.Reflect:
                    playerController.ISReflect = true;
                    break;
            }
            ObjectPool.Instance.PoolObject(gameObject);
        }
    }
}

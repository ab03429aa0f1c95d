using UnityEngine;

/// <summary>
/// An enemy (tag "Enemy") on a cell. The player's hit takes one health point, or kills it.
/// </summary>
public class EnemyController : MonoBehaviour
{
    public int HealthPoint = 2;
    public int XP = 10;
    public float HPRegen = 10f;
    public TypeEnemy typeEnemy;

    private bool isDie;

    /// <summary>Setting it true takes the enemy off the board.</summary>
    public bool IsDie
    {
        get { return isDie; }
        set
        {
            isDie = value;
            if (isDie)
                ObjectPool.Instance.PoolObject(gameObject);
        }
    }
}

/// <summary>Scenes loaded by name; each name must match a scene the host can load.</summary>
public enum SceneName
{
    SkillUpgrade
}

public enum TypeEnemy
{
    Goblin,
    Skeleton,
    Archer
}

/// <summary>The consumables a power-up grants: PlayerController's ShieldNumber, IsSmash and ISReflect.</summary>
public enum PowerUp
{
    Shield,
    Smash,
    Reflect
}

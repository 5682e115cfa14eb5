using UnityEngine;

/// <summary>
/// Base for swords and bows: what the procedural rolls give a weapon besides its damage.
/// </summary>
public class WeaponBase : ItemBase
{
    [Header("Weapon Info")]
    public MODIFICATION modification;
    public CURSE curse;

    [Header("Effect Info")]
    public EFFECT effect;
    [Range(0f, 1f)]
    public float effectChance;
    public int effectDamage;

    public virtual void Start()
    {
    }
}

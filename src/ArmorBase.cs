/*
 * Holds a slot type and flat stat values for an item class that is marked obsolete. Using it adds
 * nothing of its own, because OnUse only forwards to the base call.
 */
using UnityEngine;
using VRTK;

#pragma warning disable
[System.Obsolete("Armors gibts nicht mehr nur noch items die z.B. armor sein können aber die stats einfach addieren")]
public class ArmorBase : ItemBase
{
    /// <summary>
    /// Hidden from the Inspector, and no code in this class reads or sets it.
    /// </summary>
    [HideInInspector] public bool isInInventory;

    [Header("Armor Specific")]
    public TYPE armorType;
    public int stat_damageReduction;
    public int stat_hpBonus;
    public int stat_weaponDamageAdd;
    public float stat_xpBonus;
    public float stat_critChance;
    public float stat_critDamage;
    public int stat_luck;

    public enum TYPE
    {
        HELMET,
        CHESTPLATE,
        LEGGINGS,
        BOOTS,
        NECKLACE,
        RING
    }

    public override void OnUse()
    {
        base.OnUse();

    }
}

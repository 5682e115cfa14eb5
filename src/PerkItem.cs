/*
 * Item for a perk, picked by perkType from the PERK enum. Using it first runs ItemBase's own use
 * logic and then branches on the configured perk type.
 */
using UnityEngine;

/// <summary>
/// Main perk script. Add this to a prefab to enable it in the level generator
/// </summary>
public class PerkItem : ItemBase
{
    [Header("Perk Specific")]
    public PERK perkType;

    public override void OnUse()
    {
        base.OnUse();

        switch (perkType)
        {
            case PERK.INTIMIDATION:
                break;
            case PERK.FEAR:
                break;
            case PERK.EXPLORER:
                break;
            case PERK.BERSERK:
                break;
            case PERK.STRAIGHTFORWARD:
                break;
            case PERK.SALE:
                break;
            case PERK.REFRESHING:
                break;
            case PERK.GROWTH:
                break;
        }
    }

    /// <summary>
    /// Unity serializes enum fields by their integer value, counted from zero in declaration order,
    /// so reordering these entries changes which perk saved prefabs point to.
    /// </summary>
    public enum PERK
    {
        INTIMIDATION,
        FEAR,
        EXPLORER,
        BERSERK,
        STRAIGHTFORWARD,
        SALE,
        REFRESHING,
        GROWTH
    }
}

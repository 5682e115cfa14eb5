/// <summary>
/// Item rarity. The order matters: it indexes ItemHightlightInfo.rarityBackgrounds.
/// </summary>
public enum Rarity
{
    COMMON,
    UNCOMMON,
    RARE,
    EPIC,
    LEGENDARY,
    DONTSHOW
}

/// <summary>
/// Weapon curse. NOTHING is hidden in the item info; a rolled NONE keeps the current one.
/// </summary>
public enum CURSE
{
    NOTHING,
    NONE
}

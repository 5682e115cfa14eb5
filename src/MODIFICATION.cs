/// <summary>
/// Weapon modification. NOTHING is hidden in the item info; a rolled NONE keeps the current one.
/// </summary>
public enum MODIFICATION
{
    NOTHING,
    NONE
}

/// <summary>
/// Kind of a hit; HitSplash and PlayerHitEffect colour by it and GrassCut only reacts to Chop.
/// </summary>
public enum ATTACKTYPE
{
    UNDEFINED,
    SWORD,
    POISON,
    FIRE,
    LIGHTING,
    Chop
}

/*
 * Static helpers that turn game values into display strings for text that supports rich-text color
 * tags.
 */
using UnityEngine;

public class Translator : MonoBehaviour
{
    /// <summary>
    /// Translates the Rarity into a String
    /// </summary>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public static string GetRarityString(Rarity rarity)
    {
        switch (rarity)
        {
            case Rarity.COMMON:
                return "Common";
            case Rarity.UNCOMMON:
                // Every rarity except COMMON is wrapped in a color tag. DONTSHOW returns an empty
                // string.
                return "<color=grey>Uncommon</color>";
            case Rarity.RARE:
                return "<color=yellow>Rare</color>";
            case Rarity.EPIC:
                return "<color=purple>Epic</color>";
            case Rarity.LEGENDARY:
                return "<color=orange>Legendary</color>";
            case Rarity.DONTSHOW:
                return "";
        }

        // Reached only for a Rarity value without a case above.
        return "null";
    }

    public static string GetFloatToPerc(float val)
    {
        // The value is truncated, not rounded, so 0.257 gives "25%".
        return ((int)(val * 100)) + "%";
    }
}

/*
 * A part can be hit only when no armor piece is assigned or that piece's health is below zero.
 */
using UnityEngine;

public class ArmoredPart : MonoBehaviour
{
    [Header("Configuration")]
    public ArmorPiece armorPieceToWatch;

    public bool CanHitPart()
    {
        if (armorPieceToWatch == null || armorPieceToWatch.health < 0)
        {
            return true;
        }

        return false;
    }
}

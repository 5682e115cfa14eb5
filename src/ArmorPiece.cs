/*
 * A living object with no behavior of its own, watched by ArmoredPart.
 */
using UnityEngine;

public class ArmorPiece : LivingBase
{
}

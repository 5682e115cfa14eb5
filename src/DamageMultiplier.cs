/*
 * A component holding a multiplier value, 1 by default.
 */
using TMPro;
using UnityEngine;

public class DamageMultiplier : MonoBehaviour
{
	public float multiplier = 1f;
}

using UnityEngine;

/// <summary>
/// Marks the damaging area of a trap; FireShootingTrap keeps one but nothing reads it yet.
/// </summary>
public class DamageArea : MonoBehaviour
{
}

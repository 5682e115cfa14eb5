/*
 * Trigger on an enemy blade, active only while its HumanBase allows damage. Touching a player
 * weapon plays a block, pulses that staff's haptics and closes the damage window. Touching the
 * player's collision object damages the player.
 */
using UnityEngine;

public class EnemySword : MonoBehaviour
{
    [Header("Configuration")] public int damage;
    public Animator animator;
    public HumanBase human;

    private void OnTriggerEnter(Collider other)
    {
        if (!human.canDealDamage)
            return;

        if (other.tag == "PlayerWeapon")
        {
            animator.SetTrigger("block");
            other.GetComponent<StaffBase>().DoHapticPulse();
            human.canDealDamage = false;
        }
        else if (other.tag == "PlayerCollisionObject")
        {
            GameHandler.instance.playerLiving.DoHit(gameObject, damage);
        }
    }
}

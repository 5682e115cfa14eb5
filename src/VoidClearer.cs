/*
 * Trigger volume that kills the player and destroys any other object entering it.
 */
using UnityEngine;

public class VoidClearer : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        if (Util.IsPlayerTag(other.tag))
        {
            GameHandler.instance.playerLiving.OnDeath(null);
        }
        else
        {
            Destroy(other.gameObject);
        }
    }
}

/*
 * When used, a lock with keys available spends one key, spawns break particles, kills its own
 * LivingBase and plays the unlock sound. Without a key, only ItemBase's OnUse runs.
 */
using UnityEngine;


public class Lock : ItemBase
{
    [Header("Lock Specific")]
    public GameObject destroyParticles;
    public AudioClip cantUnlockSound;
    public AudioClip unlockSound;
    public override void OnUse()
    {
        base.OnUse();
        if (GameHandler.instance.playerLiving.currentKeys > 0)
        {
            GameHandler.instance.playerLiving.currentKeys--;
            Instantiate(destroyParticles, transform.position, Quaternion.identity);
            GetComponent<LivingBase>().OnDeath(null);
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, unlockSound, 2, 12);
        }
    }
}

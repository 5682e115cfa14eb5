using UnityEngine;

/// <summary>
/// Melee weapon. It hits like the staff, with its own damage on top of the player's, may apply its
/// effect, and whooshes when the tip starts moving fast.
/// </summary>
public class SwordBase : WeaponBase
{
    [Header("General Damage Information")]
    public int damage;

    [Header("Hit Detection Information")]
    public float minHandleVelocity = 1; //how fast should the handle be moving to deal damage
    public float minTipVelocity = 1; //how fast should the tip be moving to deal damage and swing sound

    [Header("Velocity Information")]
    public Velocity handleVelocity;
    public Velocity tipVelocity;

    [Header("Swing Sound")]
    public AudioClip swingSound;
    public float minPitch = 0.8f;
    public float maxPitch = 1.2f;
    [Range(0, 1f)]
    public float volume = 1f;

    bool _swinging;

    public virtual void Update()
    {
        // One swing sound each time the tip gets faster than minTipVelocity.
        bool fast = tipVelocity.speed > minTipVelocity;
        if (fast && !_swinging)
        {
            AudioManager.instance.PlayOneShotAt(tipVelocity.transform.position, volume, minPitch, maxPitch, swingSound);
        }
        _swinging = fast;
    }

    /// <summary>
    /// Swing damage applies only to tagged targets with a non-invincible LivingBase while both
    /// handle and tip move fast enough; a landed hit applies the effect at effectChance.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "Enemy" && other.tag != "DestroyProp" && other.tag != "Bullet")
            return;

        if (!other.attachedRigidbody)
            return;

        var livingBase = other.attachedRigidbody.GetComponent<LivingBase>();
        if (!livingBase || livingBase.invincible)
            return;

        if (handleVelocity.speed < minHandleVelocity || tipVelocity.speed < minTipVelocity)
            return;

        PlayerLiving pl = GameHandler.instance.playerLiving;

        // Bonus grows with handle speed and is capped at the player's damageVariation, as for the
        // staff.
        float damageVariation = Mathf.Min(handleVelocity.speed / minHandleVelocity / 10, pl.damageVariation);

        if (livingBase is EnemyBase eb)
        {
            eb.Knockback(transform.position, pl.knockbackStrength);
        }

        if (livingBase.DoHit(tipVelocity.gameObject, (int)((damage + pl.meeleDamage) * (1 + damageVariation))) > 0 && Util.IsValid(effectChance))
        {
            livingBase.ApplyEffect(effect, effectDamage);
        }

        DoHapticPulse();
    }
}

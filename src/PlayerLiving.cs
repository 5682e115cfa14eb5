/*
 * Player state for a run: each frame it moves this object under the VR headset and plays footsteps
 * that depend on the ground surface. It reacts to hits with playerHitEffect and an optional poison
 * aura. On death it resets all run stats and held items instead of being destroyed. It reads the
 * headset, held items, inventory and teleport from GameHandler.instance. Death enters through the
 * one-argument OnDeath override, which starts a coroutine that moves the player away, resets and
 * returns to the home base.
 */
using System;
using System.Collections;
using UnityEngine;
using VRTK;
using System.Collections.Generic;


/// <summary>
/// Klasse zum hochspeichern und der Recource hält von allen Charakterdatein des Spielers
/// </summary>
public class PlayerLiving : LivingBase
{
    [Header("Player Specific")]
    public int currentCash;
    public int currentKeys;
    public int currentKills;

    [SerializeField] public PlayerHitEffect playerHitEffect;

    [Header("Global Stats")]
    public int globalProgress;
    public int globalAncientCoins;

    [Header("Player Stats")]
    public int rangeDamage;
    public int meeleDamage;
    public int mageDamage;
    public float knockbackStrength;

    public float shootCooldown;
    public float bulletDistance;
    public float bulletSpeed;
    public float damageVariation;

    public float beheadingChanceMultiplier;
    public float temporaryEffectRadius = 0f;
    public float shopPriceMultiplier = 1f;

    [Header("Temporary Effects")]
    public int electricAuraCharge = 0;
    public int poisonousAuraCharge = 0;
    public int blazingAuraCharge = 0;
    public int charmingAuraCharge = 0;

    [Header("Sound Settings")]
    public AudioClip stepStone;
    public AudioClip stepWood;
    public AudioClip stepGrass;

    public PhysicMaterial stepStoneMaterial;
    public PhysicMaterial stepWoodMaterial;
    public PhysicMaterial stepGrassMaterial;

    [Range(0f, 1f)]
    public float stepVolume;

    [Tooltip("The distance the player needs to travel until a new footstep sound is played")]
    public float stepSoundDistance;

    private Vector3 _lastStepSoundPos;
    private Vector3 _currentStepSoundPos;



    public override void Update()
    {
        base.Update();

        // The body stays 0.9 below the headset and turns only with the head's yaw, so tilting the
        // head does not tilt it.
        transform.position = GameHandler.instance.playerHeadset.position - new Vector3(0, .9f, 0);
        transform.rotation = Quaternion.Euler(0f, GameHandler.instance.playerHeadset.eulerAngles.y, 0f);

        // Height is dropped, so crouching or head bobbing does not count toward step distance.
        _currentStepSoundPos = new Vector3(transform.position.x, 0, transform.position.z);

        // Example: with stepSoundDistance 0.5, walking 0.6 across the floor plays one step, and
        // the distance is then measured from there.
        if (Vector3.Distance(_currentStepSoundPos, _lastStepSoundPos) > stepSoundDistance)
        {
            AudioClip clipToPlay = this.stepStone;
            RaycastHit hit;
            // The ray starts 1 above the pivot and is 2 long; an unmatched material, compared by
            // reference with sharedMaterial, keeps the stone clip.
            if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2f, LayerMask.GetMask("Ground")))
            {
                PhysicMaterial stepMaterial = hit.transform.GetComponent<Collider>().sharedMaterial;
                if (stepMaterial == stepStoneMaterial)
                    clipToPlay = this.stepStone;
                else if (stepMaterial == stepWoodMaterial)
                    clipToPlay = this.stepWood;
                else if (stepMaterial == stepGrassMaterial)
                    clipToPlay = this.stepGrass;

                AudioManager.instance.PlayOneShotAt(transform.position + Vector3.down, this.stepVolume, 0.9f, 1.02f, clipToPlay, dopplerLevel: 12);

            }
            // This is updated even when no ground is hit, so that stretch of movement is silently
            // skipped.
            _lastStepSoundPos = _currentStepSoundPos;

        }
    }

    /// <summary>
    /// The hit reaction is subscribed only while enabled, to match OnDisable.
    /// </summary>
    private void OnEnable()
    {
        HitEvent += PlayerLiving_HitEvent;
    }

    private void OnDisable()
    {
        HitEvent -= PlayerLiving_HitEvent;
    }

    /// <summary>
    /// Starting values for a new run: floor 1, 6 of 6 health, base combat stats, no auras, cash,
    /// keys or kills, and both held controller items destroyed.
    /// </summary>
    public void ResetPlayerStats()
    {
        GameHandler.instance.currentFloor = 1;
        health = 6;
        maxHealth = 6;

        rangeDamage = 0;
        meeleDamage = 0;
        mageDamage = 0;
        knockbackStrength = 4f;
        shootCooldown = 0.7f;
        bulletDistance = 5;
        bulletSpeed = 15f;
        damageVariation = 0.3f;

        beheadingChanceMultiplier = 1f;
        temporaryEffectRadius = 0f;

        shopPriceMultiplier = 1f;

        electricAuraCharge = 0;
        poisonousAuraCharge = 0;
        blazingAuraCharge = 0;
        charmingAuraCharge = 0;

        currentCash = 0;
        currentKeys = 0;
        currentKills = 0;


        if (GameHandler.instance.itemInLeftController != null)
            Destroy(GameHandler.instance.itemInLeftController.gameObject);

        if (GameHandler.instance.itemInRightController != null)
            Destroy(GameHandler.instance.itemInRightController.gameObject);
    }

    /// <summary>
    /// DoHit and DoEffectHit call this form; it skips the base, so no DeathEvent, sounds,
    /// destruction or health -1 happen for the player.
    /// </summary>
    public override void OnDeath(GameObject source)
    {
        StartCoroutine(OnDeathEnum());
    }

    IEnumerator OnDeathEnum()
    {
        // Yielding first defers the teleport and reset to a later frame, after the DoHit that
        // killed the player has returned.
        yield return null;
        GameHandler.instance.TeleportTo(Vector3.one * 1000f, false);
        ResetPlayerStats();
        GameHandler.instance.inventory.ClearInventory();
        // One more frame passes between clearing the inventory and returning home.
        yield return null;
        GameHandler.instance.ReturnBackToHomeBase();
    }

    private void PlayerLiving_HitEvent(HitEventInfos infos, int dmg)
    {
        if (playerHitEffect)
        {
            playerHitEffect.DoHitEffect(infos.attacktype);
        }
        // Each hit spends one charge and poisons every enemy closer than temporaryEffectRadius at
        // 2 per pulse; with a radius of 0, the default and reset value, no enemy is in range, yet
        // the charge is still spent.
        if(poisonousAuraCharge > 0)
        {
            this.poisonousAuraCharge -= 1;
            foreach (var enemBase in Util.GetAllEnemies(true))
            {
                if (Vector3.Distance(enemBase.transform.position, transform.position) < this.temporaryEffectRadius)
                {
                    enemBase.ApplyEffect(EFFECT.POISON, 2);
                }
            }
        }
    }


}

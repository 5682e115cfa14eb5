/*
 * Shared health and damage handling for the player, enemies, chests and other breakable objects.
 * DoHit handles direct damage, while ApplyEffect starts timed fire or poison coroutines that deal
 * damage through DoEffectHit. Both paths call OnDeath once health reaches zero or below, and
 * OnDeath then sets health to -1. Subclasses hook in by overriding Start, Update, OnHitEvent and
 * OnDeath, and they should call the base Start and Update, which fetch components, fill health,
 * and run the hit cooldown and idle sounds. Other scripts listen on HitEvent and DeathEvent.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Linq;

#region Debuff Werte
/// <summary>
/// ApplyEffect handles only FIRE and POISON; any other value passes through its switch and does
/// nothing.
/// </summary>
public enum EFFECT
{
    ARMPUTATION,
    CONFUSION,
    CONFUSION_SILENT,
    FIRE,
    POISON,
    NEUROTOXIN,
    LIGHTING

}
#endregion

/// <summary>
/// Basisklasse zum Speichern von Enemy und Player Informationen
/// </summary>
public class LivingBase : MonoBehaviour
{
    #region variables
    //Activities
    public delegate void OnHit(HitEventInfos infos, int dmg);
    /// <summary>
    /// Raised by DoHit for a default-type hit that passes the cooldown and tag checks, and by each
    /// fire or poison pulse after its damage has been applied.
    /// </summary>
    public event OnHit HitEvent;

    public delegate void OnDie();
    /// <summary>
    /// Raised at the start of the two-argument OnDeath, before particles, sounds and destruction;
    /// BreakWall and ButtonReceiverSpawnMonsters subscribe to it.
    /// </summary>
    public event OnDie DeathEvent;


    [Header("Sound Settings")]
    [SerializeField] public AudioClip[] hitSounds;
    [SerializeField] public AudioClip[] deathSounds;
    [SerializeField] public AudioClip[] idleSounds;

    [SerializeField] public float idleSoundInterval;

    [Header("Living Infos")]
    public int maxHealth;
    /// <summary>
    /// Seconds after a non-bullet hit during which further default-type hits deal nothing.
    /// </summary>
    public float hitCooldown;
    public bool showHitSplashs;
    public Vector3 hitSplashOffset;
    /// <summary>
    /// Start overwrites this with maxHealth, and OnDeath sets it to -1.
    /// </summary>
    public int health;

    [Header("Extras")]
    public bool invincible;
    /// <summary>
    /// When non-empty, a default-type hit counts only if the source's tag equals one entry, so a
    /// null source never counts.
    /// </summary>
    [SerializeField] public string[] damageOnlyFromTag;

    /// <summary>
    /// If false, OnDeath disables this component instead of destroying the object.
    /// </summary>
    public bool destroyOnDeath = true;

    [Header("Dismemberment and Ragdoll")]
    [SerializeField] public DismemberObject[] objToDismemberOnDeath;

    [Header("Combat Settings")]

    [SerializeField] public GameObject deathParticles;
    [SerializeField] public PhysicMaterial hitImpactType;


    protected Rigidbody rigidb;
    protected MeshRenderer meshRend;
    /// <summary>
    /// Update lowers this every frame with no floor, so it goes negative between hits; DoHit only
    /// checks whether it is above zero.
    /// </summary>
    protected float hitCooldownTimer;
    [SerializeField] public float idleIntervalRandomize = 0.25f;
    [SerializeField] public float minPitch = 0.8f;
    [SerializeField] public float maxPitch = 1.2f;
    [Range(0, 1f)]
    [SerializeField] public float volume = 1f;


    //ItemEffects
    protected bool isBurning;
    /// <summary>
    /// True while the matching routine runs; it, like isBurning, stops a second effect of the same
    /// kind from stacking or extending the duration.
    /// </summary>
    protected bool isPoisoned;

    private float _idleSoundCounter;
    [Header("Effect Settings")]
    [SerializeField] public EFFECT[] immuneToEffects;
    [SerializeField] public GameObject fireEffect;
    [SerializeField] public Vector3 fireEffectOffset;
    [SerializeField] public GameObject poisonEffect;
    [SerializeField] public Vector3 poisonEffectOffset;
    [SerializeField] public Transform lightningEffectCustomPos;
    #endregion
    #region base methods
    public virtual void Start()
    {
        this.rigidb = GetComponent<Rigidbody>();
        meshRend = GetComponent<MeshRenderer>();
        health = this.maxHealth;
    }
    public void SmoothLook(Vector3 newDirection)
    {
        // Each frame turns a fraction 8 × deltaTime of the remaining angle, about 13% at 60 fps,
        // so it must be called every frame to converge.
        this.transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), 8f * Time.deltaTime);
    }

    public bool IsGrounded()
    {
        // The ray starts 0.05 above the pivot and is 0.1 long, so this is true only for a
        // Ground-layer collider within 0.05 below the pivot; 1 << layer turns the layer index into
        // its mask bit.
        return Physics.Raycast(this.transform.position + new Vector3(0, 0.05f, 0), Vector3.down, 0.1f, 1 << LayerMask.NameToLayer("Ground"));
    }

    public void Heal(int amount, bool overMax = false)
    {
        // Example: health 5, maxHealth 6, amount 3 gives 6, or 8 when overMax is true.
        health += amount;

        if (!overMax)
        {
            health = Mathf.Min(health, maxHealth);
        }
    }

    /// <summary>
    /// Method zum Auslösen eines entsprechenden Debuff Effekt.
    /// </summary>
    /// <param name="effect">Welcher Effekt</param>
    /// <param name="dmg">Der Schaden pro Puls</param>
    /// <param name="time">Die gesamte Dauer des Effekts</param>
    public void ApplyEffect(EFFECT effect, int dmg, float time = 6f)
    {

        // Health is 0 or -1 once dead, so no effect starts on a dead object.
        if (invincible || health <= 0)
            return;

        // The player always takes 1 per pulse, whatever dmg is passed.
        if (this is PlayerLiving)
            dmg = 1;

        switch (effect)
        {
            //Brennt
            case EFFECT.FIRE:

                if (immuneToEffects.Contains(EFFECT.FIRE))
                    return;
                if (this.fireEffect == null)
                    return;


                // While burning, a new fire is ignored rather than renewing time or damage;
                // BurningRoutine clears the flag when it ends.
                if (!isBurning)
                {
                    isBurning = true;
                    // The particles are parented to this object so they follow it, then placed at
                    // the offset.
                    GameObject fireParticles = GameObject.Instantiate(this.fireEffect, this.transform, true);
                    fireParticles.transform.localPosition = fireEffectOffset;
                    StartCoroutine(BurningRoutine(time, fireParticles, dmg));
                }
                else
                {
                    return;
                }
                break;


            //Vergiftung
            case EFFECT.POISON:

                if (immuneToEffects.Contains(EFFECT.POISON))
                    return;
                if (this.poisonEffect == null)
                    return;

                if (!isPoisoned)
                {
                    isPoisoned = true;
                    GameObject poisonParticles = GameObject.Instantiate(this.poisonEffect, this.transform, true);
                    poisonParticles.transform.localPosition = poisonEffectOffset;
                    StartCoroutine(PoisonRoutine(time, poisonParticles, dmg));
                }
                else
                {
                    return;
                }
                break;


        }


    }

    private IEnumerator PoisonRoutine(float time, GameObject poisonParticles, int dmg)
    {
        float timer = time;
        // Example: time 6 pulses at 2.5, 5 and 7.5 seconds, with timer at 3.5, 1 and -1.5, so
        // three pulses, the last after the nominal duration.
        while (timer > 0f)
        {
            yield return new WaitForSeconds(2.5f);
            timer -= 2.5f;
            // Damage is applied before HitEvent, so listeners see the reduced health.
            DoEffectHit(dmg, ATTACKTYPE.POISON);
            HitEventInfos hitInfos = new HitEventInfos(this.gameObject, ATTACKTYPE.POISON);
            HitEvent?.Invoke(hitInfos, dmg);
            // Ends early once dead, so no further pulses are dealt.
            if (this.health <= 0)
            {
                break;
            }
        }
        // Emission is stopped rather than the object destroyed, so live particles fade; the object
        // is removed 5 seconds later.
        var emission = poisonParticles.GetComponent<ParticleSystem>().emission;
        emission.enabled = false;
        Destroy(poisonParticles, 5f);
        isPoisoned = false;

    }

    private IEnumerator BurningRoutine(float time, GameObject fireParticles, int dmg)
    {
        float timer = time;
        while (timer > 0f)
        {
            yield return new WaitForSeconds(2.5f);
            timer -= 2.5f;
            DoEffectHit(dmg, ATTACKTYPE.FIRE);
            HitEventInfos hitInfos = new HitEventInfos(this.gameObject, ATTACKTYPE.FIRE);
            HitEvent?.Invoke(hitInfos, dmg);
            if (this.health <= 0)
            {
                break;
            }
        }

        var emission = fireParticles.GetComponent<ParticleSystem>().emission;
        // The fire prefab needs both a ParticleSystem and a Light, and both are switched off.
        fireParticles.GetComponent<Light>().enabled = emission.enabled = false;
        Destroy(fireParticles, 5f);
        isBurning = false;
    }

    /// <summary>
    /// Methode zum Schaden des LivingBase Objektes
    /// </summary>
    /// <param name="dmg"></param>
    /// <param name="attacktype"></param>
    public void DoEffectHit(int dmg, ATTACKTYPE attacktype)
    {
        // OnDeath sets health to -1, so pulses stop after death, while health of exactly 0 still
        // passes.
        if (this.health < 0)
            return;


        // Pulses skip DoHit's cooldown, tag filter and sounds; invincibility is checked only when
        // ApplyEffect starts the effect.
        this.health -= dmg;

        if (this.showHitSplashs)
            GameHandler.instance.SpawnHit(dmg, transform.position + hitSplashOffset, attacktype);

        if (this.health <= 0)
        {
            // The object itself is passed as the death source.
            OnDeath(this.gameObject);
        }
    }

    public float DoHit(GameObject source, int dmg)
    {
        // UNDEFINED takes the default branch, with the hit placed at this object's position.
        return DoHit(source, dmg, ATTACKTYPE.UNDEFINED, transform.position);
    }

    /// <summary>
    /// Methode zum Schaden des LivingBase Objektes
    /// </summary>
    /// <param name="_source"></param>
    /// <param name="dmg"></param>
    /// <returns></returns>
    public float DoHit(GameObject _source, int _damage, ATTACKTYPE _attackType, Vector3 _hitPos)
    {

        if (invincible)
            return 0;

        switch (_attackType)
        {
            // Poison and fire hits only start the effect and return _damage right away, even if
            // the effect was refused, with no cooldown, sound or HitEvent now.
            case ATTACKTYPE.POISON:
                ApplyEffect(EFFECT.POISON, _damage);
                return _damage;
            case ATTACKTYPE.FIRE:
                ApplyEffect(EFFECT.FIRE, _damage);
                return _damage;
            default:
                // Hits during the cooldown deal nothing and return 0.
                if (this.hitCooldownTimer > 0 || invincible)
                {
                    return 0;
                }
                if (damageOnlyFromTag != null && damageOnlyFromTag.Length > 0)
                {
                    bool shouldDamage = false;
                    foreach(string dTag in damageOnlyFromTag)
                    {
                        // A null source cannot match, so it deals no damage when a tag list is
                        // set.
                        if(_source != null && dTag == _source.tag)
                        {
                            shouldDamage = true;
                            break;
                        }
                    }

                    if (!shouldDamage)
                        return 0;
                }
                if (this.hitSounds.Length > 0)
                {
                    AudioManager.instance.PlayRandomOneShotAt(transform.position, this.volume, 0.8f, 1.2f, hitSounds);
                }

                // The impact is created at the reported hit point, which may differ from this
                // object's position.
                GameHandler.instance.impactHandler.CreateImpactAt(this.hitImpactType, _hitPos);



                if (HitEvent != null)
                {
                    HitEventInfos hitInfos = new HitEventInfos(_source, _attackType);

                    HitEvent?.Invoke(hitInfos, _damage);
                }

                // Overrides run before health drops, so they see health from before the hit.
                OnHitEvent(_source, _damage);


                this.health -= _damage;

                // Bullet hits do not start the cooldown, so several bullets in a row each deal
                // damage; other and null sources do start it.
                if (_source == null || _source.tag != "Bullet")
                    this.hitCooldownTimer = this.hitCooldown;

                if (this.showHitSplashs)
                    GameHandler.instance.SpawnHit(_damage, transform.position + hitSplashOffset, _attackType);

                // OnDeath is virtual: PlayerLiving overrides this one-argument form with its own
                // death handling.
                if (this.health <= 0)
                {
                    OnDeath(_source);
                }

                return _damage;
        }
    }

    /// <summary>
    /// Methode die aufgerufen wird wenn dieses Object von einem DoHit beschädigt wird.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="dmg"></param>
    public virtual void OnHitEvent(GameObject source, int dmg)
    {
    }

    /// <summary>
    /// Methode die aufgerufen wird wenn dieses Object stirbt.
    /// </summary>
    /// <param name="source"></param>
    /// <param name="timeTillDestroy"></param>
    public virtual void OnDeath(GameObject source, float timeTillDestroy)
    {
        // Listeners run before this object is disabled or destroyed.
        DeathEvent?.Invoke();
        // The particle clone is destroyed 8 seconds later, independent of this object.
        if (deathParticles)
            Destroy(Instantiate(deathParticles, this.transform.position, this.transform.rotation), 8);

        if (deathSounds.Length > 0)
        {
            AudioManager.instance.PlayRandomOneShotAt(transform.position, this.volume, 0.8f, 1.2f, deathSounds);
        }

        foreach (var obj in objToDismemberOnDeath)
        {
            if (obj == null)
            {
                continue;
            }

            obj.Dismember();
        }

        // The delay comes from timeTillDestroy, which is 0 through the one-argument overload and
        // set per receiver by ButtonReceiverKill.
        if (destroyOnDeath)
            Destroy(this.gameObject, timeTillDestroy);
        else
            this.enabled = false;

        // -1 marks the object as dead for ApplyEffect and DoEffectHit.
        health = -1;
    }

    /// <summary>
    /// Methode die aufgerufen wird wenn dieses Object stirbt.
    /// </summary>
    /// <param name="source"></param>
    public virtual void OnDeath(GameObject source)
    {
        // Forwards with no destroy delay; overriding this form does not change the two-argument
        // one.
        OnDeath(source, 0f);
    }

    public virtual void Update()
    {
        // Idle sounds need idleSounds and idleSoundInterval set in the inspector.
        this.hitCooldownTimer -= Time.deltaTime;
        _idleSoundCounter += Time.deltaTime;
        if(idleSounds.Length > 0 && _idleSoundCounter > idleSoundInterval)
        {
            // The counter restarts at a random head start, so the next sound comes after 75–100%
            // of the interval with the default 0.25; for example, interval 8 gives 6 to 8 seconds.
            _idleSoundCounter = UnityEngine.Random.Range(0, idleSoundInterval * idleIntervalRandomize);
            AudioManager.instance.PlayRandomOneShotAt(transform.position, this.volume, minPitch, maxPitch, idleSounds, 1);
        }
    }

    [ContextMenu("DEBUG KILL")]
    private void Debug_Kill()
    {
        // A null source goes through the default path, so cooldown, invincibility and a non-empty
        // damageOnlyFromTag can all stop it.
        DoHit(null, 10000);
    }

    [ContextMenu("DEBUG POISON")]
    private void Debug_Poison()
    {
        ApplyEffect(EFFECT.POISON, 1);
    }

    [ContextMenu("DEBUG SET ON FIRE")]
    private void Debug_SetOnFire()
    {
        ApplyEffect(EFFECT.FIRE, 1);
    }

    #endregion

    #region Other Methods

    public Vector3 GetLightningEffectPos()
    {
        // Without a custom transform this returns the world origin, not this object's position.
        if (lightningEffectCustomPos)
        {
            return lightningEffectCustomPos.position;
        }
        return Vector3.zero;
    }
    #endregion


}

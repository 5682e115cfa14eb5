/*
 * A potion opened when its cork's joint breaks, which then pours out when tipped over or spreads
 * as a cloud when the potion itself dies. While opened and tilted past 90 degrees, Update advances
 * _timer, moves the fill shader value and emits particles. Once _timer reaches timeOverHead the
 * potion closes, and it applies its effect to the player if within 1.2 units of the headset. A
 * death before that point spawns a cloud and applies the effect to every LivingBase within
 * cloudRadius. Grabbing makes the cork interactable, and holding or slotting the potion turns its
 * mesh collider into a trigger and disables KillOnCollide.
 */
using UnityEngine;
using VRTK;

public class ItemPotion : ItemBase
{ 
    [Header("Potion Specific")]
    public POTIONTYPE potiontype;

    public float cloudRadius = 1.6f;
    public float timeOverHead = 1;
    public ParticleSystem particles;
    public ParticleSystem.EmissionModule emissionModule;
    /// <summary>
    /// Starting fill value; pouring moves it toward minFill.
    /// </summary>
    public float maxFill = 0.45f;
    public float minFill = 0.58f;

    public MeshRenderer fillerRenderer;

    public PotionCork cork;
    public GameObject potionCloudParticles;
    public Material cloudMaterial;

    /// <summary>
    /// Set by PotionCork when its joint breaks; cleared by Update once the pour completes.
    /// </summary>
    public bool opened;
   
    /// <summary>
    /// Seconds spent tipped over; it only grows, so once it reaches timeOverHead a later death
    /// spawns no cloud.
    /// </summary>
    float _timer;

    BoxCollider _boxCol;
    LivingBase _livingBase;
    KillOnCollide _killOnCollide;
    MeshCollider _meshCollider;

    public enum POTIONTYPE
    {
        HEALTH,
        STRENGTH,
        BLINDNESS,
        SWIFTNESS,
        LEVITATION,
        POISON,
        RESTORE,
        SECRET,
        FOCUS,
        BOOSTING,
        DODGING,
        FIRE,
        TRANSMOG,
        EXPLOSIVE
    }

    void Start()
    {
        emissionModule = particles.emission;
        emissionModule.enabled = false;

        fillerRenderer.material.SetFloat("_FillAmount", maxFill);

        _boxCol = GetComponent<BoxCollider>();
        // The potion's ThrowableBase is its LivingBase, and that object's death triggers the
        // cloud.
        _livingBase = GetComponent<ThrowableBase>();
        _livingBase.DeathEvent += _livingBase_DeathEvent;

        _killOnCollide = GetComponent<KillOnCollide>();
        _meshCollider = GetComponent<MeshCollider>();       
    }

    public override void OnPutInSlot()
    {
        base.OnPutInSlot();
        _meshCollider.isTrigger = true;
        _killOnCollide.enabled = false;
    }

    public override void OnGrab(object sender, InteractableObjectEventArgs e)
    {
        base.OnGrab(sender, e);
        _meshCollider.isTrigger = true;
        _killOnCollide.enabled = false;
    }

    public override void OnUngrab(object sender, InteractableObjectEventArgs e)
    {
        base.OnUngrab(sender, e);
        _meshCollider.isTrigger = false;
        _killOnCollide.enabled = true;
    }

    private void _livingBase_DeathEvent()
    {
        // A potion already poured out has nothing left to spread.
        if (_timer >= timeOverHead)
        {
            return;
        }
        ParticleSystem newParticleSys = Instantiate(potionCloudParticles, transform.position, Quaternion.identity)
            .GetComponent<ParticleSystem>();

        newParticleSys.GetComponent<ParticleSystemRenderer>().material = cloudMaterial;
        Destroy(newParticleSys.gameObject, 10);


        // Scans every LivingBase in the scene, including the potion's own, which is at distance 0.
        foreach (LivingBase cLiving in FindObjectsOfType<LivingBase>())
        {
           if(Vector3.Distance(cLiving.transform.position, transform.position) < cloudRadius)
           {
                ApplyPotionEffect(cLiving);
           }
        }
    }

    public override void OnGrab()
    {
        base.OnGrab();
        cork.SetInteractable(true);
        _boxCol.enabled = false;
    }

    public override void OnUngrab()
    {
        base.OnUngrab();
        cork.SetInteractable(false);
        _boxCol.enabled = true;
    }
        
    void Update()
    {
        if(opened)
        {
            // Tilted more than 90 degrees from world up means the neck points below horizontal.
            if (Vector3.Angle(Vector3.up, transform.up) > 90)
            {
                _timer += Time.deltaTime;

                // Fill moves linearly with time: with timeOverHead 1 and _timer 0.5, the value is
                // halfway from 0.45 to 0.58, about 0.515.
                fillerRenderer.material.SetFloat("_FillAmount", Mathf.Lerp(maxFill, minFill, _timer / timeOverHead));

                emissionModule.enabled = true;
            }
            else
            {
                emissionModule.enabled = false;
            }

            // Reached once per opening, because opened is cleared here.
            if (_timer >= timeOverHead)
            {
                if (Vector3.Distance(transform.position, GameHandler.instance.playerHeadset.position) < 1.2f)
                {
                    ApplyPotionEffect(GameHandler.instance.playerLiving);
                }
                emissionModule.enabled = false;
                opened = false;
            }
        }
    }

    /// <summary>
    /// HEALTH heals 2 and POISON applies the poison effect with arguments 3 and 6; every other type
    /// breaks out without acting.
    /// </summary>
    public void ApplyPotionEffect(LivingBase _l)
    {
        switch(potiontype)
        {
            case POTIONTYPE.HEALTH:
                _l.Heal(2, false);
                break;

            case POTIONTYPE.STRENGTH:
                break;

            case POTIONTYPE.BLINDNESS:
                break;
                   
            case POTIONTYPE.SWIFTNESS:
                break;

            case POTIONTYPE.LEVITATION:
                break;

            case POTIONTYPE.POISON:
                _l.ApplyEffect(EFFECT.POISON, 3, 6);
                break;

            case POTIONTYPE.RESTORE:
                break;

            case POTIONTYPE.SECRET:
                break;

            case POTIONTYPE.FOCUS:
                break;
                    
            case POTIONTYPE.BOOSTING:
                break;
                   
            case POTIONTYPE.DODGING:
                break;

            case POTIONTYPE.FIRE:
                break;

            case POTIONTYPE.TRANSMOG:
                break;

            case POTIONTYPE.EXPLOSIVE:
                break;
        }
    }
}

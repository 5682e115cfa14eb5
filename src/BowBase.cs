/*
 * A grabbable bow that spawns an arrow while the string is drawn, holds it on the string, and
 * launches it on release. Each frame it reads ArrowPullback: currentPullback sets the Pulling
 * animation frame and, through ShootArrow, the arrow's speed and damage. The DEBUGTEST flag that
 * ArrowPullback.Released raises triggers the shot from FixedUpdate. Grabbing disables the bow's
 * own colliders except the interaction collider; letting go re-enables them and ends any draw.
 */
using UnityEngine;


public class BowBase : WeaponBase
{
    [Header("General Info")]
    public int arrowDamage;
    public float knockbackStrength;
    public GameObject arrowObject;
    public float arrowVelocity;
    public Transform arrowSpawnPos;

    public Collider interactCollider;

    [Header("Configuration")]
    public ArrowPullback arrowPullback;
    public Collider ignoreTopPart;
    public Collider ignoreBottomPart;


    [Header("Audio")]
    public AudioClip audioLoose;
    public AudioClip audioDraw;

    PlayerLiving _pl;
    Collider[] _bowColls;
    Animator _animator;
    public float animationPullbackMultiplier = 2;
    GameObject spawnedArrow;

    public override void Start()
    {
        base.Start();
        _pl = GameHandler.instance.playerLiving;
        _bowColls = GetComponents<Collider>();
        _animator = GetComponent<Animator>();
        // Speed 0 stops the animator, so Update chooses the frame by hand from the pullback.
        _animator.speed = 0;
    }

    public override void OnGrab()
    {
        base.OnGrab();
        foreach (Collider _c in _bowColls)
        {
            _c.enabled = false;
        }
        interactCollider.enabled = true;
        showHightlightInfo = false;
        GameHandler.instance.ShowItemHightlightInfo(false, null, null);
    }

    void Update()
    {
        // Normalized time is the pull times the multiplier: a full 0.45 pull shows frame 0.9 with
        // the default of 2.
        _animator.Play("Pulling", 0, arrowPullback.currentPullback * animationPullbackMultiplier);

        if (!spawnedArrow)
        {
            if (arrowPullback.isGrabbing)
            {
                // A new arrow appears only when a draw starts and none is on the string;
                // collisions with both bow limbs are ignored for it.
                spawnedArrow = Instantiate(arrowObject, arrowSpawnPos.position, transform.rotation);

                Collider _col = spawnedArrow.GetComponent<Collider>();
                Physics.IgnoreCollision(ignoreTopPart, _col);
                Physics.IgnoreCollision(ignoreBottomPart, _col);
            }
        }
        else
        {
            // Overrides physics each frame so the unshot arrow stays on the bow and turns with it.
            spawnedArrow.transform.position = arrowSpawnPos.position + (transform.forward * 1.01f);
            spawnedArrow.transform.rotation = transform.rotation;
        }


    }

    void FixedUpdate()
    {
        if (arrowPullback.DEBUGTEST)
        {
            ShootArrow(arrowPullback._arrowDirection);
            arrowPullback.DEBUGTEST = false;
        }
    }

    public void ShootArrow(Vector3 _direction)
    {
        // Draws of 0.25 or less discard the arrow instead of firing it.
        if (arrowPullback.currentPullback > 0.25)
        {
            // Speed is the direction's length times the pull times arrowVelocity.
            spawnedArrow.GetComponent<Rigidbody>().velocity = _direction * arrowPullback.currentPullback * arrowVelocity;
            Arrow _a = spawnedArrow.GetComponent<Arrow>();
            _a.shot = true;
            // Damage scales with the draw and is truncated: 10 × (0.3 / 0.45) ≈ 6.67 becomes 6.
            _a.damage = (int)(arrowDamage * (arrowPullback.currentPullback / arrowPullback.maxPullback));

            AudioManager.instance.PlayOneShotAt(transform.position, 1, 0.8f, 1.2f, audioLoose,
                1, 12);

            // A fired arrow lives for 30 seconds; dropping the reference lets the next draw spawn
            // a fresh one.
            Destroy(spawnedArrow, 30);

            spawnedArrow = null;
        }
        else
        {
            Destroy(spawnedArrow);
        }
        arrowPullback.currentPullback = 0;
    }

    public override void OnUngrab()
    {
        base.OnUngrab();
        foreach (Collider _c in _bowColls)
        {
            _c.enabled = true;
        }
        interactCollider.enabled = true;
        // Letting go of the bow ends the draw, which also raises the fire flag.
        arrowPullback.Released();
        showHightlightInfo = true;
    }   
}

/*
 * Turns a physics projectile into an arrow that points along its flight and, once shot, sticks
 * into what it hits and deals damage. FixedUpdate keeps the forward axis on the velocity and
 * records it in _orientation, which OnCollisionEnter restores on impact. The arrow is then pinned
 * with a FixedJoint to a target that has a rigidbody, or parented to one that has none. The hit
 * then passes tag, health, armor and part checks, each of which can end it early, before
 * dismemberment, multipliers, knockback, fire and damage apply. Death subscriptions made on hits
 * are removed in OnDisable.
 */
using UnityEngine;
using VRTK;
using System.Collections.Generic;

public class Arrow : MonoBehaviour
{
    /// <summary>
    /// Overwritten by BowBase.ShootArrow with a value scaled by how far the string was drawn.
    /// </summary>
    public int damage;
    public float knockbackStrength;
    [Range(0f, 1f)]
    public float chanceFireEffect;
    /// <summary>
    /// Set by BowBase.ShootArrow; until then collisions are ignored, so an arrow resting on the
    /// string does nothing.
    /// </summary>
    [HideInInspector]
    public bool shot;

    private Rigidbody _rb;
    /// <summary>
    /// Last flight direction, reapplied on impact so the arrow is pinned pointing the way it flew.
    /// </summary>
    private Vector3 _orientation;
    /// <summary>
    /// Once true, FixedUpdate stops turning the arrow and later collisions are ignored.
    /// </summary>
    private bool _stuck;

    private FixedJoint _colJoint;
    private SphereCollider _coll;

    /// <summary>
    /// Targets whose DeathEvent this arrow subscribed to, kept so OnDisable can unsubscribe them.
    /// </summary>
    private List<LivingBase> _eventSubscriptions;

    void Start()
    {
        _eventSubscriptions = new List<LivingBase>();
        _rb = GetComponent<Rigidbody>();
        _coll = GetComponent<SphereCollider>();
        // Keeps the player's hand colliders from knocking the arrow while it is drawn and held.
        Physics.IgnoreCollision(GetComponent<Collider>(), GameHandler.instance.leftHandObject.GetComponent<Collider>());
        Physics.IgnoreCollision(GetComponent<Collider>(), GameHandler.instance.rightHandObject.GetComponent<Collider>());
    }

    void FixedUpdate()
    {
        if (!_rb)
        {
            return;
        }
        if (!_rb.isKinematic)
        {
            Vector3 velocity = this._rb.velocity;
            // A near-zero velocity gives no usable direction, so the last orientation is kept
            // instead.
            if (velocity.magnitude >= 0.001f)
            {
                if (!this._stuck)
                {
                    this._orientation = velocity;
                    transform.forward = velocity;
                }
            }
        }
    }

    void OnJointBreak(float breakForce)
    {
        Debug.Log("ER IST GEBROCHEN!");
    }

    void OnCollisionEnter(Collision collision)
    {
        if (this._rb == null || this._stuck)
        {
            return;
        }
        if (!shot)
        {
            return;
        }
        // Impact strength scales with speed and caps at 1: a speed of 2.5 gives 0.5, while any
        // speed of 5 or more gives 1.
        float _str = Mathf.Min(1, _rb.velocity.magnitude / 5);


        GameHandler.instance.impactHandler.CreateImpactAt(collision.collider.sharedMaterial,
            collision.GetContact(0).point, 8, false, _str);

        Transform hitTransform = collision.transform;
        // The contact may already have turned the arrow, so its recorded flight direction is
        // restored before pinning.
        transform.forward = this._orientation;
        // Bullet-tagged objects do not hold the arrow; it keeps moving freely.
        this._stuck = hitTransform.tag != "Bullet";

        Rigidbody parentRB = collision.collider.GetComponent<Rigidbody>();

        if (hitTransform.tag != "Bullet")
        {
            if (parentRB)
            {
                Debug.Log("AH NICE");
                // The joint sits on the hit object and connects to the arrow's body, so the arrow
                // rides along with a moving target; its sphere collider is disabled so it stops
                // colliding.
                _colJoint = collision.gameObject.AddComponent<FixedJoint>();
                _colJoint.connectedBody = _rb;
                _coll.enabled = false;
            }
            else
            {
                // With no rigidbody to join, the arrow is frozen and parented, keeping its world
                // pose.
                _rb.isKinematic = true;
                this._coll.enabled = false;
                transform.SetParent(collision.collider.transform, true);
            }
        }

        print(collision.collider.transform.name);
        // Only Enemy, DestroyProp and Bullet tags go on to deal damage; anything else just holds
        // the arrow.
        if (hitTransform.tag != "Enemy" && hitTransform.tag != "DestroyProp" && hitTransform.tag != "Bullet")
        {
            return;
        }

        // The LivingBase is looked up on the rigidbody of the hit collider, not on the collider
        // itself.
        LivingBase lb = collision.rigidbody.GetComponent<LivingBase>();

        if (!lb)
        {
            return;
        }

        // Subscribed before the health check, so even a dead or invincible target re-enables the
        // arrow's collider when it dies.
        lb.DeathEvent += E_DeathEvent;
        _eventSubscriptions.Add(lb);

        if (lb.health < 0)
        {
            return;
        }
        if (lb.invincible)
        {
            return;
        }
        // An armor piece takes the whole hit: its effect runs and the living target gets no
        // damage.
        ArmorPiece ap = collision.collider.GetComponent<ArmorPiece>();

        if (ap != null)
        {
            ap.DoEffectHit(damage, ATTACKTYPE.UNDEFINED);
            return;
        }

        ArmoredPart oap = collision.collider.GetComponent<ArmoredPart>();

        // An armored part blocks the hit entirely while CanHitPart returns false.
        if (oap != null)
        {
            if (!oap.CanHitPart())
            {
                return;
            }
        }

        DismemberObject dMember = collision.collider.GetComponent<DismemberObject>();

        if (dMember)
        {
            dMember.TryDismember();
        }

        // Kept as a float so the multiplier's fraction survives until rounding: 7 × 1.5 = 10.5,
        // which Mathf.RoundToInt rounds to the even 10.
        float _dmg = damage;

        DamageMultiplier dMultilplier = collision.collider.GetComponent<DamageMultiplier>();
        if(dMultilplier)
        {
            _dmg *= dMultilplier.multiplier;
        }

        if (lb is EnemyBase)
            (lb as EnemyBase).Knockback(collision.GetContact(0).point, knockbackStrength);

        if (Util.IsValid(chanceFireEffect))
        {
            lb.ApplyEffect(EFFECT.FIRE, 2, 6f);
        }

        lb.DoHit(this.gameObject, Mathf.RoundToInt(_dmg), ATTACKTYPE.SWORD, collision.GetContact(0).point);
    }

    void OnDisable()
    {
        // Destroyed targets compare equal to null and are skipped.
        foreach (LivingBase obj in _eventSubscriptions)
        {
            if (obj != null)
            {
                obj.DeathEvent -= E_DeathEvent;
            }            
        }
    }

    void E_DeathEvent()
    {
        // Re-enables the first Collider on the arrow, which sticking may have disabled, so it
        // collides again once its target dies.
        GetComponent<Collider>().enabled = true;
    }
}

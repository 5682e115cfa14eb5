/*
 * A projectile that hits the player through trigger contact, or enemies and destructible props
 * through collisions, depending on shotFromPlayer. It dies after travelling farther than
 * distanceTillDestroy from its start point, or on any collision when destroyOnCollide is set.
 * Dying disables its collider, light, particle emission, mesh and script, and freezes its
 * rigidbody. A positive homingFactor pulls it toward a point half a unit below the player's
 * headset each physics step.
 */
using UnityEngine;

public class BulletBase : LivingBase
{
    public ATTACKTYPE attackType = ATTACKTYPE.UNDEFINED;

    [Header("Bullet Specific")]
    public int bulletDamage;
    public float distanceTillDestroy;
    public bool destroyOnCollide;

    public float homingFactor;

    public Light connectedLight;

    [Header("Runtime Variables")]
    public bool shotFromPlayer;

    private Vector3 startPos;

    ParticleSystem.EmissionModule emissionModule;

    public override void Start()
    {
        base.Start();
        startPos = transform.position;
        emissionModule = GetComponent<ParticleSystem>().emission;
    }

    public override void Update()
    {
        base.Update();

        if (Vector3.Distance(startPos, transform.position) > distanceTillDestroy)
        {
            this.OnDeath(null);
        }
    }

    private void FixedUpdate()
    {
        if (homingFactor > 0)
        {
            // Applied as acceleration, so the pull is homingFactor regardless of the bullet's
            // mass.
            rigidb.AddForce(-(this.transform.position - (GameHandler.instance.playerHeadset.position + Vector3.down * 0.5f)).normalized * homingFactor, ForceMode.Acceleration);
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.tag == "PlayerCollisionObject" && shotFromPlayer == false)
        {
            other.gameObject.GetComponent<PlayerLiving>().DoHit(this.gameObject, bulletDamage, attackType, transform.position);
            if (destroyOnCollide)
            {
                this.OnDeath(null);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.tag == "Enemy" && shotFromPlayer == true)
        {
            EnemyBase enemyBase = collision.gameObject.GetComponent<EnemyBase>();
            if (enemyBase)
            {
                // Enemy damage is applied at the first contact point.
                enemyBase.DoHit(this.gameObject, bulletDamage, attackType, collision.GetContact(0).point);
            }

        }
        else if (collision.gameObject.tag == "DestroyProp")
        {
            // Props take damage whichever side fired the bullet.
            collision.gameObject.GetComponent<LivingBase>().DoHit(this.gameObject, bulletDamage);
        }

        // Runs after any collision, including walls, not only after hits on targets.
        if(destroyOnCollide)
        {
            this.OnDeath(null);
        }        
    }

    public override void OnDeath(GameObject source)
    {
        OnDeath(source, 5f);
        
        if (connectedLight)
        {
            connectedLight.enabled = false;
        }
        GetComponent<Collider>().enabled = false;
        rigidb.velocity = Vector3.zero;
        rigidb.constraints = RigidbodyConstraints.FreezeAll;

        if (GetComponent<ParticleSystem>())
        {
            emissionModule.enabled = false;
        }
        if(meshRend)
        {
            meshRend.enabled = false;
        }
        // Disabling the script stops Update and FixedUpdate, so the distance check and homing do
        // not run again.
        this.enabled = false;
    }
}

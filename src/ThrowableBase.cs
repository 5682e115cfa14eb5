/*
 * A thrown object that, when thrown by the player and colliding with an Enemy-tagged object that
 * has an EnemyBase, knocks it back from the contact point, damages it and dies. Collisions with
 * anything else leave it intact. On death it spawns the spawnOnDeath prefab at its position if one
 * is set.
 */
using UnityEngine;

public class ThrowableBase : LivingBase
{
    [Header("Throwable Specific")]
    public int throwDamage;

    public bool thrownFromPlayer;

    public float knockback;

    public GameObject spawnOnDeath;

    public ATTACKTYPE attacktype;

    private void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "Enemy" && thrownFromPlayer)
        {
            EnemyBase enemyBase = collision.gameObject.GetComponent<EnemyBase>();
            if (enemyBase)
            {
                enemyBase.Knockback(collision.GetContact(0).point, knockback);
                enemyBase.DoHit(this.gameObject, throwDamage, attacktype, collision.GetContact(0).point);
                this.OnDeath(null);
            }
        }
    }

    public override void OnDeath(GameObject source)
    {
        base.OnDeath(source);

        if (spawnOnDeath != null)
        {
            Instantiate(spawnOnDeath, transform.position, Quaternion.identity);
        }
    }
}

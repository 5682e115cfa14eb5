/*
 * Ranged enemy that fires in a loop. After waiting bulletFrequency seconds, it checks that the
 * headset is closer than attackDistance, farther than stopAttackDistance and not blocked by a
 * layer-10 collider. If so, it fires a bullet at the headset and marks the player as seen, which
 * makes Update turn toward them.
 */
using System.Collections;
using UnityEngine;

public class WizardBase : EnemyBase
{
    [Header("Wizard Infos")] public GameObject bulletToShoot;
    public float bulletFrequency, bulletSpeed, attackDistance, stopAttackDistance;

    private bool seesPlayer = false;


    //Default Methods
    public override void Start()
    {
        base.Start();
        StartCoroutine(FireBulletAtPlayer());
    }

    public override void Update()
    {
        base.Update();
        if (seesPlayer)
            SmoothLook(GameHandler.instance.playerHeadset.position - transform.position);
    }


    //Main Functions

    IEnumerator FireBulletAtPlayer()
    {
        while (true)
        {
            yield return new WaitForSeconds(bulletFrequency);
            var player = GameHandler.instance.playerHeadset;
            float _dist = DistanceToPlayer();
            if (_dist < attackDistance)
            {
                if (_dist > stopAttackDistance)
                {
                    // The mask 1 << 10 tests only layer 10, and a hit there clears seesPlayer.
                    // Outside the distance band, seesPlayer keeps its last value.
                    if (!Physics.Linecast(transform.position, player.position, (1 << 10)))
                    {
                        GameObject b = Instantiate(bulletToShoot, transform.position, Quaternion.identity);
                        // The bullet spawns 0.5 units ahead along the facing and is aimed from
                        // that point, so its velocity runs straight from the bullet to the
                        // headset.
                        b.transform.position += transform.forward * 0.5f;
                        b.GetComponent<Rigidbody>().velocity = (player.position - b.transform.position).normalized * bulletSpeed;
                        seesPlayer = true;
                    }
                    else
                    {
                        seesPlayer = false;
                    }
                }
            }
        }
    }
}

/*
 * A bat falls under gravity when it dies, and it dies after touching the player.
 */
using UnityEngine;

public class EnemyBat : EnemyBase
{
    public override void OnDeath(GameObject source)
    {
        rigidb.useGravity = true;
        base.OnDeath(source);
    }

    public override void OnHitPlayer(PlayerLiving p)
    {
        base.OnHitPlayer(p);
        OnDeath(null);
    }
}

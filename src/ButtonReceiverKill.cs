using UnityEngine;

/// <summary>
/// Kills object it is linked to on button activation
/// </summary>
public class ButtonReceiverKill : ButtonReceiver
{


    [Header("Configuration")]
    public float timeToKill;
    public LivingBase[] livingBases;


    /// <summary>
    /// Kills the linked objects on button activation
    /// </summary>
    public override void OnReceivePressed()
    {
        // OnDeath runs directly, so these die even if invincible, with timeToKill as the destroy
        // delay.
        foreach (var item in livingBases)
        {
            item.OnDeath(gameObject, timeToKill);
        }
    }

    public override void OnReceiveReleased()
    {
    }
}

using UnityEngine;

/// <summary>
/// Dies from any collision faster than the threshold unless the other object is tagged
/// PlayerWeapon.
/// </summary>
[RequireComponent(typeof(LivingBase))]
public class KillOnCollide : MonoBehaviour
{
    public float minVelocityMagnitudeToKill;

    void OnCollisionEnter(Collision collision)
    {
        if(collision.transform.tag != "PlayerWeapon")
        {
            // Health is -1 once dead, so a body left lying does not die again on each collision.
            if (collision.relativeVelocity.magnitude > minVelocityMagnitudeToKill && GetComponent<LivingBase>().health >= 0)
            {
                GetComponent<LivingBase>().OnDeath(null);
            }
        }
    }
}

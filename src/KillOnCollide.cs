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
            if (collision.relativeVelocity.magnitude > minVelocityMagnitudeToKill)
            {
                GetComponent<LivingBase>().OnDeath(null);
            }
        }
    }
}

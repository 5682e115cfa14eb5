/*
 * When the player's collision object enters the trigger, fires one bullet along local right from
 * half a unit out. The next shot waits for a cooldown of shootInterval counted down in Update.
 */
using UnityEngine;

public class ShootingTrap : MonoBehaviour
{
    public float shootInterval = 2;
    public float shootSpeed = 2;
    public GameObject bulletToShoot;

    private float shootIntervalTimer;

    void OnTriggerEnter(Collider other)
    {
        // Only a positive timer blocks a shot, so the cooldown has passed once the timer reaches
        // zero or below.
        if(shootIntervalTimer > 0 || other.tag != "PlayerCollisionObject")
        {
            return;
        }
        GameObject bullet = Instantiate(bulletToShoot, transform.position + transform.right * 0.5f, Quaternion.identity);
        bullet.GetComponent<Rigidbody>().velocity = transform.right * shootSpeed;
        shootIntervalTimer = shootInterval;
    }

    void Update()
    {
        // The timer keeps falling below zero, which is harmless since only its sign is checked.
        shootIntervalTimer -= Time.deltaTime;
    }
}

/*
 * This is a pickup that adds its cash value when it is pulled into the player, and plays a pickup
 * sound that is throttled across all coins.
 */
using UnityEngine;

public class Coin : GetSuckedInByPlayer
{
    [Header("Configuration")] public int coinAmount;
    public AudioClip pickupSound;
    public float timeBetweenPickupSounds;

    /// <summary>
    /// Every coin shares this value, so a burst of pickups plays fewer sounds. With a gap of 0.1,
    /// coins collected at 1.00s and 1.05s play only one sound.
    /// </summary>
    public static float timeOnLastPickup = 0;

    //Defaul Methods

    public override void OnSuckIn()
    {
        GameHandler.instance.playerLiving.currentCash += coinAmount;
        if ((Time.time - timeOnLastPickup) > timeBetweenPickupSounds)
        {
            AudioManager.instance.PlayOneShotAt(transform.position, 0.8f, 0.9f, 1.1f, pickupSound, 0, 12);
            timeOnLastPickup = Time.time;
        }
    }
    void Update()
    {
    }
}

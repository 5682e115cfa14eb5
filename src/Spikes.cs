/*
 * Spikes that alternate up and down on timers kept in Update. Each switch starts a movement
 * coroutine, flips the state, plays the matching sound and enables the damage collider only when
 * up and not deactivated. DeactivatePermanently forces a switch and then keeps the spikes
 * harmless.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Spikes : MonoBehaviour
{
    public Collider dmgCollider;
    public AudioClip soundSpikesUp;
    public AudioClip soundSpikesDown;

    public bool upOnStart = true;
    public float stayUpTime = 2;
    public float stayDownTime = 2;
    public float moveDownAmount = -0.4f;
    private bool up;
    private float stayCounter;
    private AudioSource audioSource;

    private bool deactivated;

    public void DeactivatePermanently()
    {
        if(deactivated)
        {
            return;
        }
        // Marks the spikes as up with their time used up, so the next Update lowers them. After
        // stayDownTime they rise and, with stayUpTime raised, stay up with the collider off.
        up = true;
        stayCounter = stayUpTime;
        deactivated = true;
    }
    

    void Start()
    {
        up = upOnStart;
        audioSource = GetComponent<AudioSource>();
        // The start height is set directly: 0 when up, moveDownAmount when down.
        transform.localPosition = new Vector3(transform.localPosition.x, up ? 0 : moveDownAmount, transform.localPosition.z);
    }


	void Update ()
    {
        stayCounter += Time.deltaTime;

        // Example: with stayUpTime 2, the spikes start moving down once they have been up for 2
        // seconds.
        if(stayCounter >= (up ? stayUpTime : stayDownTime))
        {
            // The coroutine receives the state from before the flip: true means the spikes are up
            // and now move down.
            StartCoroutine(DoMovement(up));
            up = !up;
            audioSource.PlayOneShot(up ? soundSpikesUp : soundSpikesDown);
            stayCounter = 0;
            // The collider is enabled only when the spikes have just moved up and are not
            // deactivated.
            dmgCollider.enabled = up && !deactivated;
            if(deactivated)
            {
                stayUpTime = 1000000;
            }
        }
    }

    IEnumerator DoMovement(bool up)
    {
        while(true)
        {
            // Moves 3 units per second and clamps to the end height, so the last frame does not
            // overshoot.
            transform.Translate(0, (up ? -3 : 3) * Time.deltaTime, 0);
            if (up && transform.localPosition.y <= moveDownAmount)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, moveDownAmount, transform.localPosition.z);
                break;
            }
            else if (!up && transform.localPosition.y >= 0)
            {
                transform.localPosition = new Vector3(transform.localPosition.x, 0, transform.localPosition.z);
                break;
            }
            yield return null;
        }
    }
}

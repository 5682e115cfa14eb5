/*
 * Base for pickups that react to a player trigger: they switch off gravity and idle rotation, and
 * force pulls them toward a point 0.7 below the headset. Within 0.5 units of it they call OnSuckIn
 * and destroy themselves. Start must run first to cache the components.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
[RequireComponent(typeof(RotateWhenIdle))]
[RequireComponent(typeof(Rigidbody))]
public abstract class GetSuckedInByPlayer : MonoBehaviour
{
    private RotateWhenIdle rotateWhenIdle;
    private Rigidbody rigidb;
    private bool coroutineRunning;

    public virtual void Start()
    {
        rotateWhenIdle = GetComponent<RotateWhenIdle>();
        rigidb = GetComponent<Rigidbody>();
    }

    private void OnTriggerEnter(Collider other)
    {
        // coroutineRunning stops repeated trigger entries from starting a second pull.
        if (!Util.IsPlayerTag(other.tag) || coroutineRunning)
            return;
        coroutineRunning = true;
        StartCoroutine(MoveTowardsPlayer());
    }

    IEnumerator MoveTowardsPlayer()
    {
        rigidb.useGravity = false;
        rotateWhenIdle.enabled = false;
        // The target is captured once, so the pickup heads to where the headset was when the pull
        // began.
        var desiredPos = GameHandler.instance.playerHeadset.position + new Vector3(0, -0.7f, 0);
        float speedMulti = 1.5f;
        while (Vector3.Distance(transform.position, desiredPos) > 0.5f)
        {
            if (speedMulti < 10)
            {
                // The force multiplier climbs from 1.5 by 0.25 per frame and stops at 10, which it
                // reaches after 34 frames.
                speedMulti += 0.25f;
            }

            rigidb.AddForce((desiredPos - transform.position) * speedMulti);
            yield return null;
        }

        OnSuckIn();
        Destroy(gameObject);
    }

    public abstract void OnSuckIn();
}

/*
 * While enabled, slides the wall forward from its start position by moveOutAmount and back,
 * pausing switchDelay at each end, in an endless coroutine.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MovingWall : MonoBehaviour
{
    [Header("Configuration")]
    [Range(0,2)]
    public float moveOutAmount = 2;
    public float moveSpeed = 1;
    public float switchDelay = .5f;

    /// <summary>
    /// Distance travelled along forward. It is kept across disable and re-enable, so a restarted
    /// loop carries on from the current distance.
    /// </summary>
    private float moveOutCounter;
    private Vector3 startPos;

    void Awake()
    {
        // Captured once in world space, while forward is read each frame, so the path follows the
        // wall's current facing.
        startPos = transform.position;
    }
    
    void OnEnable()
    {
        StartCoroutine(MoveWall());
    }

    IEnumerator MoveWall()
    {
        while(true)
        {
            yield return new WaitForSeconds(switchDelay);
            while (moveOutCounter < moveOutAmount)
            {
                // Example: with moveSpeed 1 and moveOutAmount 2, each direction takes about 2
                // seconds.
                transform.position = startPos + transform.forward * moveOutCounter;
                moveOutCounter += Time.deltaTime * moveSpeed;
                yield return null;
            }

            // Snaps to the exact end, since the counter usually overshoots on its last frame.
            transform.position = startPos + transform.forward * moveOutAmount;
            yield return new WaitForSeconds(switchDelay);

            while (moveOutCounter > 0)
            {
                transform.position = startPos + transform.forward * moveOutCounter;
                moveOutCounter -= Time.deltaTime * moveSpeed;
                yield return null;
            }

            // Snaps back to the start after the counter drops below zero.
            transform.position = startPos;
        }
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }
}

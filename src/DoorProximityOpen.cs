/*
 * Older proximity door that swings its first child open when a player tag enters and back when it
 * exits. If a Lock is assigned, entering only records the side, and Open has to be called from
 * elsewhere.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


[System.Obsolete]
public class DoorProximityOpen : MonoBehaviour {

    public Lock correspondingLock;
    private bool openLeft;

    void OnTriggerEnter(Collider other)
    {
        if(!Util.IsPlayerTag(other.tag))
        {
            return;
        }

        // The side here is the player's local z (forward), unlike the local-x test used by
        // DoorPropRoomActivator.
        openLeft = Vector3.Dot(Vector3.forward, transform.InverseTransformPoint(other.transform.position)) > 0;

        // With a lock assigned, the door waits for an external Open call. Exiting still starts the
        // closing swing.
        if(correspondingLock != null)
        {
            return;
        }
        Open();
    }

    public void Open()
    {
        StopAllCoroutines();
        StartCoroutine(OpenDoor());
    }

    void OnTriggerExit(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag))
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(CloseDoor());
    }

    IEnumerator CloseDoor()
    {
        // Same targets as opening: a left-opened door lerps back up toward just under 360.
        float goalRot = openLeft ? 359.9f : 0;
        float currentY = transform.GetChild(0).localEulerAngles.y;
        // Closes at half the rate of DoorPropRoomActivator and stops within 2 degrees of the goal.
        while (Mathf.Abs(currentY - goalRot) > 2)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime * 2);
            transform.GetChild(0).localRotation = Quaternion.Euler(0, currentY, 0);
            yield return null;
        }
    }

    IEnumerator OpenDoor()
    {
        transform.GetChild(0).localRotation = Quaternion.identity;
        // Starting at 359 for a left swing makes the lerp run down to 255, while a right swing
        // goes from 0 to 105.
        float goalRot = openLeft ? 255 : 105f;
        if (openLeft)
        {
            transform.GetChild(0).localRotation = Quaternion.Euler(0, 359, 0);
        }
        float currentY = transform.GetChild(0).localEulerAngles.y;
        while (Mathf.Abs(currentY - goalRot) > 3)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime * 2);
            transform.GetChild(0).localRotation = Quaternion.Euler(0, currentY, 0);
            yield return null;
        }
    }
}

/*
 * Swings a door open when the player enters its trigger and shut when they leave, but holds it
 * closed while watched creatures are alive. Each LivingBase passed to AddObjectsToWatch raises a
 * counter and subscribes to its death, and each death lowers the counter. At zero the door is
 * unlocked and, if the player is already inside, opens away from them. ForceClose locks and closes
 * the door, while ForceOpen only clears the lock, so a later trigger entry has to open it. The
 * swing animations are coroutines on the first child, and each new one stops the one before.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DoorPropRoomActivator : MonoBehaviour
{
    /// <summary>
    /// Number of watched living objects still alive; the door will not open while this is above
    /// zero.
    /// </summary>
    public int amountTillEnable;
    /// <summary>
    /// Set from the player's side when opening; closing reads it too, so the door swings back the
    /// way it came.
    /// </summary>
    private bool openLeft;
    private bool playerInside;
    private bool forceClosed;

    public AudioClip openSound;

    void Start()
    {
        // Registers with its room, so Room.ForceCloseAllDoors and ForceOpenAllDoors reach it.
        Room room = GetComponentInParent<Room>();
        if (room != null)
        {
            room.connectedDoorPropRoomActivators.Add(this);
        }
    }

    public void AddObjectsToWatch(LivingBase living)
    {
        if(living == null)
        {
            return;
        }
        amountTillEnable++;
        // Adding the same object twice counts it twice, and both subscriptions then fire on its
        // death, so the count drops twice.
        living.DeathEvent += X_DeathEvent;
    }


    public void ForceClose()
    {
        // Repeated calls do not restart the closing swing.
        if(forceClosed)
        {
            return;
        }
        forceClosed = true;
        StopAllCoroutines();
        StartCoroutine(CloseDoor());
    }

    public void ForceOpen()
    {
        forceClosed = false;
    }

    void X_DeathEvent()
    {
        amountTillEnable--;
        if(amountTillEnable <= 0)
        {
            ForceOpen();
        }
        if (amountTillEnable <= 0 && playerInside)
        {
            // The dot product with Vector3.right is the player's local x, so a player on the
            // positive side makes the door open left.
            openLeft = Vector3.Dot(Vector3.right, transform.InverseTransformPoint(GameHandler.instance.playerLiving.transform.position)) > 0;
            StopAllCoroutines();
            StartCoroutine(OpenDoor());
        }
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag != "PlayerCollisionObject")
        {
            return;
        }
        // Ignores extra enter events while the player is already counted inside.
        if(playerInside)
        {
            return;
        }
        // While the door is force-closed, the entry is not recorded, so the matching exit is
        // ignored too.
        if(forceClosed)
        {
            return;
        }
        playerInside = true;
        // The player is marked inside even while the door is locked, so a later final death can
        // open it for them.
        if (amountTillEnable > 0)
        {
            return;
        }
        openLeft = Vector3.Dot(Vector3.right, transform.InverseTransformPoint(other.transform.position)) > 0;
        StopAllCoroutines();
        StartCoroutine(OpenDoor());
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag != "PlayerCollisionObject")
        {
            return;
        }
        if(!playerInside)
        {
            return;
        }
        playerInside = false;
        if (amountTillEnable > 0)
        {
            return;
        }
        StopAllCoroutines();
        StartCoroutine(CloseDoor());
    }

    IEnumerator CloseDoor()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, 0.7f, 0.9f, 1.1f, openSound, 3, 12);
        // A door opened left rests near 255 and lerps up toward 359.9, reversing its swing rather
        // than turning through 105.
        float goalRot = openLeft ? 359.9f : 0;
        float currentY = transform.GetChild(0).localEulerAngles.y;
        // Each frame closes a deltaTime * 4 fraction of the remaining angle, and the loop ends
        // once it is within 5 degrees of the goal.
        while (Mathf.Abs(currentY - goalRot) > 5)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime * 4);
            transform.GetChild(0).localRotation = Quaternion.Euler(0, currentY, 0);
            yield return null;
        }
    }
    
    IEnumerator OpenDoor()
    {
        AudioManager.instance.PlayOneShotAt(transform.position, 0.7f, 0.9f, 1.1f, openSound, 3, 12);
        // The child is reset before each swing. A left swing starts at 359 and lerps down to 255,
        // while a right swing starts at 0 and lerps up to 105, so both turn about 105 degrees.
        transform.GetChild(0).localRotation = Quaternion.identity;
        float goalRot = openLeft ? 255 : 105f;
        if(openLeft)
        {
            transform.GetChild(0).localRotation = Quaternion.Euler(0, 359, 0);
        }
        float currentY = transform.GetChild(0).localEulerAngles.y ;
        while (Mathf.Abs(currentY - goalRot) > 3)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime * 2);
            transform.GetChild(0).localRotation = Quaternion.Euler(0, currentY, 0);
            yield return null;
        }
    }
}

/*
 * A hinged door that, when a lock is assigned, stays fully frozen until the lock's LivingBase
 * dies. After that it can swing about its y axis with extra angular drag. The hinge's connected
 * anchor is set to the parent's position in Start.
 */
using UnityEngine;

public class PrisonDoor : MonoBehaviour
{
    public Lock correspondingLock;

    void Start()
    {
        if(correspondingLock)
        {
            GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
            correspondingLock.GetComponent<LivingBase>().DeathEvent += PrisonDoor_DeathEvent;
        }
        GetComponent<HingeJoint>().connectedAnchor = transform.parent.transform.position;
    }

    void PrisonDoor_DeathEvent()
    {
        GetComponent<Rigidbody>().angularDrag = 2;
        // Only rotation about y stays free, so the door swings like a hinge and does not tip.
        GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    }
}

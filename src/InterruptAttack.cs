/*
 * Fires the animator's interruptAttack trigger when colliderToCheck, and no other of this object's
 * colliders, touches something on the Static layer.
 */
using UnityEngine;

public class InterruptAttack : MonoBehaviour
{
    public Collider colliderToCheck;

    Animator animo;
    void Start()
    {
        animo = GetComponent<Animator>();
    }
    void OnCollisionEnter(Collision collision)
    {

        if (collision.collider.gameObject.layer == LayerMask.NameToLayer("Static"))
        {
            foreach (var e in collision.contacts)
            {
                if (e.thisCollider == colliderToCheck)
                {
                    animo.SetTrigger("interruptAttack");
                    break;
                }
            }
        }
    }
}

/*
 * Adds a constant, mass-independent acceleration to this object's Rigidbody on every physics step.
 */
using UnityEngine;

public class ExtraGravity : MonoBehaviour
{
    public Vector3 force;

    Rigidbody rb;

    private void Start()
    {
        rb = GetComponent<Rigidbody>();
    }

    private void FixedUpdate()
    {
        rb.AddForce(force, ForceMode.Acceleration);
    }
}

/*
 * Turns a body into a ragdoll one frame after the LivingBase raises DeathEvent. It disables the
 * animator and listed scripts, destroys listed objects and makes sure baseObj has a Rigidbody. It
 * gives each connector its own Rigidbody tied to baseObj by a stiff spring. After another frame it
 * launches baseObj away from the player and disables the LivingBase.
 */
using System.Collections;
using UnityEngine;

public class RagdollCreator : MonoBehaviour
{
    [Header("Configuration")] public float knockbackMultiplier = 1f;
    public int massToInit = 50;

    public Rigidbody rbToRemoveOnCreate;
    public GameObject baseObj;
    public GameObject[] connectors;
    public MonoBehaviour[] scriptsToDisable;
    public GameObject[] objectsToDestroy;
    public Animator animatorToDisable;
    public LivingBase livingBase;

    void OnEnable()
    {
        livingBase.DeathEvent += LivingBase_DeathEvent;
    }

    void OnDisable()
    {
        livingBase.DeathEvent -= LivingBase_DeathEvent;
    }

    private void LivingBase_DeathEvent()
    {
        StartCoroutine(CreateRagdoll());
    }

    //Main Functions
    IEnumerator CreateRagdoll()
    {
        // The work starts on the next frame, not inside the DeathEvent call.
        yield return null;

        if (animatorToDisable)
            animatorToDisable.enabled = false;

        foreach (var e in scriptsToDisable)
        {
            if (e == null)
                continue;

            e.enabled = false;
        }

        foreach (var e in objectsToDestroy)
        {
            if (e != null)
                Destroy(e.gameObject);
        }

        // Only when baseObj has no Rigidbody is rbToRemoveOnCreate destroyed and a body of mass 7
        // with continuous collision added.
        if (baseObj.GetComponent<Rigidbody>() == null)
        {
            if (rbToRemoveOnCreate)
                Destroy(rbToRemoveOnCreate);

            baseObj.AddComponent<Rigidbody>().interpolation = RigidbodyInterpolation.Interpolate;
            baseObj.GetComponent<Rigidbody>().mass = 7f;
            baseObj.GetComponent<Rigidbody>().collisionDetectionMode = CollisionDetectionMode.Continuous;
        }

        foreach (var e in connectors)
        {
            if (e == null)
                continue;

            var c = e.AddComponent<Rigidbody>();
            c.mass = massToInit;
            c.interpolation = RigidbodyInterpolation.Interpolate;

            // Each connector adds its own SpringJoint to baseObj, anchored at the connector's
            // local position with spring 3000 and max distance 0.01, and the joined bodies still
            // collide with each other.
            SpringJoint _spring = baseObj.AddComponent<SpringJoint>();
            _spring.anchor = e.transform.localPosition;
            _spring.spring = 3000;
            _spring.maxDistance = 0.01f;
            _spring.enableCollision = true;
            _spring.enablePreprocessing = true;
            _spring.connectedBody = c;
        }

        yield return null;

        //Give Ragdoll a little push
        Vector3 _shootVel = (transform.position - GameHandler.instance.playerLiving.transform.position).normalized *
                            Random.Range(4f, 8f);
        // y is overwritten after scaling the direction. A direction of (1,0,0) with speed 6 gives
        // (6,3,0), and a multiplier of 2 turns that into (12,6,0).
        _shootVel.y = 3;
        _shootVel *= knockbackMultiplier;

        var rb = baseObj.GetComponent<Rigidbody>();
        // Clearing the constraints and kinematic flag lets the assigned velocity move baseObj.
        rb.constraints = RigidbodyConstraints.None;
        rb.isKinematic = false;
        rb.velocity = _shootVel;

        // Disabling the LivingBase comes last, once the ragdoll is live.
        livingBase.enabled = false;
    }
}

/*
 * A stationary enemy that turns toward the player once seen and launches projectiles in a
 * repeating routine. Seeing the player starts AttackRoutine unless one is already running. The
 * doesRoutine flag blocks overlapping routines and is cleared one second after each launch, so a
 * later OnSeePlayer call can start the next attack.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AIMistKnight : AI
{
    [Header("Configuration")]
    public float attackDelay;
    public GameObject projectile;
    public Transform projectileSpawnPos;
    public float projectileSpeed;

    Animator animator;
    private bool doesRoutine;

    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public override void OnLoosePlayer()
    {
    }

    public override void OnSeePlayer()
    {
        if (!doesRoutine)
        {
            StartCoroutine(AttackRoutine());
            doesRoutine = true;
        }
    }

    void Update()
    {
        if (hasSeenPlayer)
        {
            this.transform.rotation = SmoothLook(GameHandler.instance.playerLiving.transform.position - transform.position);
        }
    }

    IEnumerator AttackRoutine()
    {
        animator.SetTrigger("attack");
        yield return new WaitForSeconds(attackDelay);
        float size = 0;
        GameObject proj = Instantiate(projectile, projectileSpawnPos.position, Quaternion.identity);
        Rigidbody rb = proj.GetComponent<Rigidbody>();
        Light light = proj.GetComponent<Light>();
        // The projectile is held frozen while it grows from zero to full size. Size rises by 2 per
        // second, so growth takes about half a second, and light intensity climbs toward 2. The
        // projectile is then released and sent along the knight's facing.
        proj.transform.localScale = Vector3.zero;
        rb.constraints = RigidbodyConstraints.FreezeAll;
        while (size < 1f)
        {
            light.intensity = size * 2f;
            proj.transform.localScale = Vector3.one * size;
            size += Time.deltaTime * 2f;
            yield return null;
        }
        rb.constraints = RigidbodyConstraints.None;

        rb.velocity = this.transform.forward * projectileSpeed;
        rb.AddTorque(30f, 30f, 30f);
        yield return new WaitForSeconds(1f);
        doesRoutine = false;
    }
}

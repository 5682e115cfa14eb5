/*
 * Drives a flying enemy by physics: each fixed step it turns toward a target point and sets its
 * rigidbody velocity along its own facing at a set speed. Until the player has been seen, the
 * target is a random nearby point that a linecast against the occlusion mask finds clear. After
 * that, the target follows the player's headset. A hit knocks the flyer away and stuns it briefly,
 * and during the stun it only turns. Update runs two sound timers that are independent of
 * movement.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIFlyToPlayer : AI
{
    [Header("Fly Around Specific")]
    public float rotationSpeed = 1f;
    public float moveSpeed;

    public float cooldownStun = 0.5f;

    public float randomizeMovespeed = 0.1f;

    public float idleSoundInterval = 6f;

    public float flappingSoundInterval;

    public AudioClip idleSound;

    public AudioClip flappingSound;

    private float stunCooldown;

    private Vector3 target;

    private float _idleSoundCounter;

    private float _flappingSoundCounter;

    [Header("Debug Helper")]
    public Transform debugTargetPos;

    public override void OnEnable()
    {
        base.OnEnable();
        target = GetNewTargetPos();
        // Adds a random offset within plus or minus randomizeMovespeed to the current speed, so
        // individual flyers differ.
        moveSpeed += Random.Range(-randomizeMovespeed, randomizeMovespeed);
    }

    private void Rot(float x, float y)
    {
        transform.Rotate(x * Time.deltaTime, y * Time.deltaTime, 0);
    }

    public override void OnLoosePlayer()
    {
        target = GetNewTargetPos();
    }

    public override void OnSeePlayer()
    {
    }

    public override void OnHitPlayer()
    {
        base.OnHitPlayer();
    }

    public override void OnHit(HitEventInfos infos, int dmg)
    {
        base.OnHit(infos, dmg);
        Velocity hitterVelocity = infos.gameObject.GetComponent<Velocity>();
        if (hitterVelocity != null)
        {
            // Knockback runs along the hitter's direction of travel, at a tenth of the hitter's
            // speed clamped to 2..5: a hitter at 30 gives 3, at 80 gives 5, at 10 gives 2.
            rigidb.velocity = hitterVelocity.velocity.normalized * Mathf.Min(5f, Mathf.Max(2f, hitterVelocity.velocity.magnitude / 10f));
        }

        // While stunCooldown is above zero, FixedUpdate skips forward motion, so the knockback
        // velocity set here is not overwritten.
        stunCooldown = cooldownStun;
        rigidb.AddTorque(new Vector3(Random.Range(-10f, 10f), Random.Range(-10f, 10f), 0f), ForceMode.Impulse);
    }

    private void Update()
    {
        stunCooldown -= Time.deltaTime;
        _idleSoundCounter += Time.deltaTime;
        _flappingSoundCounter += Time.deltaTime;
        if (_idleSoundCounter > idleSoundInterval)
        {
            // Resetting to a random value between minus half and plus a quarter of the interval
            // spaces idle sounds unevenly. With an interval of 6, the counter restarts between -3
            // and 1.5, so the next sound comes after 4.5 to 9 seconds.
            _idleSoundCounter = Random.Range(-idleSoundInterval * 0.5f, idleSoundInterval * 0.25f);
            AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.8f, 1.2f, idleSound, 0, 12);
        }

        if (_flappingSoundCounter > flappingSoundInterval)
        {
            _flappingSoundCounter = 0f;
            AudioManager.instance.PlayOneShotAt(transform.position, 0.6f, 0.9f, 1.1f, flappingSound, 0, 6);
        }
    }

    public Vector3 GetNewTargetPos()
    {
        // The offset reaches up to 3 units horizontally and 1 unit vertically.
        Vector3 newTarget = transform.position + Util.RandVector(-3f, 3f, -1f, 1f, -3f, 3f);
        Vector3 direction = (newTarget - transform.position).normalized;
        // The line extends one unit past the point, so a spot right against a wall also counts as
        // blocked. A blocked line retries with a fresh random offset.
        if (Physics.Linecast(transform.position, newTarget + direction, occlusionMask))
        {
            return GetNewTargetPos();
        }

        return newTarget;
    }

    private void FixedUpdate()
    {
        // Turning runs before the stun check, so the flyer keeps steering while stunned.
        SmoothLook(target - transform.position);
        if (stunCooldown > 0f)
        {
            return;
        }

        // The flyer only moves along its facing and reaches the target by turning toward it.
        rigidb.velocity = transform.forward * moveSpeed;
        // Within half a unit of a wandering target it picks a new one. After the player is seen,
        // the target is refreshed every step instead.
        if (Vector3.Distance(transform.position, target) < 0.5f && !hasSeenPlayer)
        {
            target = GetNewTargetPos();
        }
        else if (hasSeenPlayer)
        {
            target = GameHandler.instance.playerHeadset.position;
        }

        if (debugTargetPos)
        {
            debugTargetPos.position = target;
        }
    }

    private void SmoothLook(Vector3 newDirection)
    {
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), rotationSpeed * Time.fixedDeltaTime);
    }
}

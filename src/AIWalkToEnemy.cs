/*
 * Moves a ground enemy along a NavMesh path toward the player by setting its rigidbody velocity.
 * OnSeePlayer computes the path from just above the feet to the player's current position, and
 * FixedUpdate walks its corners in order. Horizontal velocity is set while vertical velocity is
 * kept, so gravity still acts. Movement pauses while stunned after a damaging hit, while a
 * subclass sets interrupted, and within stopAtDistance of the player, where subclasses act through
 * OnReachedStopDistance.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIWalkToEnemy : AI
{
    [Header("Configuration")]
    public float moveSpeed = 2;
    public float stopAtDistance;
    public float minDistanceToWaypointForNext = 0.25f;

    private NavMeshPath navPath;

    private Vector3 startPos;

    private Rigidbody rb;

    protected bool interrupted;

    private int currentCornerIndex;

    private float stunTimer;

    public virtual void Start()
    {
        navPath = new NavMeshPath();
        startPos = transform.position;
        rb = GetComponent<Rigidbody>();
    }

    public override void OnEnable()
    {
        base.OnEnable();
    }

    public override void OnHit(HitEventInfos infos, int dmg)
    {
        base.OnHit(infos, dmg);
        if (dmg == 0)
        {
            return;
        }
        stunTimer = stunTime;
        if (ignoreRecognitionDistanceWhenAttacked)
        {
            // When attacked, recognition widens to the loss distance.
            recognitionDistance = looseDistance;
        }
    }

    protected virtual void OnReachedStopDistance() {}

    /// <summary>
    /// A minion spawned by a boss chases the player wherever they are.
    /// </summary>
    public void SetAlwaysAttackPlayer()
    {
        recognitionDistance = float.MaxValue;
        looseDistance = float.MaxValue;
    }

    private void FixedUpdate()
    {
        if (!rb)
        {
            return;
        }

        stunTimer -= Time.fixedDeltaTime;
        if (stunTimer > 0)
        {
            return;
        }

        if (interrupted)
        {
            return;
        }

        // With no valid path and the player not yet seen, the enemy stays put.
        if (navPath.status == NavMeshPathStatus.PathInvalid && hasSeenPlayer == false)
        {
            return;
        }

        if (Vector3.Distance(transform.position, GameHandler.instance.playerLiving.transform.position) < stopAtDistance)
        {
            OnReachedStopDistance();
            return;
        }

        // Past the last corner it stops until OnSeePlayer recomputes the path.
        if (currentCornerIndex >= navPath.corners.Length)
        {
            return;
        }

        Vector3 current = navPath.corners[currentCornerIndex];
        // Reaching a corner advances the index, but this step still steers toward the old corner.
        // The next step uses the new one.
        if (Vector3.Distance(current, transform.position) < minDistanceToWaypointForNext)
        {
            currentCornerIndex++;
        }

        Vector3 moveVelocity = (current - transform.position).normalized * moveSpeed;
        // Keeping the current y velocity lets gravity and falls work while the enemy walks.
        rb.velocity = new Vector3(moveVelocity.x, rb.velocity.y, moveVelocity.z);
        rb.rotation = SmoothLook(current - transform.position);
    }

    public override void OnSeePlayer()
    {
        // The -1 mask allows all NavMesh areas. The corner index resets only when a path is found.
        if (NavMesh.CalculatePath(transform.position + new Vector3(0, 0.1f, 0), GameHandler.instance.playerLiving.transform.position, -1, navPath))
        {
            currentCornerIndex = 0;
        }
    }

    public void OnDrawGizmos()
    {
        if (navPath == null)
        {
            return;
        }
        Gizmos.color = Color.magenta;
        foreach (Vector3 corner in navPath.corners)
        {
            Gizmos.DrawWireSphere(corner, 0.2f);
        }
    }

    public override void OnLoosePlayer()
    {
        
    }
}

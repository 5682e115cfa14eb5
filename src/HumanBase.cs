/*
 * Human melee enemy. A coroutine refreshes the distance to the headset every 0.4 s, and while it
 * is under 2 the enemy turns toward the player. CanDealDamage opens and closes the damage window
 * that EnemySword checks.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

/// <summary>
/// The Basic Class of an Human Enemy (Swordsman, Shieldman, ..) which inherits from EnemyBase
/// </summary>
public class HumanBase : EnemyBase
{
    [Header("Human Infos")] public float attackDistance;

    [HideInInspector] public bool canDealDamage = false;

    private NavMeshAgent navMeshAgent;
    /// <summary>
    /// This starts at 0, so the enemy turns toward the player until the first sample arrives.
    /// </summary>
    private float playerDistance;
    private AI ai;

    //Default Methods
    public override void Start()
    {
        base.Start();
        StartCoroutine(CheckForAttack());
        navMeshAgent = GetComponent<NavMeshAgent>();
        ai = GetComponent<AI>();
    }

    IEnumerator CheckForAttack()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.4f);
            playerDistance = DistanceToPlayer();
        }
    }

    //Main Functions

    public void CanDealDamage(int b)
    {
        // Takes an int: 0 means false and any other value means true.
        canDealDamage = System.Convert.ToBoolean(b);
    }
    public override void Update()
    {
        base.Update();
        if (playerDistance < 2f && GameHandler.instance.playerHeadset != null)
        {
            SmoothLook(GameHandler.instance.playerHeadset.position - transform.position);
            // Keeps only the yaw, so the body never tilts toward the height of the headset.
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        }
    }
}

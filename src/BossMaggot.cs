/*
 * A burrowing boss whose coroutines chain into a cycle: a start delay, eight spit shots, digging
 * down, then digging up at a random dig position far enough from the player, sometimes spawning a
 * minion before attacking again. Any hit stops every running coroutine and starts digging down at
 * once, which cuts an attack short. The boss is invincible from the start of the dig down until it
 * has surfaced. Update keeps it facing the player about the vertical axis.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossMaggot : EnemyBase
{
    [Header("Boss Maggot")]
    public Transform[] digUpPositions;
    public ParticleSystem digParticles;
    public Animator bossAnimator;
    public float minDistanceFromPlayerOnDigUp;

    public GameObject maggotMinionToSpawn;

    public GameObject bulletToSpit;

    public Transform spitPos;

    private GameObject spawnedMaggot;

    private int phase;

    private Collider coll;

    public void OnEnable() {
        // The base setup runs from OnEnable, so re-enabling the boss reruns setup and restarts the
        // fight.
        base.Start();
        coll = GetComponent<Collider>();
        StartCoroutine(StartOfFight());
    }

    public override void Update()
    {
        base.Update();
        if (GameHandler.instance.playerLiving)
        {
            transform.LookAt(GameHandler.instance.playerLiving.transform);
            transform.rotation = Quaternion.Euler(0, transform.eulerAngles.y, 0);
        }
    }

    /// <summary>
    /// Start the dig down routine!
    /// </summary>
    /// <param name="dmg"></param>
    public override void OnHitEvent(GameObject source, int dmg)
    {
        base.OnHitEvent(source, dmg);
        // This also cancels a minion spawn still waiting out its one-second delay.
        StopAllCoroutines();
        StartCoroutine(DigDown());
    }

    IEnumerator StartOfFight()
    {
        yield return new WaitForSeconds(2f);
        StartCoroutine(AttackPlayer());
    }

    IEnumerator SpawnMaggots()
    {
        yield return new WaitForSeconds(1f);
        // The minion appears slightly above the boss, ignores the boss's collider and chases the
        // player at any distance.
        spawnedMaggot = Instantiate(maggotMinionToSpawn, transform.position + new Vector3(0, 0.3f, 0), Quaternion.identity);
        Physics.IgnoreCollision(coll, spawnedMaggot.GetComponent<Collider>());
        spawnedMaggot.GetComponent<AIWalkToEnemy>().SetAlwaysAttackPlayer();
    }

    IEnumerator AttackPlayer()
    {
        yield return new WaitForSeconds(2f);
        // Eight shots, each preceded by 0.2 seconds before the attack trigger and 0.2 seconds
        // after it, so about 0.4 seconds apart.
        for (int amountToFire = 8; amountToFire > 0; amountToFire--)
        {
            yield return new WaitForSeconds(0.2f);
            bossAnimator.SetTrigger("Attack");
            yield return new WaitForSeconds(0.2f);
            
            GameObject bullet = Instantiate(bulletToSpit, spitPos.position, Quaternion.identity);
            // Ignoring the boss's collider lets each bullet leave through the boss's body.
            Physics.IgnoreCollision(coll, bullet.GetComponent<Collider>());
            // Each bullet moves forward at speed 4, plus random jitter of up to 0.5 on each axis.
            bullet.GetComponent<Rigidbody>().velocity = transform.forward * 4 + new Vector3(Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f), Random.Range(-0.5f, 0.5f));
            bullet.GetComponent<Rigidbody>().AddTorque(30, 30, 30);
        }
        yield return new WaitForSeconds(2f);

        StartCoroutine(DigDown());
    }

    IEnumerator DigDown()
    {
        digParticles.Play();
        invincible = true;
        yield return new WaitForSeconds(0.1f);
        bossAnimator.SetTrigger("DigDown");
        yield return new WaitForSeconds(0.5f);
        digParticles.Stop();

        StartCoroutine(DigUp());
    }

    IEnumerator DigUp()
    {
        yield return new WaitForSeconds(2f);
        bool hasFoundDigUp = false;
        Vector3 tmpPos = Vector3.zero;
        // Draws one candidate per frame until one lies farther than minDistanceFromPlayerOnDigUp
        // from the player's headset, and keeps drawing while none qualifies.
        while (!hasFoundDigUp)
        {
            tmpPos = GetRandomDigUpPos();
            hasFoundDigUp = Vector3.Distance(GameHandler.instance.playerHeadset.transform.position, tmpPos) > minDistanceFromPlayerOnDigUp;
            yield return null;
        }
        transform.position = tmpPos;
        digParticles.Play();
        yield return new WaitForSeconds(0.2f);
        bossAnimator.SetTrigger("DigUp");
        yield return new WaitForSeconds(0.5f);
        digParticles.Stop();
        invincible = false;
        // Roughly a 20% chance, and only while no earlier minion still exists.
        if (Random.Range(0f, 1f) > 0.8f && spawnedMaggot == null)
        {
            StartCoroutine(SpawnMaggots());
            yield return new WaitForSeconds(2f);
        }
        StartCoroutine(AttackPlayer());
    }

    Vector3 GetRandomDigUpPos()
    {
        return digUpPositions[Random.Range(0, digUpPositions.Length)].position;
    }
}

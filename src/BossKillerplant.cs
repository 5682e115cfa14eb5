/*
 * A plant boss that stays hidden at near-zero scale until its BossActivator fires, then grows to
 * full size and loops an attack cycle in BossRoutine. The default cycle makes the head spit for
 * two seconds. Once 25 damage accumulates, the boss turns invincible and the next cycle instead
 * closes the leaves, drops potions and reopens them. While not invincible, the boss turns about
 * the vertical axis to face the player. Death, whether through OnDeath or caught in Update, spawns
 * the upgrade table's rewards and stops the animators.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossKillerplant : EnemyBase
{
    [Header("Configuration")]
    public Animator[] leafAnimators;

    public Animator animatorPlant;

    public GameObject projectileHoming;

    public Transform shootPos;

    public BossActivator bossActivator;

    public GameObject upgradeTable;

    public BossKillerplantHead killerHead;

    public ParticleSystem leavesComingUpParticles;

    public Transform[] potionSpawnPositions;

    public GameObject potionToSpawn;

    private MeshCollider _meshCollider;

    private int _choice;

    private int _dmgReceived;

    private bool _fightStarted;

    private bool generated;

    private bool _forceKilled;

    public override void Start()
    {
        base.Start();
        _meshCollider = GetComponent<MeshCollider>();
        bossActivator.Activated += BossActivator_Activated;
        killerHead._lookAtPlayer.enabled = false;
        killerHead.enabled = false;
        // Keeps the boss tiny, and Update also forces this scale every frame until the fight
        // starts.
        transform.localScale = Vector3.one * 0.001f;
        OpenLeaves();
        // Set after OpenLeaves, which clears it, so the hidden boss takes no damage before activation.
        invincible = true;
    }

    private void BossActivator_Activated()
    {
        killerHead._lookAtPlayer.enabled = true;
        killerHead.enabled = true;
        invincible = false;
        StartCoroutine(BossRoutine());
    }

    [ContextMenu("OPEN Leaves")]
    public void OpenLeaves()
    {
        invincible = false;
        animatorPlant.SetBool("closed", false);
        foreach (Animator leafAnimator in leafAnimators)
        {
            leafAnimator.SetBool("open", true);
        }
    }

    [ContextMenu("CLOSE Leaves")]
    public void CloseLeaves()
    {
        animatorPlant.SetBool("closed", true);
        foreach (Animator leafAnimator in leafAnimators)
        {
            leafAnimator.SetBool("open", false);
        }
    }

    public void ShootHoming()
    {
        GameHandler.instance.FireProjectile(shootPos, Vector3.up, projectileHoming, shootPos.position, _meshCollider, 4);
    }

    public override void OnDeath(GameObject source)
    {
        // Set first so that Update's health check does not run OnDeath a second time.
        _forceKilled = true;
        base.OnDeath(source);
        upgradeTable.GetComponent<PerkUpgradeTable>().SpawnUpgrades();
        foreach (Animator leafAnimator in leafAnimators)
        {
            leafAnimator.enabled = false;
        }
        animatorPlant.enabled = false;
    }

    public override void Update()
    {
        base.Update();

        if (!_fightStarted)
        {
            transform.localScale = Vector3.one * 0.001f;
        }

        // Catches health reaching zero without an OnDeath call and runs death once.
        if (health <= 0 && !_forceKilled)
        {
            invincible = false;
            OnDeath(this.gameObject);
            _forceKilled = true;
        }

        if (!invincible)
        {
            var toPlayer = GameHandler.instance.playerLiving.transform.position - transform.position;
            // Zeroing y makes the boss turn only about the vertical axis.
            this.transform.rotation = Quaternion.LookRotation(new Vector3(toPlayer.x, 0f, toPlayer.z));
        }
    }

    public override void OnHitEvent(GameObject source, int dmg)
    {
        base.OnHitEvent(source, dmg);
        _dmgReceived += dmg;
        // Damage adds up across hits: hits of 10, 10 and 5 reach 25 on the third hit, which
        // switches the next cycle to the potion sequence and restarts the count.
        if (_dmgReceived >= 25f)
        {
            _choice = 1;
            _dmgReceived = 0;
            // Stays invincible until the potion sequence calls OpenLeaves, which clears the flag.
            invincible = true;
            leavesComingUpParticles.Play();
        }
    }

    public IEnumerator BossRoutine()
    {
        _fightStarted = true;
        OpenLeaves();
        invincible = false;
        var _scale = 0.001f;
        // Scale grows by about one unit per second, so growing takes roughly a second, and then
        // snaps to exactly 1.
        while (_scale < 1f)
        {
            _scale += Time.deltaTime;
            transform.localScale = Vector3.one * _scale;
            yield return null;
        }
        transform.localScale = Vector3.one;
        yield return new WaitForSeconds(2f);

        // Health is checked only between cycles, so a cycle in progress finishes even after death.
        while (health > 0)
        {
            if (_choice == 0)
            {
                // Stage 0 fixes the head's aim at the player's current head position, stage 1
                // starts spitting and stage 2 stops it. The spit therefore lasts two seconds and
                // aims where the player was when it began.
                killerHead.SetSpitting(0);
                yield return new WaitForSeconds(1f);
                killerHead.SetSpitting(1);

                yield return new WaitForSeconds(2f);
                killerHead.SetSpitting(2);

                yield return new WaitForSeconds(3f);
            }
            else
            {
                // The choice is read at the top of each cycle, so damage during a spit cycle
                // switches to the potion sequence only afterwards.
                if (_choice == 1)
                {
                    yield return new WaitForSeconds(2.5f);
                    this.CloseLeaves();
                    yield return new WaitForSeconds(1f);
                    leavesComingUpParticles.Stop();
                    yield return new WaitForSeconds(1f);

                    foreach (var spawnPos in potionSpawnPositions)
                    {
                        var potion = Instantiate(potionToSpawn, spawnPos.position, Quaternion.identity);
                        potion.GetComponent<Rigidbody>().angularVelocity = Util.RandVector(-10f, 10f, -10f, 10f, -10f, 10f);
                        // Potions appear half a second apart, each with a random spin up to 10 on
                        // every axis.
                        yield return new WaitForSeconds(0.5f);
                    }

                    yield return new WaitForSeconds(1.25f);
                    this.OpenLeaves();

                    yield return new WaitForSeconds(2f);
                    _choice = 0;
                }
            }
        }
    }
}

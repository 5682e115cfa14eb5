/*
 * Keeps the head on a followed transform each physics step and runs a three-stage spit attack for
 * BossKillerplant. Stage 0 creates a temporary object at the player's headset position and makes
 * it the look target. Stage 1 starts particles, a sound and the projectile loop. Stage 2 stops
 * emission, destroys the temporary target and stops all coroutines on this component, so the
 * stages are meant to come in order 0, 1, 2.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BossKillerplantHead : MonoBehaviour
{
    [HideInInspector]
    public LookAtPlayer _lookAtPlayer;

    public Transform positionToFollow;

    public Transform shootPos;

    public ParticleSystem spitParticles;

    public GameObject spitDamageObject;

    public AudioClip soundSpitting;

    private Transform _keepHeadPos;

    private void Awake()
    {
        _lookAtPlayer = GetComponent<LookAtPlayer>();
    }

    private void FixedUpdate()
    {
        if (positionToFollow)
        {
            transform.position = positionToFollow.position;
        }
    }

    public void SetSpitting(int stage)
    {
        if (stage == 0)
        {
            _keepHeadPos = new GameObject().transform;
            _keepHeadPos.transform.position = GameHandler.instance.playerHeadset.position;
            _lookAtPlayer.customTarget = _keepHeadPos;
        }
        else
        {
            if (stage == 1)
            {
                spitParticles.Play();
                AudioManager.instance.PlayOneShotAt(transform.position, 1f, 0.9f, 1.1f, soundSpitting, 3);
                StartCoroutine(SpawnPoisonSpitProjectiles());
            }
            else
            {
                if (stage == 2)
                {
                    spitParticles.Stop(false, ParticleSystemStopBehavior.StopEmitting);
                    Destroy(_keepHeadPos.gameObject);
                    StopAllCoroutines();
                }
            }
        }
    }

    IEnumerator SpawnPoisonSpitProjectiles()
    {
        while (true)
        {
            // Every 0.6 seconds a spit projectile leaves the shoot position along the head's
            // facing at 6 to 8 units per second and is destroyed after five seconds. The loop runs
            // until stage 2 stops it.
            var spitBody = Instantiate(spitDamageObject, shootPos.position, Quaternion.identity).GetComponent<Rigidbody>();
            spitBody.velocity = transform.forward * Random.Range(6f, 8f);
            Destroy(spitBody.gameObject, 5f);
            yield return new WaitForSeconds(0.6f);
        }
    }
}

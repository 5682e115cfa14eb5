/*
 * After a random delay of 0 to 2 seconds, polls every 2 seconds until the player is within
 * distanceUntilSpawn. It then spawns one enemy, closes the linked doors and has them watch it. The
 * enemy grows from scale 0.01 to 1 while a particle effect plays.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EnemySpawnPosition : MonoBehaviour
{
    [Header("Configuration")]
    [Range(0, 1)]
    public float chanceToSpawn = 1f;

    public GameObject[] possibleEnemies;

    public float distanceUntilSpawn = 13f;

    public DoorPropRoomActivator[] doorsToCloseOnSpawn;

    void Start()
    {
        StartCoroutine(CheckForSpawn());
    }

    IEnumerator CheckForSpawn() {
        // prevent clean spawning
        yield return new WaitForSeconds(Random.Range(0.0f, 2.0f));

        while (Vector3.Distance(transform.position, GameHandler.instance.playerLiving.transform.position) > distanceUntilSpawn) {
            yield return new WaitForSeconds(2.0f);
        }

        GameObject toSpawn = null;
        // Up to 25 random picks, each kept only if Util.IsValid accepts its spawnProbability. If
        // all fail, nothing spawns and the doors stay as they are.
        for (int i = 0; i < 25; i++) {
            int r = Random.Range(0, possibleEnemies.Length);
            if (Util.IsValid(possibleEnemies[r].GetComponent<EnemyBase>().spawnProbability)) {
                toSpawn = possibleEnemies[r];
            }

            if (toSpawn != null) {
                break;
            }
        }

        if (toSpawn != null) {
            GameObject e = Instantiate(toSpawn, transform.position + toSpawn.GetComponent<EnemyBase>().spawnOffset, Quaternion.identity, transform);
            e.transform.localScale = new Vector3(0.01f,0.01f,0.01f);
            StartCoroutine(EnemySpawnRoutine(e.transform));
            foreach (DoorPropRoomActivator d in doorsToCloseOnSpawn) {
                d.ForceClose();
                d.AddObjectsToWatch(e.GetComponent<EnemyBase>());
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, distanceUntilSpawn);
    }

    IEnumerator EnemySpawnRoutine(Transform t) {
        Destroy(Instantiate(GameHandler.instance.enemySpawnParticles, t.position, Quaternion.identity), 5.0f);
        float scale = 0.01f;
        while (scale < 1f) {
            t.localScale = Vector3.one * scale;
            // Scale grows by 3 per second, so going from 0.01 to 1 takes about a third of a
            // second.
            scale += Time.deltaTime * 3.0f;
            yield return null;
        }
        t.localScale = Vector3.one;
    }
}

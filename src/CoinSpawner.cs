/*
 * Spawns amount copies of coinPrefab at this position, one every 0.04 seconds. Each copy gets an
 * upward velocity of spitOutForce plus a random offset inside the unit sphere, and the spawner
 * destroys itself once all are out.
 */
using System.Collections;
using UnityEngine;

public class CoinSpawner : MonoBehaviour
{
    public GameObject coinPrefab;
    public int amount;
    public float spitOutForce = 1;


    private void Start()
    {
        StartCoroutine(Spawn());
    }

    [ContextMenu("SPAWN")]
    public void SpawnCoins()
    {
        StartCoroutine(Spawn());
    }

    IEnumerator Spawn()
    {
        for (int i = 0; i < amount; i++)
        {
            yield return new WaitForSeconds(0.04f);
            GameObject co = Instantiate(coinPrefab, transform.position, Quaternion.identity);
            co.GetComponent<Rigidbody>().velocity = Vector3.up * spitOutForce + Random.insideUnitSphere;
        }
        
        // Destroying the object also stops any other Spawn coroutine running on it, such as one
        // started from the context menu.
        Destroy(gameObject);
    }
}

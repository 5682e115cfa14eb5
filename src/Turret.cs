/*
 * While enabled, the turret spawns one bullet at every spawn point after each interval. Each
 * bullet flies outward along the line from a point half a unit above the turret through its spawn
 * point, and ignores the turret's own collider.
 */
using UnityEngine;
using System.Collections;

public class Turret : MonoBehaviour
{
    public GameObject[] spawnPoses;
    public float shootIntervallInSecs;
    public GameObject shootBullet;
    public float bulletSpeed = 3;

    /// <summary>
    /// An unrotated world-space offset added to the turret position to set the aiming origin.
    /// </summary>
    Vector3 basePos = new Vector3(0, 0.5f, 0);
    private Collider coll;

    void OnEnable()
    {
        // Cached here because every bullet in the loop uses this collider for its collision
        // ignore.
        coll = GetComponent<Collider>();
        StartCoroutine(ShootTurret());
    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    IEnumerator ShootTurret()
    {
        while (true)
        {
            yield return new WaitForSeconds(shootIntervallInSecs);

            foreach (GameObject t in spawnPoses)
            {
                GameObject g = Instantiate(shootBullet, t.transform.position, Quaternion.identity);

                // Example: turret at the origin with a spawn point at (1, 0.5, 0) gives the
                // direction (1, 0, 0), a level shot.
                g.GetComponent<Rigidbody>().velocity = (t.transform.position - transform.position - basePos).normalized * bulletSpeed;
                Physics.IgnoreCollision(g.GetComponent<Collider>(), coll);
            }
        }
    }
}

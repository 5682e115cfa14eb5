/*
 * Lets an enemy alert others. The first time its AI raises OnSeesPlayer, it waits notifyDelay
 * seconds, then calls OnSeePlayer on the AI of every Enemy-tagged object within notifyRadius.
 * hasNotified is never cleared here, so this happens at most once per component instance, even
 * across disable and enable.
 */
using UnityEngine;

[RequireComponent(typeof(AI))]
public class AINotifyNearbyEnemies : MonoBehaviour
{
    [Header("Configuration")]
    public float notifyRadius;
    public float notifyDelay;

    private bool hasNotified;

    private void OnEnable()
    {
        GetComponent<AI>().OnSeesPlayer += AINotifyNearbyEnemies_OnSeesPlayer;
    }
    private void OnDisable()
    {
        GetComponent<AI>().OnSeesPlayer -= AINotifyNearbyEnemies_OnSeesPlayer;
    }

    private void AINotifyNearbyEnemies_OnSeesPlayer()
    {
        if (!hasNotified)
        {
            hasNotified = true;
            // Invoke calls the method by name, so renaming Notify would leave this call doing
            // nothing.
            Invoke("Notify", notifyDelay);
        }
    }

    private void Notify()
    {
        foreach (var foundEnemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (Vector3.Distance(transform.position, foundEnemy.transform.position) > notifyRadius)
            {
                continue;
            }
            else
            {
                var ai = foundEnemy.GetComponent<AI>();
                if (ai != null)
                {
                    ai.OnSeePlayer();
                }
            }
        }
    }
}

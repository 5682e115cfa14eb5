using System.Linq;
using UnityEngine;

/// <summary>
/// This script enables determined scripts (scriptsToEnable) if all objectsToWatch (from the type LivingBase) are dead.
/// </summary>
public class ScriptActivatorOnDestroy : MonoBehaviour
{
    public LivingBase[] objectsToWatch;
    public MonoBehaviour[] scriptsToEnable;

    public int amountTillEnable;

    private void Start()
    {
        // Overwrites any inspector value. Each DeathEvent counts as one death; empty or already
        // destroyed entries are not counted, as OnEnable subscribes to none of them.
        amountTillEnable = objectsToWatch.Count(obj => obj != null);
        //wenn scriptsToEnable nicht aktiviert ist,sind diese Skript deaktiviert.
        foreach (MonoBehaviour script in scriptsToEnable)
        {
            script.enabled = amountTillEnable <= 0;
        }
    }

    /// <summary>
    /// Subscribed only while enabled, so deaths that happen while disabled are never counted.
    /// </summary>
    public void OnEnable()
    {
        foreach (LivingBase obj in objectsToWatch)
        {
            if (obj == null)
                continue;

            obj.DeathEvent += X_DeathEvent;
        }
    }

    void OnDisable()
    {
        foreach (LivingBase obj in objectsToWatch)
        {
            if (obj == null)
                continue;

            obj.DeathEvent -= X_DeathEvent;
        }
    }

    private void X_DeathEvent()
    {
        amountTillEnable--;

        // Uses <= so that further deaths after reaching zero just enable the scripts again.
        if (amountTillEnable <= 0)
        {
            //wenn amount 0 ist oder kleiner aktivieren wir die scriptsToEnable.
            foreach (MonoBehaviour script in scriptsToEnable)
            {
                script.enabled = true;
            }
        }
    }
}

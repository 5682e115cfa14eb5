/*
 * Raises Activated once, the first time a player-tagged collider enters this trigger; later
 * entries are ignored.
 */
using UnityEngine;

public class BossActivator : MonoBehaviour
{

    public delegate void OnActivated();
    public event OnActivated Activated;

    private bool _activated;


    private void OnTriggerEnter(Collider other)
    {
        if (Util.IsPlayerTag(other.tag))
        {
            if (!_activated)
            {
                _activated = true;
                Activated?.Invoke();
            }
        }
    }

}

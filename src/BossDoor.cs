/*
 * Opens and closes through animator triggers as a player enters or leaves this trigger, until the
 * linked BossActivator fires. From then on, entering no longer opens it, though leaving still
 * sends DoorClose.
 */
using UnityEngine;



public class BossDoor : MonoBehaviour
{
    public BossActivator bossActivator;
    private Animator _animo; 
    private bool _closedForever;

    private void Start()
    {
        _animo = GetComponent<Animator>();
        bossActivator.Activated += BossActivator_Activated;
    }

    private void BossActivator_Activated()
    {
        _closedForever = true;
    }

    private void OnTriggerEnter(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag) || _closedForever)
            return;

        _animo.SetTrigger("DoorOpen");
    }

    private void OnTriggerExit(Collider other)
    {
        if (!Util.IsPlayerTag(other.tag))
            return;
        _animo.SetTrigger("DoorClose");

        }
    }

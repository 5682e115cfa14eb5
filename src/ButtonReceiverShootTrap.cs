using UnityEngine;

/// <summary>
/// When activated by a button, deactivates or activates a shooting trap
/// </summary>
public class ButtonReceiverShootTrap : ButtonReceiver
{

    [Header("Configuration")]
    public bool deactivate;
    public FireShootingTrap[] traps;

    private void Start()
    {
        foreach (var item in traps)
        {
            // At start the traps get deactivate; pressing flips it and releasing restores it.
            item.SetFiring(deactivate);
        }
    }



    public override void OnReceivePressed()
    {
        foreach (var item in traps)
        {
            item.SetFiring(!deactivate);
        }
    }

    public override void OnReceiveReleased()
    {
        foreach (var item in traps)
        {
            item.SetFiring(deactivate);
        }
    }
}

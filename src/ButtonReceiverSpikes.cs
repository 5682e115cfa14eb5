using UnityEngine;

/// <summary>
/// Makes spikes go to a stable upright position on trigger, so they don't hurt anymore.
/// </summary>
public class ButtonReceiverSpikes : ButtonReceiver
{

    /// <summary>
    /// The spikes to activate
    /// </summary>
    public Spikes[] spikes;

    public override void OnReceivePressed()
    {
        foreach (var item in spikes)
        {
            // Stays permanent; releasing the button does not bring the spikes back.
            item.DeactivatePermanently();
        }
    }

    public override void OnReceiveReleased()
    {
    }
}

using UnityEngine;


/// <summary>
/// Class for activating a button and sending it's activation to a button receiver
/// </summary>
public class ButtonActivator : MonoBehaviour
{

    [Header("Configuration")]
    public bool pressOnce;
    private bool pressedOnce;

    /// <summary>
    /// Amount of objects currently pressing this button. Prevents Button from releasing if not all objects leaving trigger
    /// </summary>
    int currentlyPressed;

    /// <summary>
    /// Receivers this button sends inputs to
    /// </summary>
    public ButtonReceiver[] receivers;

    private void Start()
    {
    }

    void OnTriggerEnter(Collider other)
    {
        if (pressedOnce)
            return;


        // Only the player, bullets and enemies press the button.
        if (!Util.IsPlayerTag(other.tag) && other.tag != "Bullet" && other.tag != "Enemy")
            return;
        if (pressOnce)
            pressedOnce = true;
        // Counts overlapping objects so the receivers get one press for the first one in and one
        // release for the last one out.
        currentlyPressed++;
        if (currentlyPressed > 1)
            return;

        foreach (var item in receivers)
        {
            item.OnReceivePressed();
        }
        this.transform.localPosition = new Vector3(0f, -0.0625f, 0f);
    }


    void OnTriggerExit(Collider other)
    {
        // A press-once button never releases; its receivers never get a release.
        if (pressOnce)
            return;

        if (!Util.IsPlayerTag(other.tag) && other.tag != "Bullet" && other.tag != "Enemy")
            return;

        currentlyPressed--;
        if (currentlyPressed != 0)
            return;

        foreach (var item in receivers)
        {
            item.OnReceiveReleased();
        }

        this.transform.localPosition = new Vector3(0f, 0f, 0f);
    }
}

/// <summary>
/// Abstract class for a button receiver
/// </summary>
public abstract class ButtonReceiver : MonoBehaviour
{
    /// <summary>
    /// What to do when the button input is received
    /// </summary>
    public abstract void OnReceivePressed();
    public abstract void OnReceiveReleased();
}

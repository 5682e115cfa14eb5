/*
 * Opens and closes an inventory with the second button of either VR controller. On opening, it
 * moves to the headset and turns to the headset's yaw plus 180 degrees. The animator's opened flag
 * carries the visible change. The slots array is used to clear every slot and to switch their
 * stored items on or off.
 */
using UnityEngine;

public class Inventory : MonoBehaviour
{
    [Header("Configuration")]
    public Animator animo;
    public Slot[] slots;

    private Transform _leftController;
    private Transform _rightController;
    /// <summary>
    /// Toggle flips this value, and it stays false until the first press.
    /// </summary>
    private bool _opened;

    // Use this for initialization
    void Start()
    {
        GameHandler.instance.leftControllerEvents.ButtonTwoPressed += LeftControllerEvents_ButtonTwoPressed;
        GameHandler.instance.rightControllerEvents.ButtonTwoPressed += RightControllerEvents_ButtonTwoPressed;

        _leftController = GameHandler.instance.leftControllerEvents.transform;
        _rightController = GameHandler.instance.rightControllerEvents.transform;
    }

    private void RightControllerEvents_ButtonTwoPressed(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        Toggle();
    }

    private void LeftControllerEvents_ButtonTwoPressed(object sender, VRTK.ControllerInteractionEventArgs e)
    {
        Toggle();
    }

    /// <summary>
    /// Re-enables each stored item's interaction script and unparents it from its slot.
    /// DisableBaseInteract does the reverse.
    /// </summary>
    void EnableBaseInteract()
    {
        foreach (var item in slots)
        {
            item.SetBaseInteract(true);
            item.OnOpen();
        }
    }

    public void ClearInventory()
    {
        foreach (var item in slots)
        {
            item.ClearSlot();
        }
    }

    void DisableBaseInteract()
    {
        foreach (var item in slots)
        {
            item.SetBaseInteract(false);
            item.OnClose();
        }
    }

    /// <summary>
    /// Sets _opened to true first so that Toggle always ends closed, whatever the current
    /// state.
    /// </summary>
    public void Close()
    {
        _opened = true;
        Toggle();
    }
    void Toggle()
    {
        _opened = !_opened;

        if (_opened)
        {
            transform.position = GameHandler.instance.playerHeadset.position;
            // Only yaw is copied, so the inventory stays upright whatever the head's pitch or
            // roll.
            transform.eulerAngles = new Vector3(0, GameHandler.instance.playerHeadset.rotation.eulerAngles.y + 180, 0);
        }

        animo.SetBool("opened", _opened);
    }
}

/*
 * Keeps a menu at zero scale on the left controller and, five times a second, measures the angle
 * between its forward axis and the line from headset to controller. Under 50 degrees it starts
 * PopUp, and over 70 it starts Shrink. Between the two thresholds nothing changes, so it does not
 * flip back and forth near one edge.
 */
using UnityEngine;

public class QuickInventory : UtilBehavior
{
    Transform leftController;
    Transform rightController;
    private bool _isOpen;

    // Use this for initialization
    void Start()
    {
        transform.localScale = Vector3.zero;
        leftController = GameHandler.instance.leftControllerEvents.transform;
        transform.SetParent(leftController);
        InvokeRepeating("OpenCheck", 0, 0.2f);
    }

    void OpenCheck()
    {
        Vector3 dir = (leftController.position - GameHandler.instance.playerHeadset.position);

        transform.localRotation = Quaternion.Euler(35, 90, 228);
        transform.localPosition = new Vector3(-0.041f, 0.0949f, -0.1688f);

        float angle = Vector3.Angle(dir, transform.forward);
        if (angle < 50 && !_isOpen)
        {
            StartCoroutine(PopUp(12));
            _isOpen = true;
        }
        else if (angle > 70 && _isOpen)
        {
            StartCoroutine(Shrink(12));
            _isOpen = false;
        }
    }
}

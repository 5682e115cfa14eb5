/*
 * Makes an empty controller hand a melee weapon built on SwordBase, held at its starting local
 * position. Each Update enables the box collider only while that hand holds no item and sets
 * volume to 0.7 or 0 to match. DoHapticPulse sends a full-strength pulse to this hand's
 * controller.
 */
using UnityEngine;
using VRTK;

public class HandBase : SwordBase
{
    [Header("Hand Config")]
    public bool leftHand;

    Vector3 _snapPos;

    BoxCollider _boxCol;

    void Start()
    {
        // Captured once; Update restores it every frame so collisions cannot shift the hand.
        _snapPos = transform.localPosition;
        _boxCol = GetComponent<BoxCollider>();
    }

    public override void DoHapticPulse()
    {
        if (leftHand == true)
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(VRTK_ControllerReference.GetControllerReference(GameHandler.instance.leftControllerEvents.gameObject), 1, 0.07f, 0.01f);
        } else
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(VRTK_ControllerReference.GetControllerReference(GameHandler.instance.rightControllerEvents.gameObject), 1, 0.07f, 0.01f);
        }
    }


    public override void Update()
    {
        base.Update();
        transform.localPosition = _snapPos;

        if (leftHand == true)
        {
            _boxCol.enabled = GameHandler.instance.itemInLeftController == null;
        } else
        {
            _boxCol.enabled = GameHandler.instance.itemInRightController == null;
        }

        if (_boxCol.enabled)
        {
            volume = 0.7f;
        } else
        {
            volume = 0f;
        }
    }
}

using System;
using UnityEngine;
using VRTK;

/// <summary>
/// Klasse zum Teleportieren des Spielers
/// </summary>
[Obsolete("Mal schauen ob der Teleport weiterhin benutzt wird oder durch ein Item / oder im Inventar ersetzt wird")]
public class PlayerTeleport : MonoBehaviour
{

    /// <summary>
    /// The grip handlers are empty and Update does nothing, so holding both grips has no effect;
    /// handlers are added in OnEnable and removed in OnDisable.
    /// </summary>
    public float timeToHoldBothGrips = 2f;

    bool leftPressed = false;
    bool rightPressed = false;


    float holdTime;

    VRTK_ControllerReference leftControllerReference;
    VRTK_ControllerReference rightControllerReference;


    private void OnEnable()
    {
        GameHandler.instance.leftControllerEvents.GripPressed += LeftControllerEvents_GripPressed;
        GameHandler.instance.rightControllerEvents.GripPressed += RightControllerEvents_GripPressed;

        GameHandler.instance.rightControllerEvents.GripReleased += RightControllerEvents_GripReleased;
        GameHandler.instance.leftControllerEvents.GripReleased += LeftControllerEvents_GripReleased;
    }

    private void OnDisable()
    {
        GameHandler.instance.leftControllerEvents.GripPressed -= LeftControllerEvents_GripPressed;
        GameHandler.instance.rightControllerEvents.GripPressed -= RightControllerEvents_GripPressed;

        GameHandler.instance.rightControllerEvents.GripReleased -= RightControllerEvents_GripReleased;
        GameHandler.instance.leftControllerEvents.GripReleased -= LeftControllerEvents_GripReleased;
    }

    private void LeftControllerEvents_GripReleased(object sender, ControllerInteractionEventArgs e)
    {
    }

    private void RightControllerEvents_GripReleased(object sender, ControllerInteractionEventArgs e)
    {
    }

    private void RightControllerEvents_GripPressed(object sender, ControllerInteractionEventArgs e)
    {
    }

    private void LeftControllerEvents_GripPressed(object sender, ControllerInteractionEventArgs e)
    {
    }



    // Update is called once per frame
    void Update()
    {

    }
}

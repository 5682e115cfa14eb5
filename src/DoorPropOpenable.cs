/*
 * Swings one leaf of a paired door when used: if the paired leaf has not opened, this leaf marks
 * itself opened and turns its parent about Y toward a fixed angle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How do doors open on <see cref="Room"/> Prefabs.
/// Opens when used
/// </summary>
[Obsolete("Wird jetzt durch DoorPropRoomActivatorGeregelt")]
public class DoorPropOpenable : BaseInteract
{
    public DoorPropOpenable other;

    public bool leftSide;
    public bool opened;




    public override void OnUse()
    {
        base.OnUse();

        if (!other.opened)
        {
            opened = true;
            StartCoroutine(OpenDoor());
        }
    }

    private IEnumerator OpenDoor()
    {

        float goalRot = leftSide ? 255 : 105;

        // The left leaf first snaps to 359, so the lerp runs down to 255 rather than up from 0.
        if (leftSide)
            transform.parent.localRotation = Quaternion.Euler(0, 359, 0);

        float currentY = transform.parent.localEulerAngles.y;

        // Each frame closes a 2 × deltaTime share of the gap, about 3% at 60 fps, and it stops
        // within 3 degrees of the goal.
        while (Mathf.Abs(currentY - goalRot) > 3)
        {
            currentY = Mathf.Lerp(currentY, goalRot, Time.deltaTime * 2);
            transform.parent.localRotation = Quaternion.Euler(0, currentY, 0);

            yield return null;
        }

    }
}

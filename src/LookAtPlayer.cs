/*
 * When the target is within distanceToBeginLooking, eases rotation toward it each frame. The
 * target is customTarget, or else a point 0.1 below the headset. With clampRotation set, local
 * pitch is held to ±20 degrees, yaw to ±70 and roll to zero.
 */
using UnityEngine;

public class LookAtPlayer : MonoBehaviour
{
    public float distanceToBeginLooking;
    public bool clampRotation = true;
    public bool turnBodyWhenLookingToFar;
    public Transform customTarget;

    void Update()
    {
        if (GameHandler.instance.playerHeadset == null)
            return;

        Vector3 target;

        if (customTarget == null)
             target = GameHandler.instance.playerHeadset.position - new Vector3(0,0.1f,0);
        else
            target = customTarget.position;

        if (Vector3.Distance(transform.position, target) < distanceToBeginLooking)
        {
            Vector3 targetDir = target - transform.position;
            transform.rotation = SmoothLook(targetDir);

            float _x = transform.localEulerAngles.x;
            // Euler angles come back in 0 to 360, so values above 180 are mapped to negative
            // before clamping: 350 becomes -10, which lies inside the range.
            if (_x > 180)
                _x -= 360;

            float _y = transform.localEulerAngles.y;
            if (_y > 180)
                _y -= 360;

            if (clampRotation)
                transform.localEulerAngles = new Vector3(Mathf.Clamp(_x, -20, 20), Mathf.Clamp(_y, -70, 70), 0);
        }
    }

    public Quaternion SmoothLook(Vector3 newDirection)
    {
        // Moves a fraction of 4 times deltaTime each frame, about 0.067 at 60 fps, so the rotation
        // approaches the target without overshooting.
        return Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), 4f * Time.deltaTime);
    }
}

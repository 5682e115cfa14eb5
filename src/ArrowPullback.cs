/*
 * Lets a VR controller grab the bowstring and pull it back, turning the hand's position into a
 * pullback value that BowBase reads to animate, place and fire the arrow. Trigger events from both
 * controllers are subscribed in OnEnable. A press only counts while canGrab is set by a hand
 * inside the trigger volume, and a release only counts from the controller that started the draw.
 * Grabbed zeroes the spring and damper on the parent's ConfigurableJoint angular drives so the bow
 * can be aimed freely, and Released restores them and raises DEBUGTEST, the flag BowBase polls to
 * fire. While drawing, FixedUpdate measures the pull, steps sound and haptics, and turns the
 * parent away from the drawing hand.
 */
using UnityEngine;
using VRTK;

public class ArrowPullback : MonoBehaviour
{
    /// <summary>
    /// Upper clamp for currentPullback, in this object's local units.
    /// </summary>
    public float maxPullback = 0.45f;

    /// <summary>
    /// Pullback change needed before another draw sound and haptic pulse plays.
    /// </summary>
    public float distBetweenSounds = 0.1f;

    /// <summary>
    /// Set while a PlayerHands collider stays in the trigger; a trigger press is ignored without
    /// it.
    /// </summary>
    public bool canGrab;
    public bool isGrabbing;
    public VRTK_ControllerReference controllerReference;
    public Rigidbody rigidb;
    public Transform handle;
    /// <summary>
    /// Always within 0 to maxPullback; BowBase.ShootArrow resets it to 0 after each release.
    /// </summary>
    public float currentPullback;

    ConfigurableJoint _configJoint;
    /// <summary>
    /// Transform of the drawing hand; release handlers compare against it so the other hand cannot
    /// end the draw.
    /// </summary>
    Transform _currentControllerPos;
    BowBase _bowBase;
    /// <summary>
    /// Vector from the hand to the bow, not normalized, so its length also scales the shot speed in
    /// BowBase.ShootArrow.
    /// </summary>
    public Vector3 _arrowDirection;
    /// <summary>
    /// Raised by Released and cleared by BowBase.FixedUpdate right after it calls ShootArrow.
    /// </summary>
    public bool DEBUGTEST;

    float lastPullbackSoundPos;

    private void OnEnable()
    {
        _bowBase = transform.parent.GetComponent<BowBase>();

        // Every handler added here is removed in OnDisable, so re-enabling does not double them.
        GameHandler.instance.leftControllerEvents.TriggerPressed += LeftControllerEvents_TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed += RightControllerEvents_TriggerPressed;

        GameHandler.instance.leftControllerEvents.TriggerReleased += LeftControllerEvents_TriggerReleased;
        GameHandler.instance.rightControllerEvents.TriggerReleased += RightControllerEvents_TriggerReleased;       
    }


    private void OnDisable()
    {
        GameHandler.instance.leftControllerEvents.TriggerPressed -= LeftControllerEvents_TriggerPressed;
        GameHandler.instance.rightControllerEvents.TriggerPressed -= RightControllerEvents_TriggerPressed;

        GameHandler.instance.leftControllerEvents.TriggerReleased -= LeftControllerEvents_TriggerReleased;
        GameHandler.instance.rightControllerEvents.TriggerReleased -= RightControllerEvents_TriggerReleased;

        // Ends any draw in progress as if the trigger had been let go.
        Released();
    }

    private void RightControllerEvents_TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        // Only the hand that drew the string lets it go.
        if (e.controllerReference.actual.transform == _currentControllerPos)
            Released();
    }


    /// <summary>
    /// Clears the grab state first, so it holds even if the parent has no joint.
    /// </summary>
    public void Released()
    {
        DEBUGTEST = true;

        isGrabbing = false;
        canGrab = false;
        rigidb.useGravity = true;

        _configJoint = transform.parent.GetComponent<ConfigurableJoint>();

        if (_configJoint == null)
        {
            return;
        }
        JointDrive drive = _configJoint.angularXDrive;
        JointDrive drive2 = _configJoint.angularYZDrive;

        // Stiffens both angular drives again so the bow returns to its held pose once the string
        // is let go.
        drive.positionSpring = drive2.positionSpring = 2000;
        drive.positionDamper = drive2.positionDamper = 120;
        _configJoint.angularXDrive = drive;
        _configJoint.angularYZDrive = drive2;
    }

    private void LeftControllerEvents_TriggerReleased(object sender, ControllerInteractionEventArgs e)
    {
        if (e.controllerReference.actual.transform == _currentControllerPos)
            Released();
    }

    private void RightControllerEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {
        if (!canGrab)
        {
            return;
        }
        // Stored before the held-item checks, so a refused press still replaces the reference used
        // for haptics.
        controllerReference = e.controllerReference;

        if (controllerReference.hand == SDK_BaseController.ControllerHand.Left && 
            GameHandler.instance.itemInLeftController != null)
        {
            return;
        }
        if (controllerReference.hand == SDK_BaseController.ControllerHand.Right && 
            GameHandler.instance.itemInRightController != null)
        {
            return;
        }
        Grabbed();
        _currentControllerPos = e.controllerReference.actual.transform;
    }


    /// <summary>
    /// Unlike Released, this assumes the parent has a ConfigurableJoint.
    /// </summary>
    void Grabbed()
    {
        rigidb.useGravity = false;
        isGrabbing = true;

        _configJoint = transform.parent.GetComponent<ConfigurableJoint>();
        JointDrive drive = _configJoint.angularXDrive;
        JointDrive drive2 = _configJoint.angularYZDrive;

        drive.positionSpring = drive2.positionSpring = 0;
        drive.positionDamper = drive2.positionDamper = 0;
        _configJoint.angularXDrive = drive;
        _configJoint.angularYZDrive = drive2;
    }

    private void LeftControllerEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
    {       
        if (!canGrab)
        {
            return;
        }
        // As for the right hand: a left hand that already holds an item cannot draw the string.
        if (GameHandler.instance.itemInLeftController != null)
        {
            return;
        }
        
        Grabbed();

        controllerReference = e.controllerReference;
        _currentControllerPos = e.controllerReference.actual.transform;

    }


    void FixedUpdate()
    {
        if (canGrab)
        {
            if (_currentControllerPos != null)
            {
                if (isGrabbing)
                {
                    // Hand position in this object's local space, relative to its own local
                    // position; only z is used for the pull.
                    Vector3 tempPos = transform.InverseTransformPoint(_currentControllerPos.position) - transform.localPosition;

                    // Compares against the pull from the previous step: with a step of 0.1, a last
                    // sound at 0.1 and a pull of 0.25, it plays and records 0.25.
                    if (Mathf.Abs(currentPullback - lastPullbackSoundPos) > distBetweenSounds)
                    {
                        lastPullbackSoundPos = currentPullback;

                        // At the full 0.45 pull the volume is 1 and pitch 1.25 to 1.3; at zero
                        // pull the volume is 0.55 and pitch 0.8 to 0.85.
                        float _volume = 1 - (maxPullback - currentPullback);
                        float _minPitch = 0.8f + currentPullback;
                        float _maxPitch = 0.85f + currentPullback;

                        AudioManager.instance.PlayOneShotAt(transform.position, _volume, _minPitch, _maxPitch, _bowBase.audioDraw,
                            1, 12);

                        DoHapticPulse(currentPullback);
                    }

                    // Clamps -z + 0.25 into 0 to maxPullback: z = -0.1 gives 0.35, z = 0.3 gives
                    // 0, and z = -0.4 gives 0.65, capped to 0.45.
                    currentPullback = Mathf.Min(Mathf.Max((-(tempPos.z) + 0.25f), 0), maxPullback);




                    _arrowDirection = transform.parent.position - _currentControllerPos.position;

                    // Points the bow from the hand toward its body, with the up hint taken from
                    // the forward axis of the controller the bow references.
                    Quaternion _targetRotation = Quaternion.LookRotation(_arrowDirection, _bowBase.controllerReference.actual.transform.forward);
                    transform.parent.rotation = _targetRotation;
                }
               
            }       
        }
    }

    private void DoHapticPulse(float _str)
    {
        // Pulse strength equals the pullback, so it grows from 0 up to 0.45 as the string is
        // drawn.
        if(controllerReference != null)
        VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, _str, 0.07f, 0.01f);
    }

    private void OnTriggerStay(Collider other)
    {
        if (other.tag != "PlayerHands")
        {
            return;
        }
        canGrab = true;
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "PlayerHands")
        {
            return;
        }

        // A hand leaving the trigger mid-draw keeps canGrab set, because FixedUpdate only tracks
        // the pull while canGrab is true.
        if (isGrabbing)
        {
            return;
        }
        canGrab = false;
    }
}

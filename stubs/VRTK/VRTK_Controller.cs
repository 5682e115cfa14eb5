// Stand-in of VRTK (controllers: events, references, haptics). Written from what src/ calls; not VRTK's code.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public static class SDK_BaseController
    {
        public enum ControllerHand { None, Left, Right }

        public enum ControllerType { Undefined, SteamVR_ViveWand, SteamVR_OculusTouch, Oculus_OculusTouch }
    }

    public struct ControllerInteractionEventArgs
    {
        public VRTK_ControllerReference controllerReference;
    }

    public delegate void ControllerInteractionEventHandler(object sender, ControllerInteractionEventArgs e);

    /// <summary>
    /// One controller. The host sets hand, moves it and presses or releases its buttons, which raise the
    /// events with this controller's reference. The device measures its velocity over the last frame.
    /// </summary>
    public class VRTK_ControllerEvents : MonoBehaviour
    {
        public enum ButtonAlias { Undefined, TouchpadPress }

        public SDK_BaseController.ControllerHand hand;

        public event ControllerInteractionEventHandler ButtonTwoPressed;
        public event ControllerInteractionEventHandler TriggerPressed;
        public event ControllerInteractionEventHandler TriggerReleased;
        public event ControllerInteractionEventHandler GripPressed;
        public event ControllerInteractionEventHandler GripReleased;

        public void PressButtonTwo() { Raise(ButtonTwoPressed); }
        public void PressTrigger() { Raise(TriggerPressed); }
        public void ReleaseTrigger() { Raise(TriggerReleased); }
        public void PressGrip() { Raise(GripPressed); }
        public void ReleaseGrip() { Raise(GripReleased); }

        void Raise(ControllerInteractionEventHandler handler)
        {
            ControllerInteractionEventArgs e;
            e.controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject);
            handler?.Invoke(this, e);
        }

        internal VRTK_ControllerReference reference;
        internal Vector3 velocity;
        Vector3 _lastPosition;

        void Start()
        {
            _lastPosition = transform.position;
        }

        void Update()
        {
            velocity = (transform.position - _lastPosition) / Time.deltaTime;
            _lastPosition = transform.position;
        }
    }

    public class VRTK_ControllerReference
    {
        readonly VRTK_ControllerEvents _controller;

        VRTK_ControllerReference(VRTK_ControllerEvents controller)
        {
            _controller = controller;
        }

        public GameObject actual { get { return _controller.gameObject; } }
        public SDK_BaseController.ControllerHand hand { get { return _controller.hand; } }

        /// <summary>
        /// The reference of the controller that is the object or holds it somewhere above; null if none.
        /// </summary>
        public static VRTK_ControllerReference GetControllerReference(GameObject obj)
        {
            for (Transform t = obj != null ? obj.transform : null; t != null; t = t.parent)
            {
                VRTK_ControllerEvents controller = t.GetComponent<VRTK_ControllerEvents>();
                if (controller != null)
                {
                    if (controller.reference == null)
                    {
                        controller.reference = new VRTK_ControllerReference(controller);
                    }
                    return controller.reference;
                }
            }
            return null;
        }
    }

    /// <summary>
    /// The device keeps the strength of each controller's last pulse in lastPulse (by controller object).
    /// </summary>
    public static class VRTK_ControllerHaptics
    {
        public static readonly Dictionary<GameObject, float> lastPulse = new Dictionary<GameObject, float>();

        public static void TriggerHapticPulse(VRTK_ControllerReference controllerReference, float strength)
        {
            if (controllerReference != null)
            {
                lastPulse[controllerReference.actual] = strength;
            }
        }

        public static void TriggerHapticPulse(VRTK_ControllerReference controllerReference, float strength, float duration, float pulseInterval)
        {
            TriggerHapticPulse(controllerReference, strength);
        }
    }
}

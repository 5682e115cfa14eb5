// Stand-in of VRTK (interactable objects and grabbing). Written from what src/ calls; not VRTK's code.
using System.Collections.Generic;
using UnityEngine;

namespace VRTK
{
    public struct InteractableObjectEventArgs
    {
        public GameObject interactingObject;
    }

    public delegate void InteractableObjectEventHandler(object sender, InteractableObjectEventArgs e);

    /// <summary>
    /// An object the controllers touch, grab and use. The host calls Touch/Untouch, Grab/Ungrab and
    /// Use/Unuse with a controller GameObject; grab needs isGrabbable, use needs isUsable. Grabbing
    /// attaches the object to the controller as its child, snapped to it, with its Rigidbody kinematic,
    /// and each physics step brings it back to the controller's point (its turn is left free);
    /// releasing gives back its parent and Rigidbody state and throws it with the controller's velocity.
    /// </summary>
    public class VRTK_InteractableObject : MonoBehaviour
    {
        public bool isGrabbable;
        public bool isUsable;

        public event InteractableObjectEventHandler InteractableObjectTouched;
        public event InteractableObjectEventHandler InteractableObjectUntouched;
        public event InteractableObjectEventHandler InteractableObjectGrabbed;
        public event InteractableObjectEventHandler InteractableObjectUngrabbed;
        public event InteractableObjectEventHandler InteractableObjectUsed;
        public event InteractableObjectEventHandler InteractableObjectUnused;

        readonly List<GameObject> _touching = new List<GameObject>();
        GameObject _grabbing;
        GameObject _using;
        Transform _parentBeforeGrab;
        bool _kinematicBeforeGrab;

        public bool IsGrabbed(GameObject grabbedBy = null)
        {
            return _grabbing != null && (grabbedBy == null || _grabbing == grabbedBy);
        }

        public void Touch(GameObject controller)
        {
            if (!_touching.Contains(controller))
            {
                _touching.Add(controller);
                Raise(InteractableObjectTouched, controller);
            }
        }

        public void Untouch(GameObject controller)
        {
            if (_touching.Remove(controller))
            {
                Raise(InteractableObjectUntouched, controller);
            }
        }

        /// <summary>
        /// False if not grabbable or already held.
        /// </summary>
        public bool Grab(GameObject controller)
        {
            if (!isGrabbable || _grabbing != null)
            {
                return false;
            }
            _grabbing = controller;
            _parentBeforeGrab = transform.parent;
            transform.SetParent(controller.transform, true);
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            Rigidbody rb = GetComponent<Rigidbody>();
            if (rb != null)
            {
                _kinematicBeforeGrab = rb.isKinematic;
                rb.isKinematic = true;
            }
            Raise(InteractableObjectGrabbed, controller);
            return true;
        }

        void FixedUpdate()
        {
            if (_grabbing != null)
            {
                transform.position = _grabbing.transform.position;
            }
        }

        public void Ungrab(GameObject controller)
        {
            if (_grabbing != null && _grabbing == controller)
            {
                _grabbing = null;
                // A parent destroyed meanwhile (a room of the floor before) leaves it at the top.
                transform.SetParent(_parentBeforeGrab ? _parentBeforeGrab : null, true);
                Rigidbody rb = GetComponent<Rigidbody>();
                if (rb != null)
                {
                    rb.isKinematic = _kinematicBeforeGrab;
                    VRTK_ControllerEvents events = controller.GetComponentInParent<VRTK_ControllerEvents>();
                    rb.velocity = events != null ? events.velocity : Vector3.zero;
                }
                Raise(InteractableObjectUngrabbed, controller);
            }
        }

        /// <summary>
        /// False if not usable or already in use.
        /// </summary>
        public bool Use(GameObject controller)
        {
            if (!isUsable || _using != null)
            {
                return false;
            }
            _using = controller;
            Raise(InteractableObjectUsed, controller);
            return true;
        }

        public void Unuse(GameObject controller)
        {
            if (_using != null && _using == controller)
            {
                _using = null;
                Raise(InteractableObjectUnused, controller);
            }
        }

        void Raise(InteractableObjectEventHandler handler, GameObject controller)
        {
            InteractableObjectEventArgs e;
            e.interactingObject = controller;
            handler?.Invoke(this, e);
        }
    }

    /// <summary>
    /// Sits under a controller (its second child in this game) and grabs for it.
    /// </summary>
    public class VRTK_InteractGrab : MonoBehaviour
    {
        /// <summary>
        /// Grabs the first grabbable, unheld object with an enabled collider whose bounds hold the
        /// controller's position.
        /// </summary>
        public void AttemptGrab()
        {
            VRTK_ControllerReference controllerReference = VRTK_ControllerReference.GetControllerReference(gameObject);
            GameObject controller = controllerReference != null ? controllerReference.actual : gameObject;
            Vector3 position = controller.transform.position;
            foreach (VRTK_InteractableObject obj in FindObjectsOfType<VRTK_InteractableObject>())
            {
                if (!obj.isGrabbable || obj.IsGrabbed())
                {
                    continue;
                }
                foreach (Collider collider in obj.GetComponentsInChildren<Collider>())
                {
                    if (collider.enabled && collider.bounds.Contains(position) && obj.Grab(controller))
                    {
                        return;
                    }
                }
            }
        }
    }
}

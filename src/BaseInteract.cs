/*
 * Each enable looks up the VRTK_InteractableObject and subscribes its six events, and OnDisable
 * removes the same handlers. Touch, untouch, use and unuse go straight to the parameterless hooks.
 * Grab first stores the grabbing controller and records this object in GameHandler's slot for that
 * hand, and ungrab clears both before the hook runs. The stored controller is what the haptic
 * calls pass to GameHandler. DisableColliders and EnableColliders are a pair sharing two cached
 * arrays.
 */
using UnityEngine;
using VRTK;

/// <summary>
/// Base for everything the player can touch, grab and use. It forwards the events of the object's
/// VRTK_InteractableObject to overridable hooks and tells GameHandler which hand holds it.
/// </summary>
public class BaseInteract : MonoBehaviour
{
    public bool canBePutInInventory = true;
    /// <summary>
    /// Set from the grabbing object on grab and reset to null on ungrab, so it names a controller
    /// only while this object is held.
    /// </summary>
    public VRTK_ControllerReference controllerReference;

    protected VRTK_InteractableObject vrtkObj;

    /// <summary>
    /// Parallel arrays: _wasTrigger[i] holds the trigger state of _colliders[i]. A non-null
    /// _colliders means the colliders are currently switched to triggers.
    /// </summary>
    Collider[] _colliders;
    bool[] _wasTrigger;

    public virtual void OnEnable()
    {
        // Fetched again on each enable, so the events are always bound to the current component.
        vrtkObj = GetComponent<VRTK_InteractableObject>();
        vrtkObj.InteractableObjectTouched += OnTouch;
        vrtkObj.InteractableObjectUntouched += OnUntouch;
        vrtkObj.InteractableObjectGrabbed += OnGrab;
        vrtkObj.InteractableObjectUngrabbed += OnUngrab;
        vrtkObj.InteractableObjectUsed += VrtkObj_InteractableObjectUsed;
        vrtkObj.InteractableObjectUnused += VrtkObj_InteractableObjectUnused;
    }

    public virtual void OnDisable()
    {
        // Removes exactly the handlers OnEnable added, so a disable and re-enable leaves one
        // subscription of each.
        vrtkObj.InteractableObjectTouched -= OnTouch;
        vrtkObj.InteractableObjectUntouched -= OnUntouch;
        vrtkObj.InteractableObjectGrabbed -= OnGrab;
        vrtkObj.InteractableObjectUngrabbed -= OnUngrab;
        vrtkObj.InteractableObjectUsed -= VrtkObj_InteractableObjectUsed;
        vrtkObj.InteractableObjectUnused -= VrtkObj_InteractableObjectUnused;
    }

    public virtual void OnTouch(object sender, InteractableObjectEventArgs e)
    {
        OnTouch();
    }

    public virtual void OnUntouch(object sender, InteractableObjectEventArgs e)
    {
        OnUnTouch();
    }

    public virtual void OnGrab(object sender, InteractableObjectEventArgs e)
    {
        controllerReference = VRTK_ControllerReference.GetControllerReference(e.interactingObject);
        // A hand that is neither left nor right fills no slot, but OnGrab still runs.
        if (controllerReference.hand == SDK_BaseController.ControllerHand.Left)
        {
            GameHandler.instance.itemInLeftController = this;
        }
        else if (controllerReference.hand == SDK_BaseController.ControllerHand.Right)
        {
            GameHandler.instance.itemInRightController = this;
        }
        OnGrab();
    }

    public virtual void OnUngrab(object sender, InteractableObjectEventArgs e)
    {
        // The slots are checked separately, so each one pointing at this object is cleared.
        if (GameHandler.instance.itemInLeftController == this)
        {
            GameHandler.instance.itemInLeftController = null;
        }
        if (GameHandler.instance.itemInRightController == this)
        {
            GameHandler.instance.itemInRightController = null;
        }
        controllerReference = null;
        OnUngrab();
    }

    private void VrtkObj_InteractableObjectUsed(object sender, InteractableObjectEventArgs e)
    {
        OnUse();
    }

    private void VrtkObj_InteractableObjectUnused(object sender, InteractableObjectEventArgs e)
    {
        OnUnUse();
    }

    public virtual void OnTouch() { }
    public virtual void OnUnTouch() { }
    public virtual void OnGrab() { }
    public virtual void OnUngrab() { }
    public virtual void OnUse() { }
    public virtual void OnUnUse() { }
    public virtual void OnPutInSlot() { }
    public virtual void OnTakeFromSlot() { }

    /// <summary>
    /// While stored, all colliders become triggers so the item can still be touched and grabbed.
    /// EnableColliders gives each back the trigger state it had.
    /// </summary>
    public void DisableColliders()
    {
        // A second call before EnableColliders returns here; otherwise it would save the
        // all-trigger states and lose the originals.
        if (_colliders != null)
            return;

        // Only the colliders present now are stored and restored later.
        _colliders = GetComponentsInChildren<Collider>();
        _wasTrigger = new bool[_colliders.Length];
        for (int i = 0; i < _colliders.Length; i++)
        {
            _wasTrigger[i] = _colliders[i].isTrigger;
            _colliders[i].isTrigger = true;
        }
    }

    public void EnableColliders()
    {
        if (_colliders == null)
            return;

        for (int i = 0; i < _colliders.Length; i++)
        {
            // Skips a collider destroyed while stored.
            if (_colliders[i])
                _colliders[i].isTrigger = _wasTrigger[i];
        }
        // Clearing the cache lets the next DisableColliders collect the colliders again.
        _colliders = null;
    }

    /// <summary>
    /// Pulses the controller holding this object; nothing happens while it is not held.
    /// </summary>
    public virtual void DoHapticPulse()
    {
        GameHandler.instance.DoHapticPulse(controllerReference);
    }

    public void DoHapticPulseTick(float strength)
    {
        GameHandler.instance.DoHapticPulseTick(controllerReference, strength);
    }
}

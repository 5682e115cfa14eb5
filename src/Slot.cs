/*
 * Inventory slot that stores an item released while it is held inside the slot's trigger. Entering
 * with a grabbed item lights the slot and subscribes to that item's release, and leaving again
 * undoes both. On release, the slot disables the item's colliders, enables or adds a
 * RotateInInventory pointed at this slot, and records the item. That component clears the record
 * again when the item is grabbed. OnOpen and OnClose unparent and reparent the stored item.
 */
using UnityEngine;
using VRTK;

public class Slot : MonoBehaviour
{
    public Color highlightColor;
    public int slotID;

    MeshRenderer _meshRend;
    /// <summary>
    /// Set when an item is stored and cleared by RotateInInventory on a grab. ClearSlot destroys
    /// the object but leaves the field to Unity's null check.
    /// </summary>
    [HideInInspector] public GameObject objInSlot;
    bool _exclusiveEventLock;

    // Use this for initialization
    void Start()
    {
        _meshRend = GetComponent<MeshRenderer>();
    }

    public void ClearSlot()
    {
        Destroy(objInSlot);
    }

    private void OnTriggerEnter(Collider other)
    {
        var interactObj = other.GetComponent<VRTK_InteractableObject>();
        if (interactObj)
        {
            if (objInSlot)
                return;

            // Only a held item counts, so loose objects passing through neither light the slot nor
            // subscribe.
            if (!interactObj.IsGrabbed(null))
                return;

            interactObj.InteractableObjectUngrabbed += Interactobj_InteractableObjectUngrabbed;

            print("TRIGGER ENTER");

            _meshRend.material.SetColor("_EmissionColor", highlightColor);
        }

    }

    private void Interactobj_InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
    {
        print("UNGRABBED");
        // Any release ends the hover that added this listener, whether or not the item is stored.
        (sender as VRTK_InteractableObject).InteractableObjectUngrabbed -= Interactobj_InteractableObjectUngrabbed;
        if (!gameObject.activeInHierarchy)
            return;

        // Another item may have been stored since this one entered, and the first release to get
        // here wins.
        if (objInSlot != null)
            return;

        Rigidbody rb = (sender as VRTK_InteractableObject).GetComponent<Rigidbody>();
        BaseInteract baseInteract = rb.GetComponent<BaseInteract>();

        if (!baseInteract.canBePutInInventory)
            return;

        RotateInInventory rii = rb.GetComponent<RotateInInventory>();
        // An enabled RotateInInventory means the item already sits in a slot, so only this slot's
        // highlight is reset.
        if (rii != null && rii.enabled)
        {
            _meshRend.material.SetColor("_EmissionColor", Color.black);
            return;
        }

        if (rii)
            rii.enabled = true;
        else
            rii = rb.gameObject.AddComponent<RotateInInventory>();

        rii.slot = this;

        baseInteract.DisableColliders();
        baseInteract.OnPutInSlot();

        _meshRend.material.SetColor("_EmissionColor", Color.black);
        objInSlot = rb.gameObject;
    }

    public GameObject GetObjectInSlot()
    {
        // This reads the hierarchy rather than objInSlot, so it returns something only while an
        // object is parented here, such as after OnClose.
        if (transform.childCount == 0)
        {
            return null;
        }

        return transform.GetChild(0).gameObject;
    }

    public void OnClose()
    {
        Debug.Log("GUCCI");
        if (objInSlot)
        {
            // Passing true keeps the item's world position as it joins the slot's hierarchy.
            objInSlot.transform.SetParent(transform, true);
        }
    }

    public void OnOpen()
    {
        if (objInSlot)
        {
            objInSlot.transform.parent = null;
        }
    }

    public void SetBaseInteract(bool _v)
    {
        if (objInSlot != null)
        {
            objInSlot.GetComponentInChildren<BaseInteract>().enabled = _v;
        }
    }

    private void FixedUpdate()
    {
        // Pins the first child to the slot's origin on every physics step while an item is stored.
        if (transform.childCount > 0 && objInSlot != null)
        {
            transform.GetChild(0).transform.localPosition = Vector3.zero;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        var interactObj = other.GetComponent<VRTK_InteractableObject>();
        if (interactObj)
        {
            if (objInSlot)
                return;

            if (!interactObj.IsGrabbed(null))
                return;

            _meshRend.material.SetColor("_EmissionColor", Color.black);
            interactObj.InteractableObjectUngrabbed -= Interactobj_InteractableObjectUngrabbed;

            print("TRIGGER EXIT");
        }
    }
}

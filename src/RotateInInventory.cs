/*
 * Spins an item while it sits in a slot and holds it above the slot by its mesh's depth below the
 * pivot. Start measures that offset and subscribes to the grab event. A grab disables this
 * component, restores the item's colliders and frees the slot. Update zeroes velocity every frame
 * so physics cannot move the item.
 */
using UnityEngine;
using VRTK;

public class RotateInInventory : MonoBehaviour
{
    /// <summary>
    /// Degrees per second about each axis, so the default turns 90 degrees a second around y.
    /// </summary>
    public Vector3 rotateDir = new Vector3(0, 90, 0);
    public bool calcOffsetAutomatically = true;
    public Slot slot;
    public float inventoryOffset;

    private Rigidbody _rb;
    private Vector3 _startRot;
    private BaseInteract _bi;


    // Use this for initialization
    void Start()
    {
        _rb = GetComponent<Rigidbody>();
        _bi = GetComponent<BaseInteract>();

        if (calcOffsetAutomatically)
            CalcInventoryOffset();

        var io = GetComponent<VRTK_InteractableObject>();
        if (io)
            io.InteractableObjectGrabbed += _interObj_InteractableObjectGrabbed;
    }

    void CalcInventoryOffset()
    {
        Mesh mesh = null;

        // Swords keep their mesh on the first child and other items keep it on this object. If
        // neither has one, the offset keeps its Inspector value.
        if (_bi is SwordBase)
        {
            mesh = transform.GetChild(0).GetComponent<MeshFilter>().sharedMesh;
        }
        else if (transform.GetComponent<MeshFilter>() != null)
        {
            mesh = transform.GetComponent<MeshFilter>().sharedMesh;
        }

        if (mesh == null)
        {
            return;
        }

        float lowestPoint = float.MaxValue;

        foreach (var item in mesh.vertices)
        {
            lowestPoint = Mathf.Min(lowestPoint, item.y);
        }

        // For example, a mesh whose lowest vertex is at y -0.2 gives an offset of 0.2, which lifts
        // its bottom to the slot's height.
        inventoryOffset = -lowestPoint;
    }

    private void _interObj_InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
    {
        enabled = false;

        _bi.OnTakeFromSlot();
        _bi.EnableColliders();

        if (slot)
        {
            slot.objInSlot = null;
            slot = null;
        }
    }

    // Update is called once per frame
    void Update()
    {
        transform.rotation = Quaternion.Euler(_startRot.x + (rotateDir.x * Time.deltaTime), _startRot.y + (rotateDir.y * Time.deltaTime), _startRot.z + (rotateDir.z * Time.deltaTime));
        _startRot = transform.eulerAngles;

        if (slot != null)
            transform.position = slot.transform.position + new Vector3(0, inventoryOffset, 0);

        _rb.velocity = Vector3.zero;
    }
}

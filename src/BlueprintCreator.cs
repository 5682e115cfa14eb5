/*
 * Builds a lightweight blueprint room from a full reference room, and later swaps the blueprint
 * back for a copy of that room. CreateBlueprint copies the reference box collider's size and
 * spawns one door marker per reference door. Each marker sits at the same local offset, shifted by
 * the collider's horizontal centre. It then flattens a visual cube to the footprint and sizes a
 * sphere collider around the box. ExchangeBlueprintForOriginal instantiates the reference room
 * with the blueprint's rotation and moves it back by that centre offset, turned to match. It then
 * recomputes door directions, builds room components and destroys the blueprint. The reference
 * stored by the first step is the room the second step instantiates.
 */
using UnityEngine;

public class BlueprintCreator : MonoBehaviour
{

    public Room reference;
    public GameObject doorPosPrefab;
    public GameObject visualCube;
    /// <summary>
    /// Added to half the box diagonal to get the sphere collider radius, giving extra room around
    /// the blueprint.
    /// </summary>
    public float extraRadius = 4;

    [Header("Debug Variables")]
    public Vector3 _center;

    [ContextMenu("Create Blueprint")]
    public void CreateBlprint()
    {
        CreateBlueprint(null);
    }

    public void CreateBlueprint(GameObject _ref)
    {
        // A null argument keeps the reference assigned in the Inspector, which is the path the
        // context-menu entry takes.
        if(_ref != null)
        {
            reference = _ref.GetComponent<Room>();
        }

        Room room = GetComponent<Room>();
        // One Door slot per reference door, filled by the loop below at the same index.
        room.doors = new Door[reference.doors.Length];
        BoxCollider referenceCollider = reference.GetComponent<BoxCollider>();
        GetComponent<BoxCollider>().size = referenceCollider.size;
        _center = referenceCollider.center;
        _center.y = 0;
        for (int i = 0; i < reference.doors.Length; i++)
        {
            GameObject create = Instantiate(doorPosPrefab, transform, true);
            // Example: a reference door at local (5, 1, 3) with a box centre of (2, 4, 1) gives
            // _center (2, 0, 1), so the marker goes to (3, 1, 2) and keeps its height.
            create.transform.localPosition = reference.doors[i].transform.localPosition - _center;
            room.doors[i] = create.GetComponent<Door>();
            room.doors[i].orientation = reference.doors[i].orientation;
        }

        visualCube.transform.localScale = referenceCollider.size;
        // Keeps the footprint from the collider size but flattens the cube to 0.1 high.
        visualCube.transform.localScale = new Vector3(visualCube.transform.localScale.x, 0.1f, visualCube.transform.localScale.z);

        Bounds colliderBounds = GetComponent<BoxCollider>().bounds;
        // The bounds are in world space, so the radius follows the placed box. Example: a 4 x 2 x
        // 4 box has a diagonal of 6, so the radius is 3 + 4 = 7 with the default extraRadius.
        GetComponent<SphereCollider>().radius = Vector3.Distance(colliderBounds.min, colliderBounds.max) * 0.5f + extraRadius;
    }

    [ContextMenu("Exchange for Original")]
    public void ExchangeBlueprintForOriginal()
    {
        
        // Spawned as a sibling of the blueprint, keeping the prefab's world placement until the
        // lines below set it.
        GameObject g = Instantiate(reference.gameObject, transform.parent, true);
        _center = reference.GetComponent<BoxCollider>().center;
        _center.y = 0;

        Room room = GetComponent<Room>();
        // Rotates the centre offset by spawnedRotation quarter turns so it matches the rotated
        // blueprint.
        if (room.spawnedRotation == 1)
        {
            // Example for one quarter turn: a centre of (2, 0, 1) becomes (1, 0, -2).
            float oldZ = _center.z;
            _center.z = -_center.x;
            _center.x = oldZ;
        }
        else if (room.spawnedRotation == 2)
        {
            _center *= -1;
        }
        else if (room.spawnedRotation == 3)
        {
            float oldZ = _center.z;
            _center.z = _center.x;
            _center.x = -oldZ;
        }

        g.transform.rotation = transform.rotation;
        // Subtracting the rotated offset undoes the centring applied to the door markers in
        // CreateBlueprint.
        g.transform.position = transform.position - _center;
        Room exchangeRoom = g.GetComponent<Room>();

        foreach (Door t in exchangeRoom.doors)
        {
            // Door directions are computed from the new room's world bounds, so this must run
            // after its rotation and position are set.
            t.CalcDirection(exchangeRoom.GetComponent<BoxCollider>().bounds);
        }

        ComponentGenerator compGen = g.GetComponent<ComponentGenerator>();

        if(compGen)
        {
            compGen.CreateRoomComponent();
        }


        // DestroyImmediate removes the blueprint at once, which also works when the exchange is
        // run from the editor context menu.
        DestroyImmediate(gameObject);
    }
}

/*
 * Works out which side of a room box a door marker is on and whether another box lies beyond it.
 * CalcDirection takes a point one unit inward and 0.5 up for each side, in the order north, south,
 * west, east. It keeps the first side whose point falls inside the box shrunk by 0.25 and leaves
 * orientation unchanged when none does. CheckForCloseWall tests the point one unit outward and 0.5
 * up against every given component box. A hit destroys this marker, while no hit shows the
 * optional wall object, turned to that side.
 */
using UnityEngine;

public class Door : MonoBehaviour
{
    public DOORTYPES doortype;

    // DO NOT SET, Automatically assigned in CalcDirection
    // Defines the direction of the door in the sense of e.g.
    // where the box bounds are.

    // WatSouth     - WEST     -   print normal
    // EastNorth    - NORTH    -   print rotated 90°

    public DOORDIRECTION orientation;

    public GameObject noCorridorWallObj;

    private bool _hasConnection;

    public void CalcDirection(Bounds b)
    {
        // _last_ check which wall we are on so that
        // we can correctly instantiate the door frame (the 2 parts with side walls)
        Bounds bc = new Bounds(b.center, b.size);
        // Size shrinks by 0.25, or 0.125 per face. For a box centred at 0 with size 8, a door at x
        // = 4 tests (3, 0.5, 0), which is inside, so it is NORTH.
        bc.Expand(-0.25f);

        Vector3 offsetNorth = new Vector3(1, -0.5f, 0);
        Vector3 offsetSouth = new Vector3(-1, -0.5f, 0);
        Vector3 offsetWest = new Vector3(0, -0.5f, 1);
        Vector3 offsetEast = new Vector3(0, -0.5f, -1);

        Vector3 d = this.transform.position; 
        if (bc.Contains(d - offsetNorth)) {
            orientation = DOORDIRECTION.NORTH;
        } else if (bc.Contains(d - offsetSouth)) {
            orientation = DOORDIRECTION.SOUTH;
        } else if (bc.Contains(d - offsetWest)) {
            orientation = DOORDIRECTION.WEST;
        } else if (bc.Contains(d - offsetEast)) {
            orientation = DOORDIRECTION.EAST;
        }
    }

    public void CheckForCloseWall(GameObject[] _allComponents)
    {
        Vector3 offset = new Vector3(0, 0.5f, 0);
        // The flag stays true only if no component box contains the outward point.
        _hasConnection = true;
        switch (orientation)
        {
            case DOORDIRECTION.NORTH: 
                offset.x = 1;
                break;
            case DOORDIRECTION.SOUTH:
                offset.x = -1;
                break;
            case DOORDIRECTION.WEST:
                offset.z = 1;
                break;
            case DOORDIRECTION.EAST:
                offset.z = -1;
                break;
        }

        foreach (GameObject c in _allComponents)
        {
            if (c.GetComponent<BoxCollider>()) {
                if (c.GetComponent<BoxCollider>().bounds.Contains(transform.position + offset)) {
                    _hasConnection = false;
                    break;
                }
            }
        }

        if (_hasConnection && noCorridorWallObj != null) {
            noCorridorWallObj.SetActive(true);
            switch (orientation) {
                case DOORDIRECTION.EAST:
                    noCorridorWallObj.transform.rotation = Quaternion.identity;
                    break;
                case DOORDIRECTION.NORTH:
                    noCorridorWallObj.transform.rotation = Quaternion.Euler(0, -90, 0);
                    break;
                case DOORDIRECTION.SOUTH:
                    noCorridorWallObj.transform.rotation = Quaternion.Euler(0, 90, 0);
                    break;
                case DOORDIRECTION.WEST:
                    noCorridorWallObj.transform.rotation = Quaternion.Euler(0, 180, 0);
                    break;
            }
        } else if (!_hasConnection) {
            // The marker destroys itself immediately, so later code must not use this Door.
            DestroyImmediate(gameObject);
        }
    }
}

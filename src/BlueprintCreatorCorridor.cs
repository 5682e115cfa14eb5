/*
 * Replaces a placeholder corridor piece with a real corridor prefab chosen by which sides it
 * connects to. ExchangeBlueprintForOriginal first checks the four grid neighbours 4 units away in
 * the dictionary of pieces already placed. It then marks the side of any door of this piece's Room
 * that lies within 0.5 of a door of a room returned by Util.GetAllRooms, counting each side at
 * most once. The number and set of connected sides pick a straight, turn, three-way or four-way
 * array and a Y rotation. GetRand draws an entry from that array, which is spawned in the
 * placeholder's place before the placeholder is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class BlueprintCreatorCorridor : MonoBehaviour
{
    public GameObject[] straights;
    public GameObject[] turns;
    public GameObject[] split3Ways;
    public GameObject[] noBorder4Ways;

    [ContextMenu("Exchange")]
    public void ExchangeBlueprintForOriginal(Dictionary<Vector3Int, GameObject> _alreadyAdded)
    {
        Room thisRoom = GetComponent<Room>();

        int connections = 0;
        bool northConnected = false;
        bool southConnected = false;
        bool eastConnected = false;
        bool westConnected = false;

        // The keys must use the same truncation toward zero: a position x of 7.9 becomes 7, and
        // -7.9 becomes -7.
        Vector3Int myPos = new Vector3Int((int)transform.position.x,
            (int)transform.position.y,
            (int)transform.position.z);

        // Naming used throughout: +x is north, -x south, +z west and -z east, matching the door
        // offsets in Door.
        if (_alreadyAdded.ContainsKey(myPos + new Vector3Int(4, 0, 0))) {
            connections++;
            northConnected = true;
        }
        if (_alreadyAdded.ContainsKey(myPos + new Vector3Int(-4, 0, 0))) {
            connections++;
            southConnected = true;
        }
        if (_alreadyAdded.ContainsKey(myPos + new Vector3Int(0, 0, 4))) {
            connections++;
            westConnected = true;
        }
        if (_alreadyAdded.ContainsKey(myPos + new Vector3Int(0, 0, -4))) {
            connections++;
            eastConnected = true;
        }

        GameObject[] allOtherRooms = Util.GetAllRooms();
        foreach (GameObject r in allOtherRooms) {
            BoxCollider c = r.GetComponent<BoxCollider>();
            Bounds b = c.bounds;

            // A door of this piece within 0.5 of a door of another room connects that door's side,
            // counted once even if the grid or another door already connected it.
            foreach (Door thisDoor in thisRoom.doors) {
                foreach (Door thatDoor in r.GetComponent<Room>().doors) { 
                    if (Vector3.Distance(thisDoor.transform.position, thatDoor.transform.position) < 0.5f) {
                        // this also works for corners and 3 doors since it is mostly (except in the corners) equal 
                        if (thisDoor.orientation == DOORDIRECTION.NORTH && !northConnected) {
                            connections++;
                            northConnected = true;
                        }

                        if (thisDoor.orientation == DOORDIRECTION.SOUTH && !southConnected) {
                            connections++;
                            southConnected = true;
                        }

                        if (thisDoor.orientation == DOORDIRECTION.WEST && !westConnected) {
                            connections++;
                            westConnected = true;
                        }

                        if (thisDoor.orientation == DOORDIRECTION.EAST && !eastConnected) {
                            connections++;
                            eastConnected = true;
                        }
                    }
                }
            }
        }

        GameObject toSpawn = null;
        float rotation = 0;
        // With exactly two sides, the six pairs cover every case, and with three, the four triples
        // do. For example, north and west give a turn at 90 degrees. Zero or one connection leaves
        // toSpawn null and goes to the error branch.
        if (connections == 2) {
            if (northConnected && southConnected) {
                toSpawn = GetRand(straights);
                rotation = 90;
            }
            else if (eastConnected && westConnected) {
                toSpawn = GetRand(straights);
                rotation = 0;
            }
            else if (southConnected && eastConnected) {
                toSpawn = GetRand(turns);
                rotation = -90;
            }
            else if (southConnected && westConnected) {
                toSpawn = GetRand(turns);
                rotation = 0;
            }
            else if (northConnected && westConnected) {
                toSpawn = GetRand(turns);
                rotation = 90;
            }
            else if (northConnected && eastConnected) {
                toSpawn = GetRand(turns);
                rotation = 180;
            }
        } else if (connections == 3) {
            if (northConnected && southConnected && eastConnected) {
                toSpawn = GetRand(split3Ways);
                rotation = 180;
            } else if (northConnected && southConnected && westConnected) {
                toSpawn = GetRand(split3Ways);
                rotation = 0;
            } else if (westConnected && southConnected && eastConnected) {
                toSpawn = GetRand(split3Ways);
                rotation = -90;
            } else if (northConnected && westConnected && eastConnected) {
                toSpawn = GetRand(split3Ways);
                rotation = 90;
            }
        } else if (connections == 4) {
            toSpawn = GetRand(noBorder4Ways);
            rotation = 0;
        }

        if (toSpawn != null) {
            // The piece is placed under the placeholder's parent, then given the placeholder's
            // world position and an absolute Y rotation, so the parent's rotation does not add to
            // it.
            GameObject newRoomA = Instantiate(toSpawn, transform.parent, true);
            newRoomA.transform.position = transform.position;
            newRoomA.transform.rotation = Quaternion.Euler(0, rotation, 0);
            RoomComponent a = newRoomA.transform.GetComponent<RoomComponent>();
            if (a != null) {
                a.ApplyComponentOptions();
            }

            // DestroyImmediate also works outside play mode, and this object and component no
            // longer exist after this line.
            DestroyImmediate(gameObject);
        } else {
            Debug.LogError("Could not find Blueprint object for " + name);
        }
    }

    /// <summary>
    /// Picks a random entry and returns it only when Util.IsValid accepts its RoomComponent
    /// probability, otherwise draws again recursively. Every entry needs a RoomComponent, and an
    /// empty array makes the indexing throw.
    /// </summary>
    private GameObject GetRand(GameObject[] _list)
    {
        RoomComponent r = _list[Random.Range(0, _list.Length)].GetComponent<RoomComponent>();
        if (Util.IsValid(r.probability))
        {
            return r.gameObject;
        }
        else
        {
            return GetRand(_list);
        }
    }
}

/*
 * Sets a door in the level open or closed and aligns it to its door marker when spawned.
 * OnSpawnFromGenerator keeps the rotation if any active DoorMarker within 0.1 faces north or
 * south, and otherwise turns it 90 degrees about Y. CloseDoor and OpenDoor set the mesh,
 * activator, door object, blocking collider and extra objects to opposite states.
 */
using UnityEngine;
using UnityEngine.AI;

public class DoorIngameObj : MonoBehaviour
{
    public DOORTYPES doortype;

    public Mesh closedMesh;
    public Mesh openedMesh;
    public GameObject doorObj;
    public DoorPropRoomActivator doorActivator;
    public Collider closedCollider;
    public MeshFilter meshFilter;

    [Header("SetActiveOnClose")]
    public GameObject[] setActiveOnClose;

    public void OnSpawnFromGenerator()
    {
        GameObject[] doorMarkers = GameObject.FindGameObjectsWithTag("DoorMarker");

        bool orientationToWest = false;
        foreach (GameObject d in doorMarkers) {
            if (Vector3.Distance(transform.position, d.transform.position) < 0.1f) {
                DOORDIRECTION o = d.GetComponent<Door>().orientation;
                if (o == DOORDIRECTION.NORTH || o == DOORDIRECTION.SOUTH) {
                    orientationToWest = true;
                    break;
                }
            }
        }

        if (!orientationToWest) {
            transform.Rotate(0, 90, 0);
        }
    }

    public void CloseDoor()
    {
        meshFilter.sharedMesh = closedMesh;
        doorActivator.enabled = false;
        doorObj.SetActive(false);
        closedCollider.enabled = true;

        foreach (GameObject g in setActiveOnClose) {
            g.SetActive(true);
        }
    }

    public void OpenDoor() {
        meshFilter.sharedMesh = openedMesh;
        doorActivator.enabled = true;
        doorObj.SetActive(true);
        closedCollider.enabled = false;

        foreach (GameObject g in setActiveOnClose) {
            g.SetActive(false);
        }
    }
}

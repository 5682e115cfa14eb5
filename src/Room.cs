using System.Collections.Generic;
using System.Linq;
using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

[ExecuteInEditMode]
public class Room : MonoBehaviour {

    [Header("Room Settings")]
    // For secret room propability also
    [Range(0,1)]
    public float roomProbability;

    public const int ROOM_WURST = 0; // with Gold/Key/NPC/potion/enemyies

    public const int ROOM_DRANPAPP = 1;// dranapp 1 or 2

    public const int ROOM_SHOP = 2; // // shop with like 5 Items and Runes

    public const int ROOM_BOSS = 3; // boss

    public const int ROOM_SECRET = 4;

    public const int ROOM_START = 5; // starting room

    public const int ROOM_ITEM = 6; // only Items, +extra rune and +

    public const int ROOM_SEMIBOSS = 7; // elite enemies inside with an "open" chest without open function

    public const int ROOM_UNLOCK = 8; // npc inside

    public int gameProgressRequirement;
    public int floorProgressRequirement;

    public Door[] doors;

    public bool isStartRoom;

    // This is also the maximum amount possible, when the other spawn positions are removed
    public int amountOfEnemies;

    [Header("Debug Infos")]
    public int spawnedType;
    public WorldGeneratorRule.WorldGenRule spawnedFromRule;
    public int spawnedRotation;

    [System.ObsoleteAttribute]
    public class EnemyInformation {
        public Vector3 pos;
        public GameObject enemy;
    }

    [System.ObsoleteAttribute]
    public List<EnemyInformation> enemiesToSpawnOnClose;

    public List<DoorPropRoomActivator> connectedDoorPropRoomActivators;

    private void Awake()
    {
        connectedDoorPropRoomActivators = new List<DoorPropRoomActivator>();
        enemiesToSpawnOnClose = new List<EnemyInformation>();
    }

    // Start is called before the first frame update
    public void Start()
    {

    }

    public void RemoveTooManySpawnPositions()
    {
        EnemySpawnPosition[] espos = GetComponentsInChildren<EnemySpawnPosition>();
        Util.Shuffle(new System.Random(), espos);
        if (espos.Length <= amountOfEnemies) {
            return;
        }

        for (int i = amountOfEnemies; i < espos.Length; i++) {
            DestroyImmediate(espos[i].gameObject);
        }
    }

    public void ForceCloseAllDoors()
    {
        foreach (DoorPropRoomActivator dr in connectedDoorPropRoomActivators) {
            dr.ForceClose();
        }
    }

    public void ForceOpenAllDoors()
    {
        foreach (DoorPropRoomActivator dr in connectedDoorPropRoomActivators)
        {
            dr.ForceOpen();
        }
    }

    private void OnDrawGizmos()
    {
        switch (spawnedType) {
            case ROOM_WURST:
                Gizmos.color = Color.black;
                break;
            case ROOM_DRANPAPP:
                Gizmos.color = Color.gray;
                break;
            case ROOM_BOSS:
                Gizmos.color = Color.red;
                break;
            case ROOM_ITEM:
                Gizmos.color = Color.yellow;
                break;
            case ROOM_SHOP:
                Gizmos.color = Color.magenta;
                break;
            case ROOM_SEMIBOSS:
                Gizmos.color = Color.green;
                break;
            case ROOM_START:
                Gizmos.color = Color.blue;
                break;
            case ROOM_SECRET:
                Gizmos.color = Color.magenta;
                break;
            case ROOM_UNLOCK:
                Gizmos.color = Color.cyan;
                break;
        }

        // Not done in Editor since needs to be changed in play mode
        BoxCollider b = GetComponent<BoxCollider>();
        if (b) {
            Gizmos.DrawWireCube(b.bounds.center, b.bounds.size);
        }
    }

    public bool IsValid()
    {
        if (GameHandler.instance.playerLiving.globalProgress < this.gameProgressRequirement) {
            return false;
        }
        return Random.Range(0.0f, 1.0f) <= this.roomProbability;
    }

    private int CalcTimesToRotate(Door d1, Door d2)
    {
        return (int)(d1.orientation) - (int)(d2.orientation) + 2;
    }

    public void CalculateSize()
    {
        List<Vector3> verts = new List<Vector3>();
        foreach(Transform t in GetComponentsInChildren<Transform>()) {
            if (t.GetComponent<MeshFilter>()) {
                Matrix4x4 localToWorld = t.localToWorldMatrix;
                try {
                    foreach(Vector3 v in t.GetComponent<MeshFilter>().sharedMesh.vertices) {
                        verts.Add(localToWorld.MultiplyPoint3x4(v));
                    }
                } catch (System.Exception) {
                    
                }
            }
        }

        float minX = int.MaxValue;
        float maxX = int.MinValue;

        float minZ = int.MaxValue;
        float maxZ = int.MinValue;

        float minY = int.MaxValue;
        float maxY = int.MinValue;

        foreach (Vector3 v in verts) {
            minX = Mathf.Min(minX, v.x);
            maxX = Mathf.Max(maxX, v.x);

            minZ = Mathf.Min(minZ, v.z);
            maxZ = Mathf.Max(maxZ, v.z);

            minY = Mathf.Min(minY, v.y);
            maxY = Mathf.Max(maxY, v.y);
        }

        Bounds b = new Bounds(transform.position, Vector3.one);
        b.Encapsulate(new Vector3(minX, minY, minZ));
        b.Encapsulate(new Vector3(maxX, maxY, maxZ));
        b.center += new Vector3(0, 0.5f, 0);

        GetComponent<BoxCollider>().center = b.center + new Vector3((maxX - minX) / 2.0f, (maxY - minY) / 2.0f, (maxZ - minZ) / 2.0f) - (b.extents + transform.position);
        GetComponent<BoxCollider>().size = b.size;
    }
}

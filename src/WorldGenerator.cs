/*
 * Builds a dungeon in one pass: GenerateWorld spawns a start room and randomly chosen room
 * blueprints near the origin, lets physics spread them apart, snaps them to a 4-unit grid, then
 * links their centres with a Delaunay triangulation reduced by Prim's algorithm to a spanning tree
 * plus some extra edges. Each link is routed through an int grid (_map) by a breadth-first search
 * between the closest pair of doors, and the routed cells are stamped as wide or narrow corridors,
 * with some straight cells turned into secret or trap pieces. The blueprints are then swapped for
 * real prefabs, torches are thinned, door walls are checked and a NavMesh is built. _map, _mesh,
 * _minSpanTree and the min/max bounds are shared by the helpers and the gizmo drawing, and the
 * previous world is cleared by ResetValues at the start of every run.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TriangleNet;
using TriangleNet.Meshing;
using TriangleNet.Geometry;
using PrimAlgorithm;
using UnityEngine.AI;
using System;
using GraphController = PrimAlgorithm.GraphController;

[ExecuteInEditMode]
public class WorldGenerator : MonoBehaviour
{

    [Header("Configuration")]
    public GameObject blueprintCreator;

    public GameObject startRoom;

    [Header("Room List Infos")]
    public RoomInfo[] roomInfos;
    /// <summary>
    /// Upper limit on corridor cells turned into secret spawns; fewer are placed when fewer
    /// straight corridor cells qualify.
    /// </summary>
    public int maxSecretAreas;
    public int maxCorridorTrapAreas;

    [Header("Blueprints")]
    public GameObject corridor3Blueprint;
    public GameObject corridor3BlueprintSecret;
    public GameObject corridor3BlueprintTrap;
    public GameObject corridor2Blueprint;

    [Header("Editor Configuration")]
    public bool showGenerationGraphInfos;

    [Header("Generation Details Base")]
    [Range(0, 1)]
    public float percToAddBackFromDelauney = 0.1f;
    public float minDistanceBetweenTorches = 8;
    [Range(0, 3)]
    public float densityMayDeleteMultiplier = 1f;
    [Range(0, 1)]
    public float wideCorridorProbability = 0.5f;

    [Header("Runtime Variables")]
    public Room currentStartRoom;
    public int currentItemRooms;
    public int currentShopRooms;
    public int currentSemiBossRooms;

    /// <summary>
    /// Triangulation of the room centres; kept after generation so OnDrawGizmos can draw its edges.
    /// </summary>
    private TriangleNet.Mesh _mesh;
    /// <summary>
    /// Each entry is a pair of indices into roomList (and into _mesh.vertices): the Prim tree edges
    /// followed by the extra Delaunay edges added back.
    /// </summary>
    private List<int[]> _minSpanTree;

    /// <summary>
    /// Maps the rounded world position of each spawned corridor piece to its object, so corridor
    /// blueprints can look up their neighbours when replaced.
    /// </summary>
    private Dictionary<Vector3Int, GameObject> _corridorPosAlreadyAdded;

    /// <summary>
    /// Grid of 4x4 world-unit cells holding the MAP_ID values below; cell (x, z) covers world x
    /// from x*4+minX to x*4+minX+4.
    /// </summary>
    private int[,] _map;

    public const int MAP_ID_CORRIDOR_3 = 8;
    public const int MAP_ID_CORRIDOR_2 = 9;
    public const int MAP_ID_ROOM = 1;
    public const int MAP_ID_CLEAR = 0;
    /// <summary>
    /// Temporary mark used only during the path search, reset to MAP_ID_CLEAR after each connection
    /// is routed.
    /// </summary>
    public const int MAP_ID_VISITED = 5;
    public const int MAP_ID_SECRET_SPAWN = 7;
    public const int MAP_ID_CORRIDOR_TRAP = 6;
    public const int MAP_ID_DOOR = 11;

    [HideInInspector]
    public int minX;
    [HideInInspector]
    public int minZ;
    [HideInInspector]
    public int maxX;
    [HideInInspector]
    public int maxZ;

    public struct RandomRoom //room with additional data
    {
        public GameObject room;//gameobject of the room
        public int type;//type of the room, might be obsolet
    }

    /// <summary>
    /// Runs a single manual physics step of 0.01 seconds, then turns automatic simulation back on.
    /// </summary>
    public void Simulate()
    {
        Physics.autoSimulation = false;
        Physics.Simulate(0.01f);
        Physics.autoSimulation = true;
    }

    public int GetCurrentRooms()
    {
        // Counts every object in the scene tagged RoomBounds, not only children of this generator.
        return GameObject.FindGameObjectsWithTag("RoomBounds").Length;
    }

    public int[,] GetMap()
    {
        return _map;
    }

    public void GenerateWorld()
    {
        // Removes every child of the previous run and the old NavMesh data before anything new is
        // spawned.
        ResetValues();
        GameObject currentRoomObject = Instantiate(blueprintCreator, Vector3.zero, Quaternion.identity);
        currentRoomObject.transform.SetParent(transform, true);
        // Index 0 of roomList is the start room, so it becomes vertex and graph node 0 and is the
        // root Prim starts from.
        Room _currentStartRoom = currentRoomObject.GetComponent<Room>();
        currentStartRoom = _currentStartRoom;
        _currentStartRoom.spawnedType = Room.ROOM_START;
        _currentStartRoom.isStartRoom = true;

        BlueprintCreator currentBpCreator = currentRoomObject.GetComponent<BlueprintCreator>();
        currentBpCreator.CreateBlueprint(startRoom);//replace the blueprint with the actual starting room
        // The very large mass keeps the start room nearly fixed while the physics steps push the
        // other rooms away from it.
        currentRoomObject.GetComponent<Rigidbody>().mass = 100000f;
        List<Transform> roomList = new List<Transform>();
        roomList.Add(currentRoomObject.transform);

        #region Scattering

        // Each RoomInfo whose probability check passes adds between minAmount and maxAmount rooms
        // inclusive, since the integer Random.Range excludes its upper bound; for example min 2
        // and max 4 yields 2, 3 or 4 rooms.
        List<GameObject> _roomsToSpawn = new List<GameObject>();
        foreach (RoomInfo _x in roomInfos)
        {
            if (Util.IsValid(_x.probabilityToAppear))
            {
                Util.Repeat(UnityEngine.Random.Range(_x.minAmount, _x.maxAmount + 1), () => { _roomsToSpawn.Add(RandRoom(_x.rooms)); });
            }
        }

        foreach (GameObject _x in _roomsToSpawn)
        {
            // Every room starts within one unit of the origin, so they overlap heavily and rely on
            // the physics steps below to spread out.
            Vector2 randPos = UnityEngine.Random.insideUnitCircle;
            GameObject roomObj = Instantiate(blueprintCreator, new Vector3(randPos.x, 0, randPos.y), Quaternion.identity);
            roomObj.GetComponent<BlueprintCreator>().CreateBlueprint(_x);
            roomObj.transform.SetParent(this.transform);
            // Random quarter turn from 0 to 3, stored on the Room so the snapping step below knows
            // whether width and depth are swapped.
            int rot = UnityEngine.Random.Range(0, 4);
            roomObj.transform.rotation = Quaternion.Euler(0f, 90 * rot, 0f);
            foreach (Door _door in roomObj.GetComponent<Room>().doors)
            {
                // Door directions are computed after the rotation, from the room's world-space
                // collider bounds.
                _door.CalcDirection(roomObj.GetComponent<BoxCollider>().bounds);
            }
            roomObj.GetComponent<Room>().spawnedRotation = rot;
            roomList.Add(roomObj.transform);
        }
        Physics.autoSimulation = false;
        // Twenty manual steps of 0.01 seconds let the physics engine push the overlapping room
        // colliders apart before positions are fixed.
        for (int x = 0; x < 20; x++)
        {
            Physics.Simulate(0.01f);
        }
        Physics.autoSimulation = true;

        foreach (Transform xform in roomList)
        {
            float roundX = Mathf.Round(xform.transform.position.x);
            float roundZ = Mathf.Round(xform.transform.position.z);
            Room room = xform.GetComponent<Room>();

            // Gives 2 when the collider spans an odd number of 4-unit cells and 0 when even; for
            // size.x 12, 12/4=3, 3%2=1, so remainderX is 2.
            float remainderX = ((xform.GetComponent<BoxCollider>().size.x / 4f) % 2) * 2f;
            float remainderZ = ((xform.GetComponent<BoxCollider>().size.z / 4f) % 2) * 2f;
            // Collider size is in local space, so for 90 or 270 degree rotations the x and z
            // corrections are swapped.
            if (room.spawnedRotation == 1 || room.spawnedRotation == 3)
            {
                int temp = (int)remainderZ;
                remainderZ = remainderX;
                remainderX = temp;
            }
            // Snaps to a multiple of 4 toward zero, then shifts odd-sized rooms by 2 so their
            // edges land on cell borders; with roundX 13 and size.x 12 the centre becomes 12-2=10
            // and the room spans 4 to 16.
            xform.transform.position = new Vector3(roundX - roundX % 4f - remainderX, 0, roundZ - roundZ % 4f - remainderZ);

        }

        #endregion
        #region Triangulation

        Polygon poly = new Polygon();

        foreach (Transform _x in roomList)
        {
            // Vertices are added in roomList order, so the mesh edge endpoints P0 and P1 are used
            // directly as roomList indices below.
            poly.Add(new Vertex(_x.transform.position.x, _x.transform.position.z));
        }

        ConstraintOptions options = new ConstraintOptions() { ConformingDelaunay = true, SegmentSplitting = 2, Convex = false };

        _mesh = (TriangleNet.Mesh)poly.Triangulate(options);
        // Graph construction:
        var graph = new Graph<int>(Enumerable.Range(0, roomList.Count));
        foreach (var _x in _mesh.Edges)
        {
            var first = _mesh.vertices[_x.P0];
            var second = _mesh.vertices[_x.P1];
            // Edge weight is the centre distance times 100, truncated to an int so Prim can
            // compare it; a distance of 12.345 becomes 1234.
            var weight = (int)(Vector2.Distance(new Vector2((float)first.X, (float)first.Y), new Vector2((float)second.X, (float)second.Y)) * 100);

            GraphController.Controller.SetEdge(graph, _x.P0, _x.P1, weight);
        }

        //Starting node can be different as well
        var prim = new Prim<int>();
        var links = new Dictionary<Graph<int>.Node, Graph<int>.Node>();
        // links receives one entry per tree edge pairing a node with its connected tree node; node
        // 0, the start room, is the root.
        prim.prim(graph, graph.FindVertex(0), ref links);

        _minSpanTree = new List<int[]>();

        foreach (KeyValuePair<Graph<int>.Node, Graph<int>.Node> item in links)
        {
            _minSpanTree.Add(new int[] { item.Key.context, item.Value.context });
        }

        // Number of extra edges to restore on top of the tree; for 40 mesh edges and 0.1 that is
        // 4, and the (int) cast rounds down so small meshes may get none.
        int count = (int)(_mesh.Edges.Count() * percToAddBackFromDelauney);
        int max = 0;
        while (count > 0)
        {
            max++;

            // At most 100 random picks are made, so when most mesh edges are already in the list
            // the loop gives up rather than spinning forever.
            if (max > 100)
            {
                Debug.Log("Could not add enough edges back from delauney");
                break;
            }
            Edge newEdge = _mesh.Edges.ElementAt(UnityEngine.Random.Range(0, _mesh.Edges.Count()));

            bool add = true;
            // An edge is rejected if the list already holds it in either direction, which also
            // covers edges added earlier in this loop.
            foreach (int[] _x in _minSpanTree)
            {
                if (_x[0] == newEdge.P0 && _x[1] == newEdge.P1)
                {
                    add = false;
                    break;
                }
                if (_x[0] == newEdge.P1 && _x[1] == newEdge.P0)
                {
                    add = false;
                    break;
                }
            }
            if (add)
            {
                _minSpanTree.Add(new int[] { newEdge.P0, newEdge.P1 });
                count--;
            }
        }

        #endregion
        #region PathCreation
        // Starts at the opposite extremes so the first room's bounds replace them.
        minX = int.MaxValue;
        minZ = int.MaxValue;
        maxX = int.MinValue;
        maxZ = int.MinValue;
        GameObject[] rooms = Util.GetAllRooms();
        List<Bounds> bounds = new List<Bounds>();
        List<GameObject> boundObjs = new List<GameObject>();
        foreach (GameObject _x in rooms)
        {
            var box = _x.GetComponent<BoxCollider>().bounds;
            if (box.min.x < minX) minX = Mathf.RoundToInt(box.min.x);
            if (box.min.z < minZ) minZ = Mathf.RoundToInt(box.min.z);
            if (box.max.x > maxX) maxX = Mathf.RoundToInt(box.max.x);
            if (box.max.z > maxZ) maxZ = Mathf.RoundToInt(box.max.z);
            boundObjs.Add(_x);
            bounds.Add(_x.GetComponent<BoxCollider>().bounds);
        }
        // Two cells (8 units) of padding on every side leave room for corridors that run around
        // the outermost rooms.
        maxX += 8;
        minX -= 8;
        maxZ += 8;
        minZ -= 8;
        maxX = maxX + (maxX % 4);
        // Moves the lower bound down to a multiple of 4; for minX -30, -30%4 is -2, so minX
        // becomes -30-2=-32.
        minX = minX - Mathf.Abs(minX % 4);
        maxZ = maxZ + (maxZ % 4);
        minZ = minZ - Mathf.Abs(minZ % 4);

        // Grid dimensions in cells; each cell is 4 world units wide.
        int xDim = (maxX - minX) / 4;
        int zDim = (maxZ - minZ) / 4;
        _map = new int[xDim, zDim];

        foreach (GameObject _x in boundObjs)
        {
            var box = _x.GetComponent<BoxCollider>().bounds;
            // Start and end cell indices of the room's bounds; the loops below fill the half-open
            // range xStart to xEnd, so the cell at the max edge stays free.
            int xStart = (Mathf.RoundToInt(box.min.x) - minX) / 4;
            int zStart = (Mathf.RoundToInt(box.min.z) - minZ) / 4;
            int xEnd = (Mathf.RoundToInt(box.max.x) - minX) / 4;
            int zEnd = (Mathf.RoundToInt(box.max.z) - minZ) / 4;
            Door[] saveDoors = _x.GetComponentsInChildren<Door>();

            for (int i = xStart; i < xEnd; i++)
            {
                for (int j = zStart; j < zEnd; j++)
                {
                    _map[i, j] = MAP_ID_ROOM;
                }
            }

            foreach (Door _y in saveDoors)
            {
                // A door placed on a room edge can round into the neighbouring cell, so the room
                // cell itself, then the one to the left, then the one below, is tried and the
                // first room cell becomes the door.
                int xGrid = (Mathf.RoundToInt(_y.transform.position.x) - minX) / 4;
                int zGrid = (Mathf.RoundToInt(_y.transform.position.z) - minZ) / 4;
                if (_map[xGrid, zGrid] == MAP_ID_ROOM)
                {
                    _map[xGrid, zGrid] = MAP_ID_DOOR;
                }
                else if (_map[xGrid - 1, zGrid] == MAP_ID_ROOM)
                {
                    _map[xGrid - 1, zGrid] = MAP_ID_DOOR;
                }
                else if (_map[xGrid, zGrid - 1] == MAP_ID_ROOM)
                {
                    _map[xGrid, zGrid - 1] = MAP_ID_DOOR;
                }
            }
        }
        // Offsets to the four axis neighbours used by the path search: +x, -x, +z, -z.
        var dX = new int[] { 1, -1, 0, 0 };
        var dZ = new int[] { 0, 0, 1, -1 };
        List<List<Vector2Int>> paths = new List<List<Vector2Int>>();
        for (int i = 0; i < roomList.Count; i++)
        {
            print("RoomList: " + i + " " + roomList[i].name);
        }
        foreach (int[] _conns in _minSpanTree)
        {
            print("Connection: " + _conns[0] + " - " + _conns[1]);
            Room r1 = roomList[_conns[0]].GetComponent<Room>();
            Room r2 = roomList[_conns[1]].GetComponent<Room>();
            // Returns the pair of doors, one from each room, with the smallest straight-line
            // distance between them.
            var doors = GetClosestDoors(r1, r2);
            int[] d1 = new int[] { (Mathf.RoundToInt(doors[0].position.x) - minX) / 4, (Mathf.RoundToInt(doors[0].position.z) - minZ) / 4 };
            int[] d2 = new int[] { (Mathf.RoundToInt(doors[1].position.x) - minX) / 4, (Mathf.RoundToInt(doors[1].position.z) - minZ) / 4 };
            Door door1 = doors[1].GetComponent<Door>();
            Door door0 = doors[0].GetComponent<Door>();
            //offset for the doors later
            if (door1.orientation == DOORDIRECTION.SOUTH)
            {
                d2[0] -= 1;
            }
            else if (door1.orientation == DOORDIRECTION.EAST)
            {
                d2[1] -= 1;
            }
            if (door0.orientation == DOORDIRECTION.SOUTH)
            {
                d1[0] -= 1;
            }
            else if (door0.orientation == DOORDIRECTION.EAST)
            {
                d1[1] -= 1;
            }
            // Start and end cells are pre-marked as corridor if empty, which also lets later
            // searches cross them.
            if (_map[d1[0], d1[1]] == MAP_ID_CLEAR) _map[d1[0], d1[1]] = MAP_ID_CORRIDOR_3;
            if (_map[d2[0], d2[1]] == MAP_ID_CLEAR) _map[d2[0], d2[1]] = MAP_ID_CORRIDOR_3;
            //width
            List<List<Vector2Int>> saveRoads = new List<List<Vector2Int>>();
            List<Vector2Int> firstList = new List<Vector2Int>();
            firstList.Add(new Vector2Int(d1[0], d1[1]));
            saveRoads.Add(firstList);
            bool reachedEnd = false;
            List<Vector2Int> chosenRoad = null;
            // Caps the number of expanded paths; when the limit is reached no road is chosen and
            // this connection is left without a corridor.
            int maxTries = 25000;
            for (int j = 0; j < saveRoads.Count; j++)
            {
                maxTries--;
                // The break inside the neighbour loop only leaves that loop, so the search stops
                // here on the next pass once reachedEnd is set.
                if (reachedEnd || maxTries <= 0)
                {
                    print("Pathcounts: " + saveRoads.Count);
                    print(saveRoads[j].Last().x + " " + saveRoads[j].Last().y);
                    print(maxTries);
                    break;
                }
                for (int i = 0; i < 4; i++)
                {
                    Vector2Int newPos = new Vector2Int(saveRoads[j].Last().x + dX[i], saveRoads[j].Last().y + dZ[i]);
                    // The end cell is accepted whatever its map value, since it may already be a
                    // room or door cell.
                    if (newPos.x == d2[0] && newPos.y == d2[1])
                    {
                        reachedEnd = true;
                        chosenRoad = saveRoads[j];
                        chosenRoad.Add(newPos);
                        break;
                    }
                    else if (GetMapVal(newPos) == MAP_ID_CLEAR || GetMapVal(newPos) == MAP_ID_CORRIDOR_3 || GetMapVal(newPos) == MAP_ID_CORRIDOR_2)
                    {
                        List<Vector2Int> newRoad = new List<Vector2Int>(saveRoads[j]);
                        newRoad.Add(newPos);
                        saveRoads.Add(newRoad);
                        // Marking the cell VISITED stops other paths from enqueuing it again,
                        // keeping the search linear in grid size.
                        SetMapVal(newPos, MAP_ID_VISITED);
                    }
                }
            }//set every visited grid point back to zero
            // Clears the search marks so the next connection starts from a clean grid while
            // keeping cells already stamped as corridor.
            for (int x = 0; x < _map.GetLength(0); x++)
            {
                for (int y = 0; y < _map.GetLength(1); y++)
                {
                    if (_map[x, y] == MAP_ID_VISITED) _map[x, y] = MAP_ID_CLEAR;
                }
            }
            if (chosenRoad != null)
            {
                paths.Add(chosenRoad);
            }
        }

        foreach (List<Vector2Int> _path in paths)
        {
            // Width is chosen once per path, so a whole connection is wide or narrow; only clear
            // cells are stamped, so cells shared with an earlier path keep the first width.
            int stamp = Util.IsValid(wideCorridorProbability) ? MAP_ID_CORRIDOR_3 : MAP_ID_CORRIDOR_2;
            foreach (Vector2Int _val in _path)
            {
                if (_map[_val.x, _val.y] == MAP_ID_CLEAR)
                {
                    _map[_val.x, _val.y] = stamp;
                }
            }
        }

        // Cells are stored as "x,y" strings so the set removes duplicates and the array can be
        // shuffled.
        HashSet<string> availablePos = new HashSet<string>();
        // Loops skip the outer ring so every neighbour index read by IsCorridor and IsClear stays
        // inside the grid.
        for (int x = 1; x < _map.GetLength(0) - 1; x++)
        {
            for (int y = 1; y < _map.GetLength(1) - 1; y++)
            {
                // Qualifying cells lie in the middle of a straight corridor run with empty cells
                // on both sides, along x in the first test and along z in the second.
                if (IsCorridor(x, y) && IsCorridor(x + 1, y) && IsCorridor(x - 1, y) && IsClear(x, y + 1) && IsClear(x, y - 1))
                {
                    availablePos.Add(x + "," + y);
                }
                else if (IsCorridor(x, y) && IsCorridor(x, y + 1) && IsCorridor(x, y - 1) && IsClear(x - 1, y) && IsClear(x + 1, y))
                {
                    availablePos.Add(x + "," + y);
                }
            }
        }


        System.Random rand = new System.Random();
        string[] spots = availablePos.ToArray();
        Util.Shuffle(rand, spots);
        // Takes the first maxSecretAreas shuffled spots, or all of them if there are fewer.
        for (int i = 0; i < Mathf.Min(maxSecretAreas, spots.Length); i++)
        {
            string[] poses = spots[i].Split(',');
            _map[int.Parse(poses[0]), int.Parse(poses[1])] = MAP_ID_SECRET_SPAWN;
            print("set secret at: " + poses[0] + " " + poses[1]);
        }

        availablePos.Clear();
        //scatter vers for the corridors
        for (int x = 1; x < _map.GetLength(0) - 1; x++)
        {
            for (int y = 1; y < _map.GetLength(1) - 1; y++)
            {
                if (IsCorridor(x, y) && IsCorridor(x + 1, y) && IsCorridor(x - 1, y) && IsClear(x, y + 1) && IsClear(x, y - 1))
                {
                    availablePos.Add(x + "," + y);
                }
                else if (IsCorridor(x, y) && IsCorridor(x, y + 1) && IsCorridor(x, y - 1) && IsClear(x - 1, y) && IsClear(x + 1, y))
                {
                    availablePos.Add(x + "," + y);
                }
            }
        }


        spots = availablePos.ToArray();
        Util.Shuffle(rand, spots);
        for (int i = 0; i < Mathf.Min(maxCorridorTrapAreas, spots.Length); i++)
        {
            string[] poses = spots[i].Split(',');
            _map[int.Parse(poses[0]), int.Parse(poses[1])] = MAP_ID_CORRIDOR_TRAP;
            print("set corridor trap at: " + poses[0] + " " + poses[1]);
        }
        // Writes the whole grid to the log, one row per x index.
        string line = "";
        for (int i = 0; i < xDim; i++)
        {
            line += "\n";
            for (int j = 0; j < zDim; j++)
            {
                line += _map[i, j] + ",";
            }
        }
        print(line);
        _corridorPosAlreadyAdded = new Dictionary<Vector3Int, GameObject>();

        for (int x = 0; x < _map.GetLength(0); x++)
        {
            for (int z = 0; z < _map.GetLength(1); z++)
            {
                GameObject spawnObj = null;
                switch (_map[x, z])
                {
                    case MAP_ID_CORRIDOR_3:
                        spawnObj = corridor3Blueprint;
                        break;
                    case MAP_ID_CORRIDOR_2:
                        spawnObj = corridor2Blueprint;
                        break;
                    case MAP_ID_SECRET_SPAWN:
                        spawnObj = corridor3BlueprintSecret;
                        break;
                    case MAP_ID_CORRIDOR_TRAP:
                        spawnObj = corridor3BlueprintTrap;
                        break;
                }
                // Room, door and clear cells have no corridor prefab and are skipped.
                if (spawnObj == null) continue;
                GameObject go = Instantiate(spawnObj, transform, true);
                // Places the piece at the centre of its cell; cell 0 with minX -32 maps to world x
                // -30.
                go.transform.position = new Vector3(x * 4 + minX + 2, 0, z * 4 + minZ + 2);

                // Each cell maps to a distinct position, so Dictionary.Add never sees a duplicate
                // key here.
                _corridorPosAlreadyAdded.Add(new Vector3Int(Mathf.RoundToInt(go.transform.position.x), 0, Mathf.RoundToInt(go.transform.position.z)), go);
            }
        }

        foreach (Transform room in roomList)//change rooms from blueprint to real room
        {
            BlueprintCreator creator = room.GetComponent<BlueprintCreator>();
            // The start room was also built from a blueprint and is swapped here like the others.
            if (creator != null) creator.ExchangeBlueprintForOriginal();
        }
        //spawn corridor from hashtable;
        foreach (GameObject _x in _corridorPosAlreadyAdded.Values)
        {
            if (_x != null)
            {
                BlueprintCreatorCorridor creatorCorridor = _x.GetComponent<BlueprintCreatorCorridor>();
                if (creatorCorridor != null)
                {
                    // The whole position map is passed so each corridor piece can inspect its
                    // neighbours while choosing its real prefab.
                    creatorCorridor.ExchangeBlueprintForOriginal(_corridorPosAlreadyAdded);
                }
            }

        }
        //activate / deactivate room components based on config
        foreach (RoomComponent comp in transform.GetComponentsInChildren<RoomComponent>())
        {
            comp.ApplyComponentOptions(densityMayDeleteMultiplier);
        }
        #region TorchDestroy
        // GetComponentsInChildren includes the generator's own transform; the tag check below
        // keeps only torches.
        Transform[] possibleTorches = transform.GetComponentsInChildren<Transform>();
        List<Transform> lightSources = new List<Transform>();
        foreach (Transform torch in possibleTorches)
        {
            if (torch.tag == "DungeonTorch")
            {
                lightSources.Add(torch);
            }
        }
        //shufle to slightly randomize order
        Transform[] lightSourceArray = lightSources.ToArray();
        Util.Shuffle(new System.Random(), lightSourceArray);
        lightSources = lightSourceArray.ToList();
        // Each surviving torch removes every other torch closer than minDistanceBetweenTorches, so
        // the result depends on the shuffled order; destroyed entries are set to null and skipped.
        for (int i = 0; i < lightSources.Count; i++)
        {
            if (lightSources[i] == null) continue;//if the torch is too close for another one remove it
            for (int j = 0; j < lightSources.Count; j++)
            {
                if (i == j) continue;
                if (lightSources[j] == null) continue;
                if (Vector3.Distance(lightSources[i].transform.position, lightSources[j].transform.position) < minDistanceBetweenTorches)
                {
                    // DestroyImmediate is used because generation can run in the editor, where
                    // deferred Destroy is not processed.
                    DestroyImmediate(lightSources[j].gameObject);
                    lightSources[j] = null;
                }
            }
        }
        #endregion
        Door[] allRoomDoors = transform.GetComponentsInChildren<Door>();
        GameObject[] roomsForWalls = Util.GetAllRoomComponents();
        foreach (Door _x in allRoomDoors)//check if the doors would lead out of the map
        {
            _x.CheckForCloseWall(roomsForWalls);
        }
        // Built last so the NavMesh includes the final rooms, corridors and walls.
        GetComponent<NavMeshSurface>().BuildNavMesh();//build a navmesh
        #endregion
    }
    #region Utility
    /// <summary>
    /// No bounds check; callers keep the indices at least one cell inside the grid.
    /// </summary>
    private bool IsCorridor(int _x, int _z)
    {
        return (_map[_x, _z] == MAP_ID_CORRIDOR_2 || _map[_x, _z] == MAP_ID_CORRIDOR_3);
    }
    private bool IsClear(int _x, int _z)
    {
        return (_map[_x, _z] == MAP_ID_CLEAR);
    }
    private int GetMapVal(Vector2Int _pos)
    {
        // Returns 999, a value equal to no MAP_ID, for cells outside the grid so the path search
        // treats them as blocked.
        try
        {
            return _map[_pos.x, _pos.y];
        }
        catch (IndexOutOfRangeException )
        {
            return 999;
        }
    }
    private void SetMapVal(Vector2Int _pos, int _val)
    {
        // Writes outside the grid are ignored.
        try
        {
            _map[_pos.x, _pos.y] = _val;
        }
        catch
        {
            return;
        }
    }
    private Vector2 ToGridCoords(Transform _t)
    {
        Vector2 toReturn = new Vector2(_t.position.x, _t.position.z);
        // Rounds to whole units and divides by 4 with integer division, truncating toward zero;
        // minX and minZ are not subtracted.
        toReturn.x = Mathf.RoundToInt(toReturn.x) / 4;
        toReturn.y = Mathf.RoundToInt(toReturn.y) / 4;
        return toReturn;
    }
    private Transform[] GetClosestDoors(Room _room1, Room _room2)
    {
        // Pairs every door of the first room with every door of the second; if either room has no
        // doors both results stay null.
        Transform a = null, b = null;
        float minDist = float.MaxValue;
        foreach (Door _x in _room1.doors)
        {
            foreach (Door _y in _room2.doors)
            {
                float dist = Vector3.Distance(_x.transform.position, _y.transform.position);
                if (dist < minDist)
                {
                    minDist = dist;
                    a = _x.transform;
                    b = _y.transform;
                }
            }
        }
        return new Transform[] { a, b };
    }
    #endregion 
    public void OnDrawGizmos()
    {
        // Outlines the padded map bounds as a 5-unit-high box, drawn even when the graph display
        // is off.
        Vector3 center = new Vector3((minX + maxX) * 0.5f, 0f, (minZ + maxZ) * 0.5f),
                size = new Vector3((maxX - minX), 5f, (maxZ - minZ));

        Gizmos.DrawWireCube(center, size);

        if (!showGenerationGraphInfos) return;

        if (_mesh != null)
        {

            // All triangulation edges are drawn in red at height 1.
            Gizmos.color = Color.red;
            foreach (Edge edge in _mesh.Edges)
            {
                Vertex v0 = _mesh.vertices[edge.P0];
                Vertex v1 = _mesh.vertices[edge.P1];

                Vector3 f = new Vector3((float)v0.x, 1, (float)v0.y); // Convert 'double' to 'float'
                Vector3 t = new Vector3((float)v1.x, 1, (float)v1.y);

                Gizmos.DrawLine(f, t);

            }
        }

        if (_minSpanTree != null)
        {
            // Tree edges and restored extra edges are drawn in green at height 1.5, above the red
            // mesh lines.
            Gizmos.color = Color.green;
            foreach (int[] item in _minSpanTree)
            {
                Vertex v0 = _mesh.vertices[item[0]];
                Vertex v1 = _mesh.vertices[item[1]];

                Vector3 f = new Vector3((float)v0.x, 1.5f, (float)v0.y); // Convert 'double' to 'float'
                Vector3 t = new Vector3((float)v1.x, 1.5f, (float)v1.y);

                Gizmos.DrawLine(f, t);
            }
        }
    }

    public void InstantiateDoors(List<Vector3> doorPositions, GameObject doorObj, GameObject doorsParent)
    {
        // Each door is spawned, told it came from the generator, opened, and parented under
        // doorsParent.
        foreach (Vector3 _pos in doorPositions)
        {
            GameObject door = Instantiate(doorObj, _pos, Quaternion.identity);
            door.GetComponent<DoorIngameObj>().OnSpawnFromGenerator();
            door.GetComponent<DoorIngameObj>().OpenDoor();
            door.transform.SetParent(doorsParent.transform);
        }
    }

    public void ResetValues()
    {
        // Loops until no children remain, which works because DestroyImmediate removes each child
        // at once.
        while (transform.childCount > 0)
        {
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
        currentItemRooms = currentSemiBossRooms = currentShopRooms = 0;
        NavMeshSurface nms = GetComponent<NavMeshSurface>();
        // Clears both the baked NavMesh data and the reference so the next BuildNavMesh starts
        // fresh.
        nms.RemoveData();
        nms.navMeshData = null;//reset navmesh
    }

    private GameObject RandRoom(GameObject[] rooms)
    {
        // Uniform pick; the integer Random.Range excludes rooms.Length, so every index from 0 to
        // the last is possible.
        return rooms[UnityEngine.Random.Range(0, rooms.Length)];
    }
}

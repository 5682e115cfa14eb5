// The dungeon prefabs that WorldGenerator and the pieces it calls expect, built in code with blank placeholder
// art and wired as the inspector would wire them. All of them live under an inactive root the caller owns.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds every dungeon prefab through one entry point. Build stores the root and the two layer
/// numbers in static fields that all the private helpers read, so no helper may run before Build
/// has set them.
/// </summary>
public static class DungeonPrefabs
{
    /// <summary>
    /// Parent of every top-level prefab made here. Build sets it, and Obj calls in Piece, MakeRoom,
    /// Corridors and CorridorPiece read it.
    /// </summary>
    static Transform root;
    /// <summary>
    /// Layer numbers for "Ground" (floors and tiles) and "Static" (walls and closing walls).
    /// NameToLayer finds them only after Scene.Build has filled the layer table, and Scene.Build
    /// does that before it calls Build.
    /// </summary>
    static int ground, solid;

    /// <summary>
    /// Objects are made in dependency order. The door marker comes before the blueprint that points
    /// at it, the bat and the loot before the pieces that spawn them, the shared pieces before the
    /// rooms whose rules use them, and every room before the generator's fields are set.
    /// </summary>
    public static void Build(Transform prefabRoot, WorldGenerator generator)
    {
        root = prefabRoot;
        ground = LayerMask.NameToLayer("Ground");
        solid = LayerMask.NameToLayer("Static");

        // This is the single marker the blueprint creator gets as doorPosPrefab. The room doors
        // below are separate DoorMarker objects of their own.
        GameObject marker = Obj("DoorMarker", root, Vector3.zero, "DoorMarker");
        Add<Door>(marker);

        GameObject blueprint = Obj("RoomBlueprint", root, Vector3.zero, "RoomBounds");
        Add<Room>(blueprint);
        BlueprintCreator creator = Add<BlueprintCreator>(blueprint);
        creator.doorPosPrefab = marker;
        // The visual cube goes on layer 0 with no collider, so it has no physics shape.
        creator.visualCube = Art("VisualCube", blueprint.transform, Vector3.zero, Vector3.one, 0, false);
        Add<BoxCollider>(blueprint);
        Add<SphereCollider>(blueprint);
        Rigidbody body = Add<Rigidbody>(blueprint);
        body.useGravity = false;
        // Gravity is off, Y position is frozen and every rotation is frozen, so the blueprint's
        // rigidbody can only slide in the horizontal plane.
        body.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;

        GameObject bat = Obj("Bat", root, Vector3.zero, "Enemy");
        Art("Body", bat.transform, Vector3.zero, Vector3.one * 0.4f, 0, false);
        EnemyBat living = Add<EnemyBat>(bat);
        living.maxHealth = 2;
        living.touchDamage = 1;
        living.hitCooldown = 0.2f;
        living.showHitSplashs = true;
        AIFlyToPlayer ai = Add<AIFlyToPlayer>(bat);
        ai.moveSpeed = 1.5f;
        ai.rotationSpeed = 4;
        ai.flappingSoundInterval = 0.5f;
        // Only the "Static" layer, which holds the walls and closing walls, goes into the
        // occlusion mask. With Scene's layer table that is layer 9, so the mask value is 512.
        ai.occlusionMask = LayerMask.GetMask("Static");
        // The bat's body gets no gravity. The loot's rigidbody below keeps the default gravity.
        Add<Rigidbody>(bat).useGravity = false;
        Add<SphereCollider>(bat).radius = 0.3f;

        GameObject loot = Art("Loot", root, Vector3.zero, Vector3.one * 0.3f, 0, true);
        Add<Rigidbody>(loot);

        // Interior pieces grown by ComponentGenerator: something with an enemy and a torch, or an item spawner.
        GameObject deco = Piece("DecoPiece");
        Torch(deco.transform, new Vector3(0, 2, 0));
        // The enemy spawn point sits at the piece's origin, under the torch hung 2 units up.
        SpawnPosition(deco.transform, new Vector3(0, 0, 0), bat);
        GameObject lootPiece = Piece("LootPiece");
        RandomItemSpawner spawner = Add<RandomItemSpawner>(Obj("ItemSpawner", lootPiece.transform, Vector3.zero));
        // There is one drop position, half a unit above the spawner, and one entry, both at
        // probability 1. The loot is therefore the table's only choice.
        spawner.dropPositions = new[] { new RandomItemSpawner.DropPosition { offset = new Vector3(0, 0.5f, 0), spawnProbability = 1 } };
        spawner.dropEntries = new[] { new RandomItemSpawner.DropEntry { item = loot, probability = 1 } };

        // Doors lie on the centres of border cells. For 8 by 8 the cells are at -2 and 2, so the
        // eight border slots are (±4, 0, ±2) and (±2, 0, ±4). These four doors take one slot on
        // each side, and Wall fills the other four.
        GameObject start = MakeRoom("StartRoom", 8, 8, new[] { new Vector3(4, 0, 2), new Vector3(-4, 0, -2), new Vector3(2, 0, 4), new Vector3(-2, 0, -4) });
        // The start room gets one 8 by 8 floor and a torch but no Interior, so no
        // ComponentGenerator grows pieces in it.
        Art("Floor", start.transform, new Vector3(0, -0.1f, 0), new Vector3(8, 0.2f, 8), ground, true);
        Torch(start.transform, new Vector3(-3, 2, 3));
        // This room is the same size as the start room, with each door on the slot the start room
        // walls off, e.g. (4, 0, -2) in place of (4, 0, 2).
        GameObject small = MakeRoom("Room8x8", 8, 8, new[] { new Vector3(4, 0, -2), new Vector3(-4, 0, 2), new Vector3(-2, 0, 4), new Vector3(2, 0, -4) });
        Interior(small, 8, 8, deco, lootPiece, bat);
        // For 8 by 12, the sides at z = ±6 have slots at x = -2 and 2, and the sides at x = ±4
        // have slots at z = -4, 0 and 4. That makes ten slots; four take doors and six take walls.
        GameObject hall = MakeRoom("Room8x12", 8, 12, new[] { new Vector3(4, 0, 4), new Vector3(-4, 0, -4), new Vector3(2, 0, 6), new Vector3(-2, 0, -6) });
        Interior(hall, 8, 12, deco, lootPiece, bat);

        generator.blueprintCreator = blueprint;
        generator.startRoom = start;
        // Small rooms come two or three at a time and halls one or two. Each list holds a single
        // prefab.
        generator.roomInfos = new[]
        {
            new RoomInfo { name = "Small", minAmount = 2, maxAmount = 3, probabilityToAppear = 1, rooms = new[] { small } },
            new RoomInfo { name = "Hall", minAmount = 1, maxAmount = 2, probabilityToAppear = 1, rooms = new[] { hall } }
        };
        generator.maxSecretAreas = 1;
        generator.maxCorridorTrapAreas = 1;
        // Inset is the distance from the piece centre to each closed side's wall centre. At 1.9, a
        // 0.2 thick wall ends on the 2-unit edge and leaves 3.6 clear between the walls; at 1.4
        // the clear width is 2.6. Only the trap set gets spikes, on its straight piece.
        generator.corridor3Blueprint = Corridors("CorridorWide", 1.9f, false);
        generator.corridor2Blueprint = Corridors("CorridorNarrow", 1.4f, false);
        generator.corridor3BlueprintSecret = Corridors("CorridorSecret", 1.9f, false);
        generator.corridor3BlueprintTrap = Corridors("CorridorTrap", 1.9f, true);
    }

    // A room on the 4-unit grid, centred on its pivot: trigger bounds, DoorMarker doors on cell borders with their
    // closing walls, and walls (kept by ComponentGenerator) on the other border cells.
    static GameObject MakeRoom(string name, int w, int d, Vector3[] doorPositions)
    {
        // The room is tagged RoomBounds, like the blueprint.
        GameObject go = Obj(name, root, Vector3.zero, "RoomBounds");
        Room room = Add<Room>(go);
        room.roomProbability = 1;
        room.amountOfEnemies = 2;
        BoxCollider box = Add<BoxCollider>(go);
        // The trigger covers the whole floor plan from y 0 to 4, because its centre is lifted by
        // half its height.
        box.isTrigger = true;
        box.size = new Vector3(w, 4, d);
        box.center = new Vector3(0, 2, 0);
        // One Door is made per given position, in the given order, so room.doors[i] belongs to
        // doorPositions[i].
        room.doors = new Door[doorPositions.Length];
        for (int i = 0; i < doorPositions.Length; i++)
        {
            Door door = Add<Door>(Obj("Door", go.transform, doorPositions[i], "DoorMarker"));
            // Each door carries a 4 by 4 closing wall on the "Static" layer, lifted 2 so it stands
            // from 0 to 4. The wall starts inactive and the door keeps it as noCorridorWallObj.
            door.noCorridorWallObj = Art("ClosingWall", door.transform, new Vector3(0, 2, 0), new Vector3(4, 4, 0.2f), solid, true);
            door.noCorridorWallObj.SetActive(false);
            // CalcDirection reads the trigger's bounds, so the box needs its size and centre
            // before this loop runs.
            door.CalcDirection(box.bounds);
            room.doors[i] = door;
        }
        // a starts at the first cell centre, half a 4-unit cell inside the edge, and steps by
        // whole cells. w = 8 gives -2 and 2; w = 12 would give -4, 0 and 4. These walls lie along
        // X on the sides at z = ±d/2.
        for (float a = 2 - w / 2f; a < w / 2f; a += 4)
        {
            Wall(go.transform, new Vector3(a, 0, d / 2f), true, doorPositions);
            Wall(go.transform, new Vector3(a, 0, -d / 2f), true, doorPositions);
        }
        // The same walk over the depth places walls that are thin in X on the sides at x = ±w/2.
        for (float a = 2 - d / 2f; a < d / 2f; a += 4)
        {
            Wall(go.transform, new Vector3(w / 2f, 0, a), false, doorPositions);
            Wall(go.transform, new Vector3(-w / 2f, 0, a), false, doorPositions);
        }
        return go;
    }

    static void Wall(Transform room, Vector3 pos, bool alongX, Vector3[] doorPositions)
    {
        // A slot within 0.1 of any door position is left open. Door positions must therefore be
        // given on the same cell centres this walk produces, in room space.
        if (Array.Exists(doorPositions, p => Vector3.Distance(p, pos) < 0.1f)) return;
        // Walls are 4 long and 4 high, lifted 2 so they stand from y 0 to 4. Each goes on the
        // "Static" layer and is tagged NotDelete.
        Art("Wall", room, pos + new Vector3(0, 2, 0), alongX ? new Vector3(4, 4, 0.2f) : new Vector3(0.2f, 4, 4), solid, true).tag = "NotDelete";
    }

    // The room's ComponentGenerator with a small rule: a floor with a spawn position, then at two connect points a
    // decoration (torch, spawn position) or an item spawner.
    static void Interior(GameObject room, int w, int d, GameObject deco, GameObject lootPiece, GameObject enemy)
    {
        // The floor piece is made per room and named after it. deco and lootPiece are the same two
        // objects, shared by every room passed in.
        GameObject floor = Piece(room.name + "Floor");
        // One ground tile a cell: ComponentGenerator turns ground back to no rotation, which only square tiles survive.
        for (float x = 2 - w / 2f; x < w / 2f; x += 4)
            for (float z = 2 - d / 2f; z < d / 2f; z += 4)
                Art("Ground", floor.transform, new Vector3(x, -0.1f, z), new Vector3(4, 0.2f, 4), ground, true);
        // The spawn point sits on the corner cell toward -x and +z: (-2, 0, 2) for 8 by 8 and (-2,
        // 0, 4) for 8 by 12.
        SpawnPosition(floor.transform, new Vector3(2 - w / 2f, 0, d / 2f - 2), enemy);
        RoomComponent component = floor.GetComponent<RoomComponent>();
        // GetComponent finds the RoomComponent that Piece added. The two connect points sit on
        // opposite corner cells, and the second is turned by 180. For 8 by 8 they are (-2, 0, -2)
        // and (2, 0, 2); for 8 by 12 they are (-2, 0, -4) and (2, 0, 4).
        component.nextConnectPos = new[] { Connect(floor.transform, new Vector3(2 - w / 2f, 0, 2 - d / 2f), 0), Connect(floor.transform, new Vector3(w / 2f - 2, 0, d / 2f - 2), 180) };

        RoomGeneratorRule rule = Add<RoomGeneratorRule>(room);
        // nextRules refer to other rules by their ruleName. Floor leads on to Deco at 0.6 or to
        // Loot at 0.4, and those two list no next rules.
        rule.ruleset = new[]
        {
            new RoomGeneratorRule.RoomGenRule { ruleName = "Floor", possibleSpawns = new[] { floor }, nextRules = new[] { Next("Deco", 0.6f), Next("Loot", 0.4f) } },
            new RoomGeneratorRule.RoomGenRule { ruleName = "Deco", possibleSpawns = new[] { deco }, nextRules = new NextRule[0] },
            new RoomGeneratorRule.RoomGenRule { ruleName = "Loot", possibleSpawns = new[] { lootPiece }, nextRules = new NextRule[0] }
        };
        // The generator is given the rule that sits on the same room object.
        Add<ComponentGenerator>(room).generatorRule = rule;
    }

    static NextRule Next(string name, float probability)
    {
        return new NextRule { nextName = name, probability = probability, endPosNameConstraint = "" };
    }

    static Transform Connect(Transform piece, Vector3 pos, float rotateBy)
    {
        GameObject go = Obj("Connect", piece, pos);
        // The rotation is stored on a RoomGenPosInfo on the connect object, and the caller gets
        // back only that object's transform.
        Add<RoomGenPosInfo>(go).rotateBy = rotateBy;
        return go.transform;
    }

    static GameObject Piece(string name)
    {
        // Pieces are tagged RoomComponent and parented under root. Each gets a StartConnect child
        // at the piece origin.
        GameObject go = Obj(name, root, Vector3.zero, "RoomComponent");
        Add<RoomComponent>(go).startConnectPos = Obj("StartConnect", go.transform, Vector3.zero).transform;
        return go;
    }

    static void SpawnPosition(Transform parent, Vector3 pos, GameObject enemy)
    {
        // Each spawn point lists exactly one possible enemy.
        Add<EnemySpawnPosition>(Obj("EnemySpawnPosition", parent, pos)).possibleEnemies = new[] { enemy };
    }

    static GameObject Torch(Transform parent, Vector3 pos)
    {
        // The torch is tagged DungeonTorch and carries a Light. It is returned so CorridorPiece
        // can place it in a MayDelete.
        GameObject torch = Obj("Torch", parent, pos, "DungeonTorch");
        Add<Light>(torch);
        return torch;
    }

    // A corridor blueprint (a door marker on each side) and its straight, turn, 3-way and 4-way pieces. The pieces
    // open like BlueprintCreatorCorridor turns them at rotation 0: straight east/west, turn south/west,
    // 3-way north/south/west (sides indexed as DOORDIRECTION: north +x, east -z, south -x, west +z).
    static GameObject Corridors(string name, float inset, bool trap)
    {
        GameObject go = Obj(name + "Blueprint", root, Vector3.zero);
        Room room = Add<Room>(go);
        // The door array is indexed by side. Each door sits 2 units out on its side, which is the
        // edge of a 4-unit cell, and its orientation is that same index cast to DOORDIRECTION.
        room.doors = new Door[4];
        for (int side = 0; side < 4; side++)
        {
            room.doors[side] = Add<Door>(Obj("DoorMarker", go.transform, Side(side) * 2, "DoorMarker"));
            room.doors[side].orientation = (DOORDIRECTION)side;
        }
        BlueprintCreatorCorridor creator = Add<BlueprintCreatorCorridor>(go);
        // Bit n of the open mask stands for side n. 0b1010 opens sides 1 and 3, 0b1100 opens sides
        // 2 and 3, 0b1101 opens sides 0, 2 and 3, and 0b1111 opens all four. Only the straight
        // piece is passed the trap flag.
        creator.straights = new[] { CorridorPiece(name + "Straight", inset, 0b1010, trap) };
        creator.turns = new[] { CorridorPiece(name + "Turn", inset, 0b1100, false) };
        creator.split3Ways = new[] { CorridorPiece(name + "ThreeWay", inset, 0b1101, false) };
        creator.noBorder4Ways = new[] { CorridorPiece(name + "FourWay", inset, 0b1111, false) };
        return go;
    }

    static GameObject CorridorPiece(string name, float inset, int open, bool trap)
    {
        GameObject go = Obj(name, root, Vector3.zero, "RoomComponent");
        BoxCollider box = Add<BoxCollider>(go);
        box.isTrigger = true;
        // The trigger fills the 4-unit cell from y 0 to 4.
        box.size = new Vector3(4, 4, 4);
        box.center = new Vector3(0, 2, 0);
        RoomComponent component = Add<RoomComponent>(go);
        Art("Floor", go.transform, new Vector3(0, -0.1f, 0), new Vector3(4, 0.2f, 4), ground, true);
        // Each closed side gets a wall moved inset units along that side's direction. Sides 0 and
        // 2 face ±x and take walls thin in X; sides 1 and 3 face ±z and take walls thin in Z.
        for (int side = 0; side < 4; side++)
            if ((open & (1 << side)) == 0)
                Art("Wall", go.transform, Side(side) * inset + new Vector3(0, 2, 0), side % 2 == 0 ? new Vector3(0.2f, 4, 4) : new Vector3(4, 4, 0.2f), solid, true);
        GameObject torch = Torch(go.transform, new Vector3(0, 3, 0));
        // The torch is the piece's one optional object, with a stay probability of 0.8.
        component.mayDeletes = new[] { new RoomComponent.MayDelete { probToStay = 0.8f, objs = new[] { torch } } };
        if (trap)
        {
            // The spikes object gets an AudioSource and a 3 by 0.5 by 3 trigger at the piece
            // origin. That trigger is handed to the Spikes component as its damage collider.
            GameObject spikes = Obj("Spikes", go.transform, Vector3.zero);
            Add<AudioSource>(spikes);
            BoxCollider hurt = Add<BoxCollider>(spikes);
            hurt.isTrigger = true;
            hurt.size = new Vector3(3, 0.5f, 3);
            Add<Spikes>(spikes).dmgCollider = hurt;
        }
        return go;
    }

    static Vector3 Side(int side)
    {
        // Returns unit vectors per side. Any value other than 0, 1 or 2 yields +z.
        return side == 0 ? new Vector3(1, 0, 0) : side == 1 ? new Vector3(0, 0, -1) : side == 2 ? new Vector3(-1, 0, 0) : new Vector3(0, 0, 1);
    }

    // Placeholder art: a cube without mesh or material, scaled like a primitive, with its box collider if asked.
    static GameObject Art(string name, Transform parent, Vector3 pos, Vector3 scale, int layer, bool collider)
    {
        // Art objects are untagged. The layer passed in decides whether a shape counts as ground,
        // static or default.
        GameObject go = Obj(name, parent, pos, "Untagged", layer);
        // All size comes from localScale, and the scale passed in is the full extent, centred on
        // pos.
        go.transform.localScale = scale;
        Add<MeshFilter>(go);
        Add<MeshRenderer>(go);
        if (collider) Add<BoxCollider>(go);
        return go;
    }

    /// <summary>
    /// Both files share this one Obj, so tag, layer and local placement are set the same way for
    /// every object.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 pos, string tag = "Untagged", int layer = 0) { return Scene.Obj(name, parent, pos, tag, layer); }
    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
}

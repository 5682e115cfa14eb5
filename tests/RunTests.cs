/*
 * Builds the game scene, advances it with EngineLoop frames or seconds, and checks what the player
 * gets. This covers standing on the start, entering the portal, generating a connected
 * grid-aligned dungeon, going down floors, and ending a run by button, death or the void. It also
 * covers growing room pieces, exchanging blueprints, shaping corridors and measuring room size.
 * Helpers move the camera rig horizontally, create named and tagged objects, and build small piece
 * prefabs under Scene.prefabRoot. A two-rule room generator lets piece tests grow a room without a
 * full dungeon. Most tests end by asserting that no error was logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AI;
using VRTK;
using Xunit;

public class RunTests
{
    /// <summary>
    /// Builds the scene and runs three frames so start-up code has run before a test acts.
    /// </summary>
    static GameHandler Play()
    {
        GameHandler gh = Scene.Build();
        EngineLoop.RunFrames(3);
        return gh;
    }

    /// <summary>
    /// Positions count as equal within 0.01 units, and the failure message shows both vectors.
    /// </summary>
    static void Near(Vector3 expected, Vector3 actual) => Assert.True(Vector3.Distance(expected, actual) < 0.01f, expected + " != " + actual);

    /// <summary>
    /// The headset's own height is added back, so only x and z are compared with the start
    /// position.
    /// </summary>
    static void HeadsetOnStart() => Near(Scene.startPosition.position + Vector3.up * Scene.headset.position.y, Scene.headset.position);

    // The player walks (headset height kept) into the dungeon portal.
    internal static void EnterPortal(float seconds = 1.5f)
    {
        // Only the horizontal offset is applied, so the headset arrives above the portal at its
        // current height.
        Vector3 step = Scene.generateDungeon.transform.position - Scene.headset.position;
        Scene.cameraRig.position += new Vector3(step.x, 0, step.z);
        EngineLoop.RunSeconds(seconds);
    }

    static GameObject Obj(string name, Transform parent, Vector3 pos, string tag = "Untagged")
    {
        // The parent is set with worldPositionStays false, so pos is local to the parent, or a
        // world position when the parent is null.
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        return go;
    }

    /// <summary>
    /// A run counts as ended once three things hold: the home base is shown again, the world
    /// generator has no children left, and the minimap is hidden.
    /// </summary>
    static bool WorldCleared(GameHandler gh) => Scene.homeBase.activeSelf && gh.worldGenerator.transform.childCount == 0 && !gh.minimap.gameObject.activeSelf;

    [Fact]
    public void StartCommandStandsTheHeadsetOnTheStartWithHeartsAndActivatorAndBodyFollowing()
    {
        // Runs the program's entry point with the single argument "1" and expects exit code 0. The
        // headset must then stand on the start with three hearts shown.
        Assert.Equal(0, typeof(Program).Assembly.EntryPoint.Invoke(null, new object[] { new[] { "1" } }));
        HeadsetOnStart();
        Assert.Equal(3, Object.FindObjectOfType<UI_HP>().transform.childCount);

        // The headset is raised to 1.6 with pitch 30 and yaw 90. After one frame, the room
        // activator sits on the headset and the body is 0.9 below it. The body keeps only the yaw,
        // so its angles read (0, 90, 0).
        Scene.headset.localPosition = new Vector3(0.5f, 1.6f, 0.3f);
        Scene.headset.rotation = Quaternion.Euler(30, 90, 0);
        EngineLoop.RunFrames(1);
        Near(Scene.headset.position, Scene.gameHandler.roomActivator.position);
        Near(Scene.headset.position + Vector3.down * 0.9f, Scene.player.transform.position);
        Near(new Vector3(0, 90, 0), Scene.player.transform.eulerAngles);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void WithoutATaggedRigTheSimulatorRigIsFoundAndTeleported()
    {
        GameHandler gh = Scene.Build();
        // With the tag gone, the name set like the simulator's and a stale transform planted in
        // the field, the game must find the scene's rig again after three frames.
        Scene.cameraRig.tag = "Untagged";
        Scene.cameraRig.name = "VRSimulatorCameraRig";
        gh.cameraRig = new GameObject("Stale").transform;
        EngineLoop.RunFrames(3);
        Assert.Same(Scene.cameraRig, gh.cameraRig);
        HeadsetOnStart();
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void WalkingIntoThePortalBuildsAConnectedDungeonOnTheGridAndStartsFloorOne()
    {
        // Seeded: a small dungeon may by chance have no straight corridor for secret and trap spots.
        UnityEngine.Random.InitState(4);
        GameHandler gh = Play();
        WorldGenerator wg = gh.worldGenerator;
        GameObject stored = new GameObject("Stored");
        // Inventory contents, cash and the bought heart upgrade are set beforehand so that changes
        // made on entry can be seen.
        gh.inventory.slots[0].objInSlot = stored;
        Scene.player.currentCash = 9;
        gh.progressHandler.GetProgressItem("EXPLORERHEART").bought = true;

        // Stepping out and back in before it starts queues no second generation: the first dungeon stays.
        EnterPortal(0.2f);
        Scene.cameraRig.position += new Vector3(0, 0, -3);
        EngineLoop.RunFrames(1);
        EnterPortal(0.2f);
        Assert.True(Scene.homeBase.activeSelf && stored != null);
        EngineLoop.RunSeconds(0.25f);
        // The rooms that exist 0.25 s after the second entry are kept, so a later comparison shows
        // no rebuild replaced them.
        GameObject[] built = Util.GetAllRooms();
        EngineLoop.RunSeconds(0.85f);
        // After 0.85 s more, the stored item is gone and the home is hidden. Cash is 0, max health
        // and health are 8 each, and the rig is back at the origin.
        Assert.True(stored == null && !Scene.homeBase.activeSelf);
        Assert.Equal((0, 8, 8), (Scene.player.currentCash, Scene.player.maxHealth, Scene.player.health));
        Near(Vector3.zero, Scene.cameraRig.position);
        Assert.Equal(("Overgrown Dungeon", "Floor 1", true), (gh.onScreenInfos.txtTitle.text, gh.onScreenInfos.txtSubtitle.text, gh.onScreenInfos.txtTitle.enabled));
        int[,] map = wg.GetMap();
        Assert.True(gh.minimap.gameObject.activeSelf);
        // The minimap texture has one pixel column per map cell along x.
        Assert.Equal(map.GetLength(0), gh.minimap.mapImage.texture.width);
        Assert.NotNull(wg.GetComponent<NavMeshSurface>().navMeshData);

        GameObject[] rooms = Util.GetAllRooms();
        Assert.Equal(built, rooms);
        Assert.InRange(rooms.Length, 4, 6);
        GameObject start = Assert.Single(rooms, r => r.name.StartsWith("StartRoom"));
        // Pushed apart, not flung: every room lies within a few room widths of the start room.
        Assert.All(rooms, r => Assert.InRange(Vector3.Distance(r.transform.position, start.transform.position), 0, 80));
        Bounds[] boxes = rooms.Select(r => r.GetComponent<BoxCollider>().bounds).ToArray();
        for (int i = 0; i < boxes.Length; i++)
        {
            Bounds inner = boxes[i];
            // Shrinking each box by 0.1 lets rooms share a wall face without counting as an
            // overlap. Each box edge must lie on a multiple of 4, compared to two decimals.
            inner.Expand(-0.1f);
            Assert.All(new[] { boxes[i].min.x, boxes[i].min.z, boxes[i].max.x, boxes[i].max.z }, v => Assert.Equal(0, Mathf.Abs(v / 4 - Mathf.Round(v / 4)), 2));
            for (int j = i + 1; j < boxes.Length; j++)
                Assert.False(inner.Intersects(boxes[j]), rooms[i].name + " overlaps " + rooms[j].name);
        }

        // Every room is reached from the start room over the map's rooms, doors and corridors.
        Vector2Int Cell(Bounds b) => new Vector2Int((Mathf.RoundToInt(b.min.x) - wg.minX) / 4, (Mathf.RoundToInt(b.min.z) - wg.minZ) / 4);
        // A room maps to the cell of its minimum corner; for example, min.x = minX + 8 gives
        // column 2. A depth-first fill then spreads to the four neighbours of each reached cell
        // that holds any non-zero map value.
        var reached = new HashSet<Vector2Int> { Cell(boxes[rooms.ToList().FindIndex(r => r.name.StartsWith("StartRoom"))]) };
        var todo = new Stack<Vector2Int>(reached);
        while (todo.Count > 0)
        {
            Vector2Int c = todo.Pop();
            foreach (Vector2Int n in new[] { new Vector2Int(c.x + 1, c.y), new Vector2Int(c.x - 1, c.y), new Vector2Int(c.x, c.y + 1), new Vector2Int(c.x, c.y - 1) })
                if (n.x >= 0 && n.y >= 0 && n.x < map.GetLength(0) && n.y < map.GetLength(1) && map[n.x, n.y] != 0 && reached.Add(n))
                    todo.Push(n);
        }
        Assert.All(boxes, b => Assert.Contains(Cell(b), reached));

        // Each corridor cell got its real piece; rooms got interiors and lost the doors that face corridors.
        var corridorCells = new List<(int, int)>();
        // Map values 6 to 9 count as corridor cells. A cell's centre is its index times 4, plus
        // the map minimum, plus 2; cell 3 with minX -20 gives -6.
        for (int x = 0; x < map.GetLength(0); x++)
            for (int z = 0; z < map.GetLength(1); z++)
                if (new[] { 6, 7, 8, 9 }.Contains(map[x, z]))
                    corridorCells.Add((x * 4 + wg.minX + 2, z * 4 + wg.minZ + 2));
        var pieces = wg.transform.Cast<Transform>().Where(t => t.CompareTag("RoomComponent")).Select(t => (Mathf.RoundToInt(t.position.x), Mathf.RoundToInt(t.position.z)));
        // Direct children tagged RoomComponent must sit on exactly those centres, one per cell.
        Assert.Equal(corridorCells.OrderBy(c => c), pieces.OrderBy(c => c));
        // The map's set of values must include the door, secret spawn and corridor trap ids.
        Assert.Subset(map.Cast<int>().ToHashSet(), new HashSet<int> { WorldGenerator.MAP_ID_DOOR, WorldGenerator.MAP_ID_SECRET_SPAWN, WorldGenerator.MAP_ID_CORRIDOR_TRAP });
        // No blueprint or generation marker component may remain anywhere under the world
        // generator.
        Assert.Empty(wg.GetComponentsInChildren<BlueprintCreatorCorridor>());
        Assert.Empty(wg.GetComponentsInChildren<BlueprintCreator>());
        Assert.Empty(wg.GetComponentsInChildren<RoomGenPosInfo>());
        Assert.All(rooms.Where(r => r.GetComponent<ComponentGenerator>()), r => Assert.NotEmpty(r.GetComponentsInChildren<RoomComponent>()));
        // Each room keeps fewer than four doors, and every remaining door shows its wall-off
        // object.
        Assert.All(rooms, r => Assert.True(r.GetComponentsInChildren<Door>().Length < 4 && r.GetComponentsInChildren<Door>().All(d => d.noCorridorWallObj.activeSelf)));
        Transform[] torches = wg.GetComponentsInChildren<Transform>().Where(t => t.CompareTag("DungeonTorch")).ToArray();
        // Every pair of distinct torches is at least the configured minimum distance apart.
        Assert.All(torches, a => Assert.All(torches, b => Assert.True(a == b || Vector3.Distance(a.position, b.position) >= wg.minDistanceBetweenTorches)));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void InTheDungeonTheRigStandsOnTheFloorSoAStepSoundsIt()
    {
        Play();
        EnterPortal();
        AudioSource.played.Clear();
        // A 1 m step in headset-local x must leave the headset at (1, 1.7, 0). Exactly one step
        // clip must have played, and it must be the stone one.
        Scene.headset.localPosition += new Vector3(1, 0, 0);
        EngineLoop.RunFrames(1);
        Near(new Vector3(1, 1.7f, 0), Scene.headset.position);
        Assert.Equal(Scene.player.stepStone, AudioSource.played.Single(c => c.name.StartsWith("Step")));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void UsingAPerkOrWaitingOutTheBossTableGoesDownAFloorWithoutReset()
    {
        GameHandler gh = Play();
        EnterPortal();
        // A room from floor one is kept so the test can see it destroyed on the floor change.
        GameObject firstRoom = Util.GetAllRooms()[0];
        Scene.player.currentCash = 7;
        GameObject held = new GameObject("Held");
        held.AddComponent<Rigidbody>();
        held.AddComponent<VRTK_InteractableObject>().isGrabbable = true;
        held.AddComponent<BaseInteract>();
        // A grabbable rigidbody held in the right hand must still be at the controller after the
        // floor change.
        Assert.True(held.GetComponent<VRTK_InteractableObject>().Grab(Scene.rightController.gameObject));
        GameObject perk = new GameObject("Perk");
        perk.AddComponent<VRTK_InteractableObject>().isUsable = true;
        perk.AddComponent<PerkUpgradeItem>();
        // Using a perk item moves down one floor. After five frames, the old rooms are gone, at
        // least four new ones exist, the floor is 2 and the cash of 7 is kept.
        perk.GetComponent<VRTK_InteractableObject>().Use(Scene.rightController.gameObject);
        EngineLoop.RunFrames(5);
        Assert.True(firstRoom == null && Util.GetAllRooms().Length >= 4);
        Assert.Equal((2, "Floor 2", 7), (gh.currentFloor, gh.onScreenInfos.txtSubtitle.text, Scene.player.currentCash));
        Near(Scene.rightController.transform.position, held.transform.position);

#pragma warning disable CS0618
        // CS0618 is silenced around SpawnUpgrades. A deactivated table that spawns upgrades shows
        // itself, then moves down one floor once between 10.9 and 11.1 seconds have passed.
        GameObject table = new GameObject("UpgradeTable");
        table.SetActive(false);
        table.AddComponent<PerkUpgradeTable>().SpawnUpgrades();
#pragma warning restore CS0618
        Assert.True(table.activeSelf);
        EngineLoop.RunSeconds(10.9f);
        Assert.Equal(2, gh.currentFloor);
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal((3, "Floor 3", 7), (gh.currentFloor, gh.onScreenInfos.txtSubtitle.text, Scene.player.currentCash));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void EndRunButtonBringsThePlayerHomeWithResetStatsAndAnEmptyClosedInventory()
    {
        GameHandler gh = Play();
        EnterPortal();
        GameObject stored = new GameObject("Stored");
        gh.inventory.slots[1].objInSlot = stored;
        (Scene.player.health, Scene.player.currentCash, gh.currentFloor) = (1, 5, 3);
        Scene.rightController.PressButtonTwo();
        // The right controller's second button opens the inventory, which shows in the animator's
        // "opened" flag.
        Assert.True(gh.inventory.animo.GetBool("opened"));

        // The button rides on the quick menu, which pops up when the left controller is looked at.
        Transform left = Scene.leftController.transform, quick = Object.FindObjectOfType<QuickInventory>().transform;
        // The controller is turned so that the quick menu, after cancelling its local rotation,
        // faces along the line from headset to controller. Half a second later, the end-run button
        // must be active under the left controller and the menu at full scale.
        left.rotation = Quaternion.LookRotation(left.position - Scene.headset.position) * Quaternion.Inverse(quick.localRotation);
        EngineLoop.RunSeconds(0.5f);
        Assert.True(Scene.endRunButton.gameObject.activeInHierarchy);
        Assert.Same(Scene.leftController, Scene.endRunButton.GetComponentInParent<VRTK_ControllerEvents>());
        Assert.Equal(Vector3.one, quick.localScale);
        // Using the button ends the run within two frames. The world is cleared, the stored item
        // destroyed and the inventory closed. Health 1, cash 5 and floor 3 return to 6, 0 and 1.
        Scene.endRunButton.GetComponent<VRTK_InteractableObject>().Use(Scene.rightController.gameObject);
        EngineLoop.RunFrames(2);
        Assert.True(WorldCleared(gh) && stored == null && !gh.inventory.animo.GetBool("opened"));
        HeadsetOnStart();
        Assert.Equal((6, 0, 1), (Scene.player.health, Scene.player.currentCash, gh.currentFloor));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void DyingOrFallingIntoTheVoidEndsTheRunAndTheVoidDestroysAnythingElse()
    {
        GameHandler gh = Play();
        // The void's collider bounds give both the depth to drop the rig to and a spot for a test
        // rock.
        Bounds below = Object.FindObjectOfType<VoidClearer>().GetComponent<Collider>().bounds;
        // The first pass ends the run by the void and the second by damage, so the second pass
        // also starts a fresh run after a reset.
        foreach (bool byVoid in new[] { true, false })
        {
            EnterPortal();
            // Takes the room with the largest squared distance from the origin.
            Vector3 far = Util.GetAllRooms().Select(r => r.transform.position).OrderBy(p => p.sqrMagnitude).Last();
            Scene.player.currentCash = 5;
            // A gravity-free rock inside the void's bounds must be destroyed as well.
            GameObject rock = Obj("Rock", null, below.center + new Vector3(5, 0, 5));
            rock.AddComponent<BoxCollider>();
            rock.AddComponent<Rigidbody>().useGravity = false;
            // The other branch deals 6 damage, equal to the 6 health the first pass asserts after
            // its reset.
            if (byVoid)
                // Under the room farthest out, deep enough for the body, not for the hands.
                Scene.cameraRig.position = new Vector3(far.x, below.max.y - 1, far.z);
            else
                Scene.player.DoHit(null, 6, ATTACKTYPE.UNDEFINED, Vector3.zero);
            EngineLoop.RunFrames(4);
            Assert.True(WorldCleared(gh) && rock == null);
            HeadsetOnStart();
            Assert.Equal((6, 0), (Scene.player.health, Scene.player.currentCash));
        }
        Assert.Equal(0, Debug.errorCount);
    }

    // A room whose rule grows the init piece, then a "Block" piece at each of its connect points.
    static ComponentGenerator GrowingRoom(GameObject init, GameObject block)
    {
        // The room stands at (20, 0, 20). Block has no next rules, so growth stops after one layer
        // of blocks.
        GameObject go = Obj("Grown", null, new Vector3(20, 0, 20));
        go.AddComponent<Room>();
        RoomGeneratorRule rule = go.AddComponent<RoomGeneratorRule>();
        rule.ruleset = new[]
        {
            new RoomGeneratorRule.RoomGenRule { ruleName = "Init", possibleSpawns = new[] { init }, nextRules = new[] { new NextRule { nextName = "Block", probability = 1 } } },
            new RoomGeneratorRule.RoomGenRule { ruleName = "Block", possibleSpawns = new[] { block }, nextRules = new NextRule[0] }
        };
        ComponentGenerator gen = go.AddComponent<ComponentGenerator>();
        gen.generatorRule = rule;
        return gen;
    }

    // A piece prefab with its box, start connect point and connect points (at local positions, not turned).
    static RoomComponent Piece(string name, Vector3 start, params Vector3[] connects)
    {
        // Each piece has a 4-unit box, a Start child and one Connect child per position, and each
        // Connect carries RoomGenPosInfo.
        GameObject go = Obj(name, Scene.prefabRoot, Vector3.zero, "RoomComponent");
        go.AddComponent<BoxCollider>().size = Vector3.one * 4;
        RoomComponent piece = go.AddComponent<RoomComponent>();
        piece.startConnectPos = Obj("Start", go.transform, start).transform;
        piece.nextConnectPos = connects.Select(c => { GameObject p = Obj("Connect", go.transform, c); p.AddComponent<RoomGenPosInfo>(); return p.transform; }).ToArray();
        return piece;
    }

    [Fact]
    public void GrownPiecesMayOverlapOnlyThePieceTheyAttachToUnlessTheRuleSkipsTheCheck()
    {
        Play();
        // Both connect points are one spot inside the base: the first block overlaps its base, the second the first.
        GameObject init = Piece("Base", Vector3.zero, Vector3.right, Vector3.right).gameObject;
        // The block's start point is 2 left of its centre. Attaching it at the base's connect
        // point (21, 0, 20) puts its centre at (23, 0, 20), overlapping the 18-to-22 base by 1.
        // With the check on, only that first block survives; with it off, both are placed.
        GameObject block = Piece("Block", new Vector3(-2, 0, 0)).gameObject;
        foreach (bool check in new[] { true, false })
        {
            ComponentGenerator gen = GrowingRoom(init, block);
            gen.generatorRule.needsIntersectionCheck = check;
            gen.CreateRoomComponent();
            BoxCollider[] blocks = gen.GetComponentsInChildren<BoxCollider>().Where(b => b.name.StartsWith("Block")).ToArray();
            Assert.Equal(check ? 1 : 2, blocks.Length);
            Near(new Vector3(23, 0, 20), blocks[0].transform.position);
        }
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void AnOnlyOnceRuleGrowsOnceAndARerolledRuleKeepsToItsConnectPoint()
    {
        Play();
        GameObject init = Piece("Base", Vector3.zero, new Vector3(2, 0, 0), new Vector3(2, 0, 8)).gameObject;
        GameObject block = Piece("Block", new Vector3(-2, 0, 0)).gameObject;
        foreach (bool tied in new[] { false, true })
        {
            ComponentGenerator gen = GrowingRoom(init, block);
            RoomGeneratorRule.RoomGenRule start = gen.generatorRule.ruleset[0];
            // Marking the Block edge onlyOnce leaves a single block, although the base has connect
            // points at (2, 0, 0) and (2, 0, 8).
            start.nextRules[0].onlyOnce = true;
            if (tied)
            {
                // "Tied" may grow only at a connect point named "Far", which the base lacks.
                start.nextRules = start.nextRules.Append(new NextRule { nextName = "Tied", probability = 1, endPosNameConstraint = "Far" }).ToArray();
                // Tied spawns the block prefab too, so ignoring its name constraint would add a
                // second Block-named piece.
                gen.generatorRule.ruleset = gen.generatorRule.ruleset.Append(new RoomGeneratorRule.RoomGenRule { ruleName = "Tied", possibleSpawns = new[] { block }, nextRules = new NextRule[0] }).ToArray();
            }
            gen.CreateRoomComponent();
            Assert.Single(gen.GetComponentsInChildren<RoomComponent>(), c => c.name.StartsWith("Block"));
        }
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void PieceOptionsAreRolledWhenTheRoomIsGrownAndTheRandomPieceIsAttachedOnce()
    {
        Play();
        RoomComponent piece = Piece("Options", Vector3.zero);
        GameObject Child(string name) => Obj(name, piece.transform, Vector3.zero);
        // probToStay 0 and 1 make every option fixed: Gone is removed and Kept stays.
        piece.mayDeletes = new[]
        {
            new RoomComponent.MayDelete { probToStay = 0, objs = new[] { Child("Gone") } },
            new RoomComponent.MayDelete { probToStay = 1, objs = new[] { Child("Kept") } }
        };
        EitherOr choice = Child("Choice").AddComponent<EitherOr>();
        (choice.obj1, choice.obj2, choice.probabilityForFirst) = (Child("First"), Child("Second"), 1);
        Child("Rubble").AddComponent<ChanceToDestroyOnSpawn>().probabilityToStay = 0;
        Child("Pillar").AddComponent<ChanceToDestroyOnSpawn>().probabilityToStay = 1;
        RandomComponentAttach attach = piece.gameObject.AddComponent<RandomComponentAttach>();
        attach.attachPoint = Obj("Attach", piece.transform, new Vector3(0, 0, 2)).transform;
        attach.attachPoint.localRotation = Quaternion.Euler(0, 90, 0);
        // The lamp's start point, 0.5 left of its centre, must land on the attach point, turned 90
        // degrees with it.
        attach.possibleComponents = new[] { Piece("Lamp", new Vector3(-0.5f, 0, 0)) };

        // The options piece serves as both Init and Block, and GetComponentInChildren takes the
        // first grown one.
        ComponentGenerator gen = GrowingRoom(piece.gameObject, piece.gameObject);
        gen.CreateRoomComponent();
        EngineLoop.RunFrames(1);
        RoomComponent grown = gen.GetComponentInChildren<RoomComponent>();
        // Applying the options again must still leave a single Lamp(Clone). A frame is run before
        // listing because Unity removes destroyed objects only at the end of the frame.
        grown.ApplyComponentOptions();
        EngineLoop.RunFrames(1);
        Assert.Equal(new[] { "Attach", "Choice", "First", "Kept", "Lamp(Clone)", "Pillar", "Second-off" },
            grown.transform.Cast<Transform>().Select(t => t.name + (t.gameObject.activeSelf ? "" : "-off")).OrderBy(n => n, System.StringComparer.Ordinal));
        RoomComponent lamp = grown.transform.Find("Lamp(Clone)").GetComponent<RoomComponent>();
        Near(grown.transform.Find("Attach").position, lamp.startConnectPos.position);
        Assert.Equal(90, Mathf.Round(lamp.transform.eulerAngles.y));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void BlueprintTakesTheRoomsShapeAndIsExchangedForItTurnedOnItsPlaceWithItsInteriorGrown()
    {
        Play();
        // Uses the first prefab of the second room type, with its box centre moved to (2, 2, 0.5)
        // and no enemies.
        Room hall = Scene.worldGenerator.roomInfos[1].rooms[0].GetComponent<Room>();
        hall.GetComponent<BoxCollider>().center = new Vector3(2, 2, 0.5f);
        hall.amountOfEnemies = 0;
        GameObject bp = Object.Instantiate(Scene.worldGenerator.blueprintCreator, new Vector3(40, 0, 40), Quaternion.Euler(0, 90, 0));
        BlueprintCreator creator = bp.GetComponent<BlueprintCreator>();
        creator.reference = hall;
        creator.CreateBlprint();
        Room blueprint = bp.GetComponent<Room>();
        // Blueprint doors keep the room's order and orientation, with positions shifted by the
        // horizontal part of the box centre, (2, 0, 0.5).
        Assert.Equal(hall.doors.Select(d => (d.transform.localPosition - new Vector3(2, 0, 0.5f), d.orientation)), blueprint.doors.Select(d => (d.transform.localPosition, d.orientation)));
        Assert.Equal(new Vector3(8, 4, 12), bp.GetComponent<BoxCollider>().size);
        // The radius is half the box diagonal plus 4. The diagonal is sqrt(64 + 16 + 144) =
        // sqrt(224), about 14.97, so half is about 7.48 and the radius about 11.48.
        Assert.Equal(System.MathF.Sqrt(224) / 2 + 4, bp.GetComponent<SphereCollider>().radius, 3);

        // With spawnedRotation 1, the exchanged room stands turned 90 degrees with its box centred
        // at (40, 2, 40). Its floor piece is grown, and with zero enemies it gets no spawn
        // positions.
        blueprint.spawnedRotation = 1;
        creator.ExchangeBlueprintForOriginal();
        Room room = Util.GetAllRooms().Single().GetComponent<Room>();
        Assert.True(bp == null);
        Near(new Vector3(40, 2, 40), room.GetComponent<BoxCollider>().bounds.center);
        Assert.Equal(90, Mathf.Round(room.transform.eulerAngles.y));
        Assert.Contains(room.GetComponentsInChildren<RoomComponent>(), c => c.name == "Room8x12Floor(Clone)");
        Assert.Empty(room.GetComponentsInChildren<EnemySpawnPosition>());
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void CorridorPiecesOpenExactlyTowardsNeighbouringCellsAndRoomDoors()
    {
        Play();
        Transform parent = new GameObject("Corridors").transform;
        // A full 3x3 block with a room door between two cells, a 3x3 ring and a run of two between the doors of a room.
        var cells = new List<Vector3Int> { new Vector3Int(80, 0, 0), new Vector3Int(84, 0, 0) };
        // Skipping the centre cell (44, 0, 4) turns the second block into a ring.
        for (int x = 0; x < 3; x++)
            for (int z = 0; z < 3; z++)
            {
                cells.Add(new Vector3Int(4 * x, 0, 4 * z));
                if (x != 1 || z != 1) cells.Add(new Vector3Int(40 + 4 * x, 0, 4 * z));
            }
        GameObject roomObj = Obj("Room", null, new Vector3(82, 0, 20), "RoomBounds");
        roomObj.AddComponent<BoxCollider>();
        Room room = roomObj.AddComponent<Room>();
        // The doors at x 78 and 86 lie 2 beyond each end of the run of two. The one at (2, 0, 0)
        // lies between two cells of the full block.
        room.doors = new[] { Obj("Door", null, new Vector3(78, 0, 0)).AddComponent<Door>(), Obj("Door", null, new Vector3(86, 0, 0)).AddComponent<Door>(), Obj("Door", null, new Vector3(2, 0, 0)).AddComponent<Door>() };
        // Each blueprint receives the whole map from cells to blueprints while the others are
        // exchanged in turn.
        var added = cells.ToDictionary(c => c, c => Object.Instantiate(Scene.worldGenerator.corridor2Blueprint, c, Quaternion.identity, parent));
        foreach (GameObject blueprint in added.Values.ToArray())
            blueprint.GetComponent<BlueprintCreatorCorridor>().ExchangeBlueprintForOriginal(added);

        Transform[] pieces = parent.Cast<Transform>().ToArray();
        Assert.Equal(cells.Count, pieces.Length);
        foreach (Transform piece in pieces)
            foreach (Vector3 side in new[] { new Vector3(1, 0, 0), new Vector3(0, 0, -1), new Vector3(-1, 0, 0), new Vector3(0, 0, 1) })
            {
                // A side is open when a cell lies 4 away or a room door 2 away in that direction.
                // It is walled when a child named Wall lies more than 1 unit that way. Exactly one
                // of the two must hold for all four sides of every piece.
                bool open = cells.Any(c => Vector3.Distance(c, piece.position + side * 4) < 0.1f) || room.doors.Any(d => Vector3.Distance(d.transform.position, piece.position + side * 2) < 0.1f);
                bool walled = piece.Cast<Transform>().Any(w => w.name == "Wall" && Vector3.Dot(w.position - piece.position, side) > 1);
                Assert.True(open != walled, piece.name + " at " + piece.position + " towards " + side);
            }
        // Across the block, the ring and the run, exactly four corridor shapes appear.
        Assert.Equal(new[] { "FourWay", "Straight", "ThreeWay", "Turn" }, pieces.Select(p => p.name.Replace("CorridorNarrow", "").Replace("(Clone)", "")).Distinct().OrderBy(n => n, System.StringComparer.Ordinal));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void RoomSizeIsMeasuredFromTheMeshesOfItsChildren()
    {
        EngineLoop.Reset();
        GameObject go = Obj("Room", null, new Vector3(10, 0, 10));
        BoxCollider box = go.AddComponent<BoxCollider>();
        GameObject floor = Obj("Floor", go.transform, new Vector3(2, 0, 0));
        floor.transform.localScale = new Vector3(8, 1, 12);
        // A unit-cube mesh on a child scaled (8, 1, 12) and offset 2 along x must give a box of
        // size (8, 1, 12) centred at local (2, 0.5, 0). The room's own position of (10, 0, 10)
        // does not enter the result.
        floor.AddComponent<MeshFilter>().sharedMesh = new Mesh { vertices = new[] { new Vector3(-0.5f, -0.5f, -0.5f), new Vector3(0.5f, 0.5f, 0.5f) } };
        // A child whose MeshFilter has no mesh must leave the measured box unchanged.
        Obj("NoMesh", go.transform, Vector3.zero).AddComponent<MeshFilter>();
        go.AddComponent<Room>().CalculateSize();
        Near(new Vector3(2, 0.5f, 0), box.center);
        Near(new Vector3(8, 1, 12), box.size);
    }
}

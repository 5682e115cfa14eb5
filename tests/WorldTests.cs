/*
 * Runs the game world end to end in a simulated engine loop and checks the results. Most tests
 * call Play to build the scene, then move the headset with Walk or send events. They advance the
 * loop by frames or seconds and assert on transforms, played sounds, HUD images, textures and
 * editor data. The helpers build test rooms, trigger boxes and door props, and read a door's swing
 * from the local y angle of its leaf child. Every test except the last one asserts that
 * Debug.errorCount is zero, so any error logged during the run fails the test.
 */
using System.Linq;
using UnityEditor;
using UnityEngine;
using UnityEngine.UI;
using VRTK;
using Xunit;

public class WorldTests
{
    /// <summary>
    /// Builds the scene and lets three frames run before returning, so per-frame scene code has run
    /// before the test acts on it.
    /// </summary>
    static GameHandler Play()
    {
        GameHandler gh = Scene.Build();
        EngineLoop.RunFrames(3);
        return gh;
    }

    /// <summary>
    /// Only x and z vary; the headset is always placed at height 1.7. The loop then runs for the
    /// given time (default 2 s) so triggers, doors and footsteps can react.
    /// </summary>
    static void Walk(float x, float z, float seconds = 2)
    {
        Scene.headset.position = new Vector3(x, 1.7f, z);
        EngineLoop.RunSeconds(seconds);
    }

    /// <summary>
    /// SetParent with worldPositionStays false makes pos local to the parent. With a null parent it
    /// is the world position.
    /// </summary>
    static GameObject Obj(string name, Transform parent, Vector3 pos)
    {
        var go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        return go;
    }

    static BoxCollider Trigger(GameObject go, Vector3 size)
    {
        var box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = size;
        return box;
    }

    // A room at x 20 with a door prop at each position: a 3 m trigger and the swinging leaf as child 0.
    static Room DoorRoom(params Vector3[] doors)
    {
        GameObject go = Obj("Room", null, new Vector3(20, 0, 0));
        // Unity delays the activation callbacks of components added to an inactive object.
        // Activating the room only at the end means those callbacks see the door props, leaves and
        // openSound already in place.
        go.SetActive(false);
        Room room = go.AddComponent<Room>();
        foreach (Vector3 p in doors)
        {
            GameObject door = Obj("DoorProp", go.transform, p);
            Trigger(door, Vector3.one * 3);
            Obj("Leaf", door.transform, Vector3.zero);
            door.AddComponent<DoorPropRoomActivator>().openSound = new AudioClip { name = "Door" };
        }
        go.SetActive(true);
        return room;
    }

    /// <summary>
    /// Reads the local y angle of the door's first child, the leaf. Unity reports it in the range 0
    /// to 360.
    /// </summary>
    static float Leaf(Component door) => door.transform.GetChild(0).localEulerAngles.y;
    /// <summary>
    /// Counts a leaf within 6 degrees of 0 as shut on either side of the wrap, so 358 and 3 both
    /// count.
    /// </summary>
    static bool Shut(Component door) => Leaf(door) < 6 || Leaf(door) > 354;
    static GameObject BatPrefab => Scene.prefabRoot.Find("Bat").gameObject;

    [Fact]
    public void WalkingStepsOnTheGroundsSoundAndHitsShowOnTheHud()
    {
        GameHandler gh = Play();
        PlayerLiving player = Scene.player;
        // Gives the home base floor the grass material, so the short walk onto it is expected to
        // play exactly one stepGrass sound.
        Scene.homeBase.transform.Find("Floor").GetComponent<Collider>().sharedMaterial = player.stepGrassMaterial;
        AudioSource.played.Clear();
        Walk(1, Scene.homeBase.transform.position.z - 2, 0.1f);
        Assert.Equal(new[] { player.stepGrass }, AudioSource.played);

        // After one frame, a lightning hit of 1 is expected to tint the overlay cyan at alpha 0.4
        // to 0.5 and turn the third heart to half. One second later the overlay alpha must be back
        // at 0.
        player.DoHit(null, 1, ATTACKTYPE.LIGHTING, player.transform.position);
        EngineLoop.RunFrames(1);
        Color flash = player.playerHitEffect.overlay.color;
        Assert.Equal((Color.cyan.r, Color.cyan.g, Color.cyan.b), (flash.r, flash.g, flash.b));
        Assert.InRange(flash.a, 0.4f, 0.5f);
        Image[] hearts = Object.FindObjectOfType<UI_HP>().GetComponentsInChildren<Image>();
        Assert.Equal(new[] { "HPFull", "HPFull", "HPHalf" }, hearts.Select(h => h.sprite.name));
        EngineLoop.RunSeconds(1);
        Assert.Equal(0, player.playerHitEffect.overlay.color.a);

        LivingBase bat = Object.Instantiate(BatPrefab, new Vector3(0, 1.5f, -80), Quaternion.identity).GetComponent<LivingBase>();
        EngineLoop.RunFrames(1);
        // The sword hit from the right hand should spawn a red splash reading "1". After 1.1 s the
        // splash must be destroyed, which Unity's overloaded == null detects.
        bat.DoHit(Scene.rightHand.gameObject, 1, ATTACKTYPE.SWORD, bat.transform.position);
        HitSplash splash = Object.FindObjectOfType<HitSplash>();
        Assert.Equal("1", splash.GetComponent<TMPro.TextMeshPro>().text);
        Assert.Equal(Color.red, splash.GetComponent<TMPro.TextMeshPro>().color);
        EngineLoop.RunSeconds(1.1f);
        Assert.True(splash == null);

        // Walking to the generated dungeon's z and then to (1, 0.5) is expected to show the
        // dungeon title and the minimap. It should also play a single stone step, checked after
        // the played list is cleared.
        Walk(0, Scene.generateDungeon.transform.position.z, 1.5f);
        AudioSource.played.Clear();
        Walk(1, 0.5f, 0.1f);
        Assert.True(gh.onScreenInfos.txtTitle.enabled);
        Assert.Equal("Overgrown Dungeon", gh.onScreenInfos.txtTitle.text);
        Assert.True(gh.minimap.gameObject.activeSelf);
        var map = (Texture2D)gh.minimap.mapImage.texture;
        int[,] cells = gh.worldGenerator.GetMap();
        // The minimap texture must be exactly as large as the generator's cell grid, one pixel per
        // cell.
        Assert.Equal((cells.GetLength(0), cells.GetLength(1)), (map.width, map.height));
        // Pixel index i maps to x = i % width and y = i / width. With width 10, index 23 reads
        // pixel (3, 2).
        var drawn = Enumerable.Range(0, map.width * map.height).Select(i => map.GetPixel(i % map.width, i / map.width)).ToList();
        Assert.Contains(Color.white, drawn);
        Assert.Contains(Color.yellow, drawn);
        Assert.Equal(player.stepStone, AudioSource.played.Single(c => c.name.StartsWith("Step")));
        EngineLoop.RunSeconds(3);
        Assert.False(gh.onScreenInfos.txtTitle.enabled);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void RoomDoorSwingsOpenOnThePlayersSideAndStaysShutWhileWatchedEnemiesLive()
    {
        Play();
        var door = DoorRoom(Vector3.zero).GetComponentInChildren<DoorPropRoomActivator>();
        // The room sits at x 20, so its door is at world x 20. Its 3 m trigger spans x 18.5 to
        // 21.5. From x 21 the leaf is expected near 255 degrees, and from x 19 near 105, so it
        // swings the other way when the player is on the other side.
        Walk(21, 0);
        Assert.InRange(Leaf(door), 251, 259);
        // x 30 is outside the trigger, so after 2 s the leaf must be back to shut.
        Walk(30, 0);
        Assert.True(Shut(door));
        Walk(19, 0);
        Assert.InRange(Leaf(door), 101, 109);
        Walk(30, 0);

        // The bat is placed at z 60, far from the door, so only the watch link can affect the
        // door.
        LivingBase bat = Object.Instantiate(BatPrefab, new Vector3(20, 1.5f, 60), Quaternion.identity).GetComponent<LivingBase>();
        EngineLoop.RunFrames(1);
        // While a watched enemy is alive, the player standing in the trigger must not open the
        // door. After a 100 damage hit and 2 s, the door is expected to open again.
        door.AddObjectsToWatch(bat);
        Walk(21, 0);
        Assert.True(Shut(door));
        bat.DoHit(Scene.rightHand.gameObject, 100);
        EngineLoop.RunSeconds(2);
        Assert.InRange(Leaf(door), 251, 259);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void SpawnMonstersButtonShutsTheRoomsDoorsUntilItsMonstersDie()
    {
        Play();
        Room room = DoorRoom(Vector3.zero, new Vector3(0, 0, 8));
        var spawner = room.gameObject.AddComponent<ButtonReceiverSpawnMonsters>();
        spawner.correspondingRoom = room;
        // The spawn point is at local (0, 1, 60), so the room's spawned bat appears far from both
        // doors.
        spawner.spawnInfos = new[] { new ButtonReceiverSpawnMonsters.SpawnInfo { spawnPos = Obj("Spawn", room.transform, new Vector3(0, 1, 60)).transform, enemyToSpawn = BatPrefab } };
        // The button ends up at world (21, 0, 1.3) with a 0.4 m trigger. Walking to (21, 1.3)
        // presses it while the player is still inside door 0's trigger.
        GameObject button = Obj("Button", Obj("ButtonBase", room.transform, new Vector3(1, 0, 1.3f)).transform, Vector3.zero);
        Trigger(button, Vector3.one * 0.4f);
        button.AddComponent<ButtonActivator>().receivers = new ButtonReceiver[] { spawner };
        var doors = room.GetComponentsInChildren<DoorPropRoomActivator>();

        Walk(21, 0);
        Assert.InRange(Leaf(doors[0]), 251, 259);
        // Pressing the button must shut the door the player stands at and also door 1 at z 8. Both
        // must reopen once the spawned bat is hit for 100.
        Walk(21, 1.3f);
        Assert.True(Shut(doors[0]));
        Walk(21, 8);
        Assert.True(Shut(doors[1]));
        Object.FindObjectOfType<EnemyBat>().DoHit(Scene.rightHand.gameObject, 100);
        Walk(21, 0);
        Assert.InRange(Leaf(doors[0]), 251, 259);
        Walk(21, 8);
        Assert.InRange(Leaf(doors[1]), 251, 259);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void GeneratorDoorsTurnToTheirMarkerAndCloseAndReopenAsOne()
    {
        Play();
        GameObject prefab = Obj("IngameDoor", Scene.prefabRoot, Vector3.zero);
        var d = prefab.AddComponent<DoorIngameObj>();
        d.meshFilter = prefab.AddComponent<MeshFilter>();
        d.closedMesh = new Mesh();
        d.openedMesh = new Mesh();
        d.closedCollider = prefab.AddComponent<BoxCollider>();
        d.doorObj = Obj("Door", prefab.transform, Vector3.zero);
        Obj("Leaf", d.doorObj.transform, Vector3.zero);
        d.doorActivator = d.doorObj.AddComponent<DoorPropRoomActivator>();
        d.setActiveOnClose = new[] { Obj("Wall", prefab.transform, Vector3.zero) };
        GameObject marker = Obj("Marker", null, new Vector3(40, 0, 0));
        marker.tag = "DoorMarker";
        marker.AddComponent<Door>().orientation = DOORDIRECTION.NORTH;
        GameObject parent = Obj("Doors", null, Vector3.zero);

        // The first position coincides with the marker whose orientation is NORTH. The test
        // expects y rotations of 0 and 90, in that order.
        Scene.worldGenerator.InstantiateDoors(new System.Collections.Generic.List<Vector3> { new Vector3(40, 0, 0), new Vector3(44, 0, 0) }, prefab, parent);
        var doors = parent.GetComponentsInChildren<DoorIngameObj>();
        Assert.Equal(new[] { 0f, 90f }, doors.Select(x => Mathf.Round(x.transform.eulerAngles.y)));
        foreach (DoorIngameObj door in doors)
        {
            (bool, bool, bool, bool, Mesh) State() => (door.doorActivator.enabled, door.doorObj.activeSelf, door.closedCollider.enabled, door.setActiveOnClose[0].activeSelf, door.meshFilter.sharedMesh);
            Assert.Equal((true, true, false, false, d.openedMesh), State());
            door.CloseDoor();
            Assert.Equal((false, false, true, true, d.closedMesh), State());
            door.OpenDoor();
            Assert.Equal((true, true, false, false, d.openedMesh), State());
        }
        Assert.Equal(0, Debug.errorCount);
    }

#pragma warning disable CS0612, CS0618
    [Fact]
    public void LockedProximityDoorWaitsForOpenAndUsedDoorHalfOpensOnlyWhileTheOtherIsShut()
    {
        Play();
        GameObject go = Obj("ProximityDoor", null, new Vector3(40, 0, 10));
        Trigger(go, Vector3.one * 3);
        Obj("Leaf", go.transform, Vector3.zero);
        var prox = go.AddComponent<DoorProximityOpen>();
        GameObject lockObj = Obj("Lock", null, Vector3.zero);
        lockObj.SetActive(false);
        // With a lock assigned, standing inside the trigger is expected to leave the door shut.
        // Only an explicit Open swings it to about 255 degrees.
        prox.correspondingLock = lockObj.AddComponent<Lock>();
        Walk(40, 11);
        Assert.True(Shut(prox));
        prox.Open();
        EngineLoop.RunSeconds(2);
        Assert.InRange(Leaf(prox), 251, 259);
        // Walking to z 20 for 4 s leaves the trigger, and the door must close again.
        Walk(40, 20, 4);
        Assert.True(Shut(prox));

        DoorPropOpenable Half(bool left)
        {
            // Each half sits under its own hinge at x 50, at z 0 or 2. The swing is read from the
            // hinge, its parent.
            GameObject half = Obj("Half", Obj("Hinge", null, new Vector3(50, 0, left ? 0 : 2)).transform, Vector3.zero);
            half.AddComponent<VRTK_InteractableObject>().isUsable = true;
            DoorPropOpenable o = half.AddComponent<DoorPropOpenable>();
            o.leftSide = left;
            return o;
        }
        DoorPropOpenable l = Half(true), r = Half(false);
        // The two halves are linked both ways. Although both are used, only the left must open,
        // and the right hinge must stay at 0 because its partner is open.
        l.other = r;
        r.other = l;
        GameObject hand = Scene.rightController.gameObject;
        l.GetComponent<VRTK_InteractableObject>().Use(hand);
        r.GetComponent<VRTK_InteractableObject>().Use(hand);
        EngineLoop.RunSeconds(2);
        Assert.InRange(l.transform.parent.localEulerAngles.y, 251, 259);
        Assert.Equal((true, false, 0f), (l.opened, r.opened, r.transform.parent.localEulerAngles.y));
        Assert.Equal(0, Debug.errorCount);
    }
#pragma warning restore CS0612, CS0618

    [Fact]
    public void RuleGraphEditorDragsRenamesConnectsAndRemovesRules()
    {
        Play();
        RoomGeneratorRule rules = Scene.worldGenerator.roomInfos[0].rooms[0].GetComponent<RoomGeneratorRule>();
        // Nodes 1 and 2 are pinned to known positions so the clicks below hit them. Node 1's
        // header is 100 across and 25 down from (300, 0).
        rules.ruleset[1].nodePos = new Vector2(300, 0);
        rules.ruleset[2].nodePos = new Vector2(300, 100);
        RuleGraphEditor.Open(new MenuCommand(rules));
        var w = EditorWindow.GetWindow<RuleGraphEditor>();
        void Send(EventType type, float x = 0, float y = 0, int button = 0, KeyCode key = KeyCode.None) =>
            w.SendEvent(new Event { type = type, button = button, mousePosition = new Vector2(x, y), delta = new Vector2(x, y), keyCode = key });

        Send(EventType.MouseDown, 400, 25);
        Send(EventType.MouseDrag, 0, 200);
        Send(EventType.MouseUp);
        Assert.Equal(new Vector2(300, 200), rules.ruleset[1].nodePos);
        // Typed while node 1 is selected. The result must be named DecX, so the Y after Return is
        // expected not to reach the name.
        foreach (KeyCode k in new[] { KeyCode.Backspace, KeyCode.X, KeyCode.Return, KeyCode.Y })
            Send(EventType.KeyDown, key: k);
        Send(EventType.Repaint);
        Assert.Equal(new[] { "DecX", "Loot" }, rules.GetNextRulesOf("Floor").Select(r => r.ruleName));

        // The first click lands on node 1 at its new place; the second lands on node 2 at (300,
        // 100). Together they are expected to link DecX to Loot.
        Send(EventType.MouseDown, 497, 225);
        Send(EventType.MouseDown, 303, 125);
        Assert.Equal(new[] { "Loot" }, rules.GetNextRulesOf("DecX").Select(r => r.ruleName));

        // A left click selects node 2, and a right click opens the menu whose "Remove node" entry
        // deletes it. The removal must also drop the links that pointed to it.
        Send(EventType.MouseDown, 400, 125);
        Send(EventType.MouseDown, 400, 125, 1);
        GenericMenu.shown.Click("Remove node");
        Send(EventType.Repaint);
        Assert.Equal(new[] { "Floor", "DecX" }, rules.ruleset.Select(r => r.ruleName));
        Assert.Equal(new[] { "DecX" }, rules.GetNextRulesOf("Floor").Select(r => r.ruleName));
        Assert.Empty(rules.ruleset[1].nextRules);

        // The test expects a click at (250, 125), outside node 2's former area, to clear Floor's
        // outgoing links.
        Send(EventType.MouseDown, 250, 125);
        Assert.Empty(rules.ruleset[0].nextRules);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void PortalCameraMirrorsTheMainCameraThroughTheDestinationWithItsPlaneAsNearClip()
    {
        Play();
        GameObject portal = Obj("Portal", null, Vector3.zero);
        var pc = portal.AddComponent<PortalCamera>();
        pc.MainCamera = Scene.headset.GetComponent<Camera>();
        pc.PortalCameras = new[] { Obj("PortalCamera", null, Vector3.zero).AddComponent<Camera>() };
        pc.Source = Obj("Source", null, new Vector3(0, 0, 10)).transform;
        pc.Destination = Obj("Destination", null, new Vector3(50, 0, 0)).transform;
        // Destination faces +x, so its plane is x = 50.
        pc.Destination.rotation = Quaternion.Euler(0, 90, 0);
        Scene.headset.position = new Vector3(1, 1.7f, 5);
        Scene.headset.rotation = Quaternion.identity;
        EngineLoop.RunFrames(1);

        Camera cam = pc.PortalCameras[0];
        // The headset's offset from the source, (1, 1.7, -5), is expected to be turned by the
        // destination's 90 degrees plus a half turn, giving (5, 1.7, 1). Added to (50, 0, 0), that
        // is (55, 1.7, 1), with forward -x.
        Assert.True(Vector3.Distance(new Vector3(55, 1.7f, 1), cam.transform.position) < 1e-3f);
        Assert.True(Vector3.Distance(new Vector3(-1, 0, 0), cam.transform.forward) < 1e-3f);
        Matrix4x4 toClip = cam.projectionMatrix * cam.worldToCameraMatrix;
        // Clip z of -1 is the near plane, so a point on the destination plane must map to it.
        // Points beyond it, at x 45, must fall inside -1 to 1, and points at x 52, behind the
        // plane, must fall below -1.
        Assert.Equal(-1, toClip.MultiplyPoint(new Vector3(50, 2, 1.5f)).z, 3);
        Assert.InRange(toClip.MultiplyPoint(new Vector3(45, 2, 1.5f)).z, -1, 1);
        Assert.True(toClip.MultiplyPoint(new Vector3(52, 2, 1.5f)).z < -1);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void ViveControllersSwitchTheTouchpadsToPress()
    {
        // Scene.Build without a controller type is expected to give a setup where both touchpads
        // activate on press. Oculus Touch leaves them Undefined.
        GameHandler gh = Scene.Build();
        Assert.Equal((VRTK_ControllerEvents.ButtonAlias.TouchpadPress, VRTK_ControllerEvents.ButtonAlias.TouchpadPress),
            (gh.leftTouchpadControl.primaryActivationButton, gh.rightTouchpadControl.primaryActivationButton));
        gh = Scene.Build(SDK_BaseController.ControllerType.Oculus_OculusTouch);
        Assert.Equal(VRTK_ControllerEvents.ButtonAlias.Undefined, gh.leftTouchpadControl.primaryActivationButton);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void HeartsShowAHalfForOddHealthAndRebuildWhenMaxHealthChanges()
    {
        Play();
        UI_HP hp = Object.FindObjectOfType<UI_HP>();
        // Runs one frame before reading, so the HP display has caught up with the health just set.
        string[] Hearts() { EngineLoop.RunFrames(1); return hp.GetComponentsInChildren<Image>().Select(h => h.sprite.name).ToArray(); }
        Assert.Equal(new[] { "HPFull", "HPFull", "HPFull" }, Hearts());
        Scene.player.health = 3;
        // The expected hearts give two health points to each heart. Health 3 gives full, half,
        // empty; max 9 gives five hearts, and health 8 fills four of them.
        Assert.Equal(new[] { "HPFull", "HPHalf", "HPEmpty" }, Hearts());
        Scene.player.maxHealth = 9;
        Scene.player.health = 8;
        Assert.Equal(new[] { "HPFull", "HPFull", "HPFull", "HPFull", "HPEmpty" }, Hearts());
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void DoorFindsItsWallAndIsWalledOrRemovedByWhatLiesOutside()
    {
        // No scene is built here: only the loop is reset, so Door is tested on its own against a
        // plain bounds.
        EngineLoop.Reset();
        // The room spans -4 to 4 on x and z. The expected faces are: +x NORTH, -x SOUTH, +z WEST,
        // -z EAST. A door at x 20, off every face, keeps its previous SOUTH.
        Bounds room = new Bounds(new Vector3(0, 2, 0), new Vector3(8, 4, 8));
        Door At(float x, float z, DOORDIRECTION was = DOORDIRECTION.EAST)
        {
            Door d = Obj("Door", null, new Vector3(x, 0, z)).AddComponent<Door>();
            d.orientation = was;
            d.CalcDirection(room);
            return d;
        }
        Assert.Equal(new[] { DOORDIRECTION.NORTH, DOORDIRECTION.SOUTH, DOORDIRECTION.WEST, DOORDIRECTION.EAST, DOORDIRECTION.SOUTH },
            new[] { At(4, 2), At(-4, -2), At(2, 4), At(-2, -4, DOORDIRECTION.NORTH), At(20, 0, DOORDIRECTION.SOUTH) }.Select(d => d.orientation));

        // The corridor's default 1 m box sits just outside the +x face, next to the facing door.
        // The other piece has no collider and lies next to the open door.
        GameObject corridor = Obj("Corridor", null, new Vector3(5.2f, 0.5f, 2));
        corridor.AddComponent<BoxCollider>();
        GameObject[] pieces = { corridor, Obj("NoCollider", null, new Vector3(-5, 0.5f, -2)) };
        Door facing = At(4, 2), open = At(-4, -2), bare = At(2, 4);
        facing.noCorridorWallObj = Obj("Wall", facing.transform, Vector3.zero);
        open.noCorridorWallObj = Obj("Wall", open.transform, Vector3.zero);
        open.noCorridorWallObj.SetActive(false);
        foreach (Door d in new[] { facing, open, bare })
            d.CheckForCloseWall(pieces);
        // The door with a corridor in front is expected to be destroyed. The door without a wall
        // object must survive.
        Assert.True(facing == null && bare != null);
        // The open door, with nothing solid outside it, must have its wall turned on and rotated
        // to 90 degrees.
        Assert.True(open.noCorridorWallObj.activeSelf);
        Assert.Equal(90, Mathf.Round(open.noCorridorWallObj.transform.eulerAngles.y));
    }
}

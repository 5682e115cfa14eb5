// The game's scene and the prefabs that src/ expects, built in code with blank placeholder art and wired as the
// inspector would wire them. Prefabs live under an inactive root; the scene is built under an inactive root and
// then activated, so that Awake and OnEnable find their fields set, as when Unity loads a scene.
using System;
using System.Collections;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using VRTK;

/// <summary>
/// Build creates the whole scene and its prefabs in one call. The pieces that runs and tests drive
/// are kept in the static fields below, and each Build overwrites them.
/// </summary>
public static class Scene
{
    // What a run or a test drives: the rig, the headset, the controllers, the end-run button and the objects of the home base.
    public static GameHandler gameHandler;
    /// <summary>
    /// This is the inactive parent of every prefab. It is set before anything calls Prefab or
    /// passes it to DungeonPrefabs.
    /// </summary>
    public static Transform prefabRoot;
    public static Transform cameraRig;
    public static Transform headset;
    public static VRTK_ControllerEvents leftController;
    public static VRTK_ControllerEvents rightController;
    public static HandBase leftHand;
    public static HandBase rightHand;
    public static PlayerLiving player;
    public static ButtonEndRun endRunButton;
    public static GameObject homeBase;
    public static Transform startPosition;
    public static InteractGenerateDungeon generateDungeon;
    public static BuyItem shopStand;
    public static Settings settings;
    public static SettingsItem[] settingsItems;
    public static UpgradeOrb[] upgradeOrbs;
    /// <summary>
    /// The same generator is also stored on GameHandler. DungeonPrefabs.Build fills its prefab
    /// fields.
    /// </summary>
    public static WorldGenerator worldGenerator;

    /// <summary>
    /// These materials are recreated on every Build. Stone, wood and flesh feed the impact handler;
    /// stone, wood and grass pick the player's step sounds; flesh is the player's hit impact type;
    /// and stone lines the home base floor. They must exist before ImpactHandlerOn and BuildRig
    /// run.
    /// </summary>
    static PhysicMaterial stone, wood, grass, flesh;

    public static GameHandler Build(SDK_BaseController.ControllerType controllerType = SDK_BaseController.ControllerType.SteamVR_ViveWand)
    {
        // The loop, the VRTK setup, the haptics record and the error count are cleared, so a
        // second Build starts with nothing left over. Program's exit code is read from errorCount
        // after the run.
        EngineLoop.Reset();
        VRTK_SDKManager.UnloadSetup();
        VRTK_ControllerHaptics.lastPulse.Clear();
        Debug.errorCount = 0;

        // The project's layers.
        Array.Clear(LayerMask.layerNames, 0, LayerMask.layerNames.Length);
        // After the clear, layers 3, 6 and 7 and every layer above 10 have no name. "UI" is 5,
        // "Ground" 8 and "Static" 9, and every NameToLayer and GetMask call later in Build depends
        // on this table being filled first.
        LayerMask.layerNames[0] = "Default";
        LayerMask.layerNames[1] = "TransparentFX";
        LayerMask.layerNames[2] = "Ignore Raycast";
        LayerMask.layerNames[4] = "Water";
        LayerMask.layerNames[5] = "UI";
        LayerMask.layerNames[8] = "Ground";
        LayerMask.layerNames[9] = "Static";
        LayerMask.layerNames[10] = "Enemy";

        stone = new PhysicMaterial("Stone");
        wood = new PhysicMaterial("Wood");
        grass = new PhysicMaterial("Grass");
        flesh = new PhysicMaterial("Flesh");

        // Build never activates this root, so prefabs made under it stay inactive.
        GameObject prefabs = new GameObject("Prefabs");
        prefabs.SetActive(false);
        prefabRoot = prefabs.transform;
        // The scene root stays inactive until every field below has been set.
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);
        Transform root = scene.transform;

        // Managers first, so their Awake runs before the OnEnable of everything that uses them.
        GameObject managers = Obj("GameHandler", root, Vector3.zero);
        GameHandler gh = gameHandler = Add<GameHandler>(managers);
        Add<AudioManager>(managers);
        gh.impactHandler = ImpactHandlerOn(managers);
        gh.dropTables = Add<DropTables>(managers);
        gh.progressHandler = Add<ProgressHandler>(managers);
        // There are three progress items, priced 10, 15 and 10. BuildHomeBase makes one upgrade
        // orb for each, in this order.
        gh.progressHandler.progressItems = new[]
        {
            Progress("EXPLORERHEART", "Explorer's Heart", "One more heart on every run", 10),
            Progress("EXPLORERWRATH", "Explorer's Wrath", "One more damage of every kind", 15),
            Progress("EXPLORERWIT", "Explorer's Wit", "Shop prices 10% lower", 10)
        };
        gh.itemHighlightColor = Color.yellow;
        // The hit splash, the exclamation mark and the spawn particles are made as prefabs under
        // the inactive root.
        gh.hitSplash = HitSplashPrefab();
        gh.exclamationMark = Prefab("ExclamationMark");
        Add<TextMeshPro>(gh.exclamationMark).text = "!";
        gh.enemySpawnParticles = Prefab("EnemySpawnParticles");
        Add<ParticleSystem>(gh.enemySpawnParticles);
        // One drop table, named SHOP_DEFAULT, holds the apple and the heart crystal from
        // ShopItems.
        gh.dropTables.tables = new[] { new DropTables.Table { name = "SHOP_DEFAULT", items = ShopItems() } };

        // These calls depend on each other's results. BuildRig sets headset and player, which
        // BuildHud and BuildVrtkScripts use. BuildVrtkScripts sets settings, which the tunnel
        // overlay and the settings board in BuildHomeBase use.
        BuildRig(root, gh);
        BuildHud(root, gh);
        BuildInventory(root, gh);
        BuildVrtkScripts(root, gh, out GameObject tunnelOwner);
        // The tunnel overlay goes on the headset object that BuildVrtkScripts hands back, and
        // Settings keeps a reference to it.
        settings.vrtkTunnelOverlay = Add<VRTK_TunnelOverlay>(tunnelOwner);
        BuildHomeBase(root, gh);

        GameObject world = Obj("WorldGenerator", root, Vector3.zero);
        worldGenerator = gh.worldGenerator = Add<WorldGenerator>(world);
        gh.navMeshSurface = Add<NavMeshSurface>(world);
        // DungeonPrefabs.Build needs prefabRoot and the layer table, both of which are set above.
        DungeonPrefabs.Build(prefabRoot, worldGenerator);

        // The void, a good way below where dungeons are built: whatever falls off ends in it.
        GameObject voidObj = Obj("Void", root, new Vector3(0, -50, 0));
        BoxCollider voidBox = Add<BoxCollider>(voidObj);
        voidBox.isTrigger = true;
        // The box is centred at y -50, so it covers y -55 to -45 and x, z within ±2000. That range
        // includes the home base at z -1000.
        voidBox.size = new Vector3(4000, 10, 4000);
        Add<VoidClearer>(voidObj);

        // The SDK tells ControllerDependency which controllers are in use (Vive wands switch the touchpad buttons).
        ControllerDependency dependency = Add<ControllerDependency>(Obj("ControllerDependency", root, Vector3.zero));
        // Only the Vive wand has an entry. For it, GameHandler gets "VIVE" through
        // OnControllerSet.
        var onVive = new ControllerDependency.Dependency { controllerType = SDK_BaseController.ControllerType.SteamVR_ViveWand, onThisController = new UnityEvent() };
        onVive.onThisController.AddListener(() => gh.OnControllerSet("VIVE"));
        dependency.dependencies = new[] { onVive };

        // Activation runs after every field is set. LoadSetup then follows with the requested
        // controller type, which is Vive wands unless the caller passes another.
        scene.SetActive(true);
        VRTK_SDKManager.LoadSetup(controllerType);
        return gh;
    }

    // The tracked rig with its body physics: headset, controllers with their hands, grab and inventory toucher, and the
    // player's body from the floor up to the headset.
    static void BuildRig(Transform root, GameHandler gh)
    {
        // The rig sits at the scene origin, tagged CameraRig, and carries the body physics.
        GameObject rig = Obj("[CameraRig]", root, Vector3.zero, "CameraRig");
        cameraRig = rig.transform;
        Add<VRTK_BodyPhysics>(rig);
        // The headset sits 1.7 up on the rig and is tagged MainCamera.
        GameObject eye = Obj("Camera (eye)", cameraRig, new Vector3(0, 1.7f, 0), "MainCamera");
        Add<Camera>(eye);
        headset = eye.transform;
        gh.playerHeadset = headset;
        gh.cameraRig = cameraRig;

        // The controllers sit 0.25 to either side, 1.1 up and 0.3 forward. Each call hands back
        // its HandBase through the out parameter.
        leftController = Controller("Controller (left)", new Vector3(-0.25f, 1.1f, 0.3f), SDK_BaseController.ControllerHand.Left, out leftHand);
        rightController = Controller("Controller (right)", new Vector3(0.25f, 1.1f, 0.3f), SDK_BaseController.ControllerHand.Right, out rightHand);
        gh.leftControllerEvents = leftController;
        gh.rightControllerEvents = rightController;
        gh.leftHandObject = leftHand.gameObject;
        gh.rightHandObject = rightHand.gameObject;

        // The body is a sibling of the rig, not its child. Its trigger centre is at 0.8 + 0.05 and
        // its height is 1.7, so it spans y 0 to 1.7, the headset's height.
        GameObject body = Obj("PlayerCollisionObject", root, new Vector3(0, 0.8f, 0), "PlayerCollisionObject");
        BoxCollider box = Add<BoxCollider>(body);
        box.isTrigger = true;
        box.center = new Vector3(0, 0.05f, 0);
        box.size = new Vector3(0.4f, 1.7f, 0.4f);
        Add<Rigidbody>(body).isKinematic = true;
        player = gh.playerLiving = Add<PlayerLiving>(body);
        // Health starts full, at 6.
        player.maxHealth = player.health = 6;
        player.hitCooldown = 1f;
        player.hitImpactType = flesh;
        player.destroyOnDeath = false;
        player.knockbackStrength = 4f;
        player.shootCooldown = 0.7f;
        player.bulletDistance = 5;
        player.bulletSpeed = 15f;
        player.damageVariation = 0.3f;
        player.beheadingChanceMultiplier = 1f;
        player.temporaryEffectRadius = 2f;
        player.stepStone = Clip("StepStone");
        player.stepWood = Clip("StepWood");
        player.stepGrass = Clip("StepGrass");
        player.stepStoneMaterial = stone;
        player.stepWoodMaterial = wood;
        player.stepGrassMaterial = grass;
        player.stepVolume = 0.5f;
        player.stepSoundDistance = 0.7f;
        player.fireEffect = Prefab("PlayerFire");
        Add<ParticleSystem>(player.fireEffect);
        Add<Light>(player.fireEffect);
        player.poisonEffect = Prefab("PlayerPoison");
        Add<ParticleSystem>(player.poisonEffect);

        // RoomActivator is placed once, at the headset's build-time position (0, 1.7, 0). It is a
        // child of the scene root, not of the headset.
        gh.roomActivator = Obj("RoomActivator", root, headset.position).transform;
    }

    static VRTK_ControllerEvents Controller(string name, Vector3 pos, SDK_BaseController.ControllerHand side, out HandBase hand)
    {
        GameObject go = Obj(name, cameraRig, pos);
        VRTK_ControllerEvents events = Add<VRTK_ControllerEvents>(go);
        events.hand = side;
        bool left = side == SDK_BaseController.ControllerHand.Left;

        // Child 0: the bare hand, a sword of its own; child 1: the grab; child 2: what touches inventory and shop.
        GameObject handObj = Obj(left ? "LeftHand" : "RightHand", go.transform, Vector3.zero, "PlayerHands");
        Add<VRTK_InteractableObject>(handObj);
        BoxCollider fist = Add<BoxCollider>(handObj);
        fist.isTrigger = true;
        fist.size = new Vector3(0.1f, 0.1f, 0.15f);
        Add<Rigidbody>(handObj).isKinematic = true;
        hand = Add<HandBase>(handObj);
        hand.leftHand = left;
        hand.showHightlightInfo = false;
        hand.canBePutInInventory = false;
        hand.displayName = "Hand";
        hand.damage = 1;
        // The hand gets two Velocity components: one on the hand as the handle, and one on a
        // Knuckles child 0.06 forward as the tip.
        hand.handleVelocity = Add<Velocity>(handObj);
        hand.tipVelocity = Add<Velocity>(Obj("Knuckles", handObj.transform, new Vector3(0, 0, 0.06f)));

        Add<VRTK_InteractGrab>(Obj("InteractGrab", go.transform, Vector3.zero));

        // The toucher is tagged InventoryToucher and is a 0.05 radius trigger on a kinematic body.
        GameObject toucher = Obj("InventoryToucher", go.transform, Vector3.zero, "InventoryToucher");
        SphereCollider touch = Add<SphereCollider>(toucher);
        touch.isTrigger = true;
        touch.radius = 0.05f;
        Add<Rigidbody>(toucher).isKinematic = true;
        return events;
    }

    // Head-up display: hearts, on-screen infos, minimap, hit flash; the item info panel that follows touched items.
    static void BuildHud(Transform root, GameHandler gh)
    {
        // The HUD is a child of the headset, half a unit in front of it. Its 0.001 scale makes
        // 1000 UI units one world unit.
        GameObject hud = Ui("HUD", headset);
        hud.transform.localPosition = new Vector3(0, 0, 0.5f);
        hud.transform.localScale = Vector3.one * 0.001f;

        UI_HP hp = Add<UI_HP>(Ui("HP", hud.transform));
        hp.spriteHPFull = new Sprite { name = "HPFull" };
        hp.spriteHPHalf = new Sprite { name = "HPHalf" };
        hp.spriteHPEmpty = new Sprite { name = "HPEmpty" };
        // The heart template is parented under prefabRoot, not the HUD, so it stays inactive with
        // the other prefabs. It has an Image.
        hp.hpImg = new GameObject("Heart", typeof(RectTransform));
        hp.hpImg.transform.SetParent(prefabRoot, false);
        Add<Image>(hp.hpImg);

        OnScreenInfos infos = gh.onScreenInfos = Add<OnScreenInfos>(Ui("OnScreenInfos", hud.transform));
        infos.txtTitle = Label("Title", infos.transform);
        infos.txtSubtitle = Label("Subtitle", infos.transform);
        // The title and subtitle start disabled.
        infos.txtTitle.enabled = infos.txtSubtitle.enabled = false;

        GameObject map = Ui("Minimap", hud.transform);
        gh.minimap = Add<Minimap>(map);
        gh.minimap.mapImage = Add<RawImage>(map);
        // The minimap starts inactive.
        map.SetActive(false);

        PlayerHitEffect hit = player.playerHitEffect = Add<PlayerHitEffect>(Ui("PlayerHitEffect", hud.transform));
        hit.overlay = Add<Image>(hit.gameObject);
        // The hit overlay starts fully transparent.
        hit.overlay.color = Color.clear;

        GameObject infoObj = Ui("ItemHightlightInfo", root);
        // The info object hangs off the scene root and starts at scale zero, so none of it shows
        // until its scale changes.
        infoObj.transform.localScale = Vector3.zero;
        ItemHightlightInfo info = gh.itemHightlightInfo = Add<ItemHightlightInfo>(infoObj);
        GameObject panel = Ui("Panel", infoObj.transform);
        info.highlightInfo = (RectTransform)panel.transform;
        info.highlightInfo.sizeDelta = new Vector2(160, 190);
        info.bg = Add<Image>(panel);
        // There is one background sprite per Rarity value, indexed by the value cast to int and
        // named after it. The table therefore relies on the enum's values running 0, 1, 2 and so
        // on.
        info.rarityBackgrounds = new Sprite[Enum.GetValues(typeof(Rarity)).Length];
        for (int i = 0; i < info.rarityBackgrounds.Length; i++)
            info.rarityBackgrounds[i] = new Sprite { name = "Background" + (Rarity)i };
        info.txtName = Label("Name", panel.transform);
        info.txtDesc = Label("Description", panel.transform);
        info.txtRarity = Label("Rarity", panel.transform);
        info.buyBg = Add<Image>(Ui("BuyBackground", panel.transform));
        info.txtBuyDesc = Add<TextMeshProUGUI>(Ui("BuyDescription", info.buyBg.transform));
        info.statDamage = Stat("Damage", panel.transform);
        // Modifications and curses each get a single stat row.
        info.statModifications = new[] { Stat("Modification", panel.transform) };
        info.statsCurses = new[] { Stat("Curse", panel.transform) };
        info.statPoison = Stat("Poison", panel.transform);
        info.statFire = Stat("Fire", panel.transform);
        info.statThunder = Stat("Thunder", panel.transform);
        info.statHealth = Stat("Health", panel.transform);
    }

    static OverlayStat Stat(string name, Transform parent)
    {
        // Each stat row has one Text child for its value and starts inactive.
        OverlayStat stat = Add<OverlayStat>(Ui("Stat" + name, parent));
        stat.txtValue = Label("Value", stat.transform);
        stat.gameObject.SetActive(false);
        return stat;
    }

    static void BuildInventory(Transform root, GameHandler gh)
    {
        // The inventory sits 10 units below the origin.
        GameObject inv = Obj("Inventory", root, new Vector3(0, -10, 0));
        Inventory inventory = gh.inventory = Add<Inventory>(inv);
        inventory.animo = Add<Animator>(inv);
        // There are four slots, at x -0.3, -0.1, 0.1 and 0.3 and 0.4 back. Each slot's slotID
        // equals its array index.
        inventory.slots = new Slot[4];
        for (int i = 0; i < inventory.slots.Length; i++)
        {
            GameObject go = Obj("Slot" + i, inv.transform, new Vector3(-0.3f + 0.2f * i, 0, -0.4f));
            Add<MeshFilter>(go);
            // Each slot gets its own new material.
            Add<MeshRenderer>(go).sharedMaterial = new Material { name = "Slot" };
            BoxCollider box = Add<BoxCollider>(go);
            box.isTrigger = true;
            box.size = Vector3.one * 0.15f;
            Slot slot = inventory.slots[i] = Add<Slot>(go);
            slot.slotID = i;
            slot.highlightColor = Color.white;
        }
        GameObject quick = Obj("QuickInventory", root, Vector3.zero);
        Add<QuickInventory>(quick);

        // The end-run button rides on the quick menu, the one menu the player carries into the dungeon.
        GameObject button = Obj("ButtonEndRun", quick.transform, Vector3.zero);
        // The end-run button has a 0.06 box and is usable.
        Add<BoxCollider>(button).size = Vector3.one * 0.06f;
        Add<VRTK_InteractableObject>(button).isUsable = true;
        endRunButton = Add<ButtonEndRun>(button);
    }

    // The locomotion objects and components that Settings switches (VRTK's side, settings only).
    static void BuildVrtkScripts(Transform root, GameHandler gh, out GameObject tunnelOwner)
    {
        Transform scripts = Obj("[VRTK_Scripts]", root, Vector3.zero).transform;
        // The Settings object hangs off the scene root, not the [VRTK_Scripts] container.
        GameObject settingsObj = Obj("Settings", root, Vector3.zero);
        settings = Add<Settings>(settingsObj);
        settings.vrtkMovementLeft = Obj("LeftMovement", scripts, Vector3.zero);
        settings.vrtkMovementRight = Obj("RightMovement", scripts, Vector3.zero);
        // Settings and GameHandler hold the same two touchpad control components.
        gh.leftTouchpadControl = settings.vrtkTouchpadControlLeft = Add<VRTK_TouchpadControl>(settings.vrtkMovementLeft);
        gh.rightTouchpadControl = settings.vrtkTouchpadControlRight = Add<VRTK_TouchpadControl>(settings.vrtkMovementRight);
        settings.vrtkSnapTurningLeft = Add<VRTK_SnapRotateObjectControlAction>(Obj("LeftSnapTurn", scripts, Vector3.zero));
        settings.vrtkSmoothTurningLeft = Add<VRTK_RotateObjectControlAction>(Obj("LeftSmoothTurn", scripts, Vector3.zero));
        settings.vrtkSnapTurningRight = Add<VRTK_SnapRotateObjectControlAction>(Obj("RightSnapTurn", scripts, Vector3.zero));
        settings.vrtkSmoothTurningRight = Add<VRTK_RotateObjectControlAction>(Obj("RightSmoothTurn", scripts, Vector3.zero));
        settings.postProcessingProfile = new PostProcessingProfile { name = "PostProcessing" };
        tunnelOwner = headset.gameObject;
    }

    // The home base, away from where dungeons are built: floor, start position, dungeon portal, shop and the
    // settings board.
    static void BuildHomeBase(Transform root, GameHandler gh)
    {
        // The home base sits at z -1000 and is also kept on GameHandler.
        homeBase = gh.homeBaseObject = Obj("HomeBase", root, new Vector3(0, 0, -1000));
        Transform home = homeBase.transform;
        // The floor is on the "Ground" layer, 12 by 12 and 0.2 thick with its top at y 0, and has
        // stone on its collider.
        GameObject floor = Obj("Floor", home, new Vector3(0, -0.1f, 0), "Untagged", LayerMask.NameToLayer("Ground"));
        floor.transform.localScale = new Vector3(12, 0.2f, 12);
        Add<MeshFilter>(floor);
        Add<MeshRenderer>(floor);
        Add<BoxCollider>(floor).sharedMaterial = stone;
        // The start position is 2 units behind the home base origin.
        startPosition = gh.positionToTeleportOnStartup = Obj("StartPosition", home, new Vector3(0, 0, -2)).transform;

        GameObject portal = Obj("DungeonPortal", home, new Vector3(0, 1, 4));
        BoxCollider portalBox = Add<BoxCollider>(portal);
        portalBox.isTrigger = true;
        // The portal trigger is centred 1 up, so it covers y 0 to 2 above the floor. Program moves
        // the rig's x and z onto it to start a dungeon.
        portalBox.size = new Vector3(2, 2, 0.5f);
        generateDungeon = Add<InteractGenerateDungeon>(portal);
        generateDungeon.generateSound = Clip("Generate");

        // The shop stand sits 3 to the side, with a 0.3 trigger and a price label 0.3 below it.
        GameObject stand = Obj("ShopStand", home, new Vector3(3, 1, 0));
        BoxCollider standBox = Add<BoxCollider>(stand);
        standBox.isTrigger = true;
        standBox.size = Vector3.one * 0.3f;
        shopStand = Add<BuyItem>(stand);
        shopStand.priceOfItem = Add<TextMesh>(Obj("Price", stand.transform, new Vector3(0, -0.3f, 0)));

        // The order of these ids matters: the refresh link below uses indices 3 and 4.
        string[] ids = { "movement_controller", "movement_type", "visual_ambientocclusion", "movement_turnmode", "movement_snapturnangle", "movement_comfortvignette" };
        settingsItems = new SettingsItem[ids.Length];
        for (int i = 0; i < ids.Length; i++)
        {
            // The six boards run along x from -2 to 2 in 0.8 steps, at z -5.
            GameObject go = Obj("Setting_" + ids[i], home, new Vector3(-2 + 0.8f * i, 1.2f, -5));
            Add<BoxCollider>(go).size = Vector3.one * 0.2f;
            Add<VRTK_InteractableObject>(go).isUsable = true;
            SettingsItem item = settingsItems[i] = Add<SettingsItem>(go);
            item.settings = settings;
            item.settingIdentifier = ids[i];
            item.infoText = Add<TextMeshPro>(Obj("Info", go.transform, new Vector3(0, 0.2f, 0)));
        }
        // The turn mode changes what the angle entry shows.
        settingsItems[3].refreshOnSelfUpdate = new[] { settingsItems[4] };

        // An upgrade orb for each progress item, bought with ancient coins, each unlocked by the one before.
        upgradeOrbs = new UpgradeOrb[gh.progressHandler.progressItems.Length];
        // With three items the orbs sit at x -2, -0.5 and 1, at z 5. Each orb gets the one before
        // it as its predecessor; the first gets null.
        for (int i = 0; i < upgradeOrbs.Length; i++)
        {
            ProgressHandler.ProgressItem progress = gh.progressHandler.progressItems[i];
            GameObject go = Obj("UpgradeOrb" + i, home, new Vector3(-2 + 1.5f * i, 1.2f, 5));
            Add<SphereCollider>(go).radius = 0.2f;
            Add<VRTK_InteractableObject>(go).isUsable = true;
            GameObject bg = Obj("Background", go.transform, Vector3.zero);
            Add<SpriteRenderer>(bg).sprite = new Sprite { name = "OrbUnlocked" };
            Add<SpriteRenderer>(Obj("Item", bg.transform, Vector3.zero)).sprite = progress.icon;
            UpgradeOrb orb = upgradeOrbs[i] = Add<UpgradeOrb>(go);
            orb.predecessor = i > 0 ? upgradeOrbs[i - 1] : null;
            orb.price = progress.price;
            orb.progressIdentifier = progress.identifer;
            orb.textColorLocked = Color.gray;
            orb.textColorUnlocked = Color.white;
            orb.textColorBought = Color.yellow;
            orb.lockedBGSprite = new Sprite { name = "OrbLocked" };
            // The unlocked background reuses the "OrbUnlocked" sprite that the Background renderer
            // shows. The locked and bought states get sprites of their own.
            orb.unlockedBGSprite = bg.GetComponent<SpriteRenderer>().sprite;
            orb.boughtBGSprite = new Sprite { name = "OrbBought" };
            orb.textTitle = OrbText("Title", go.transform, progress.name);
            // The price is appended to the description, e.g. "One more heart on every run, 10
            // ancient coins".
            orb.textDesc = OrbText("Description", go.transform, progress.desc + ", " + orb.price + " ancient coins");
        }
    }

    static TextMesh OrbText(string name, Transform parent, string text)
    {
        // Each orb text is a child 0.3 above its parent, with a MeshRenderer added before the
        // TextMesh.
        GameObject go = Obj(name, parent, new Vector3(0, 0.3f, 0));
        Add<MeshRenderer>(go);
        TextMesh mesh = Add<TextMesh>(go);
        mesh.text = text;
        return mesh;
    }

    static ImpactHandler ImpactHandlerOn(GameObject go)
    {
        ImpactHandler handler = Add<ImpactHandler>(go);
        // Grass gets no impact entry. Each of the other three gets particles and a sound named
        // after the material, e.g. "ImpactStone".
        PhysicMaterial[] materials = { stone, wood, flesh };
        handler.impactInfos = new ImpactHandler.ImpactInfo[materials.Length];
        for (int i = 0; i < materials.Length; i++)
        {
            GameObject particles = Prefab("Impact" + materials[i].name);
            Add<ParticleSystem>(particles);
            handler.impactInfos[i] = new ImpactHandler.ImpactInfo { physicMaterial = materials[i], impactParticles = particles, impactSound = Clip("Impact" + materials[i].name) };
        }
        return handler;
    }

    static GameObject HitSplashPrefab()
    {
        GameObject go = Prefab("HitSplash");
        Add<TextMeshPro>(go);
        Add<HitSplash>(go);
        return go;
    }

    // The shop's table: food and a heart upgrade.
    static ItemWeighted[] ShopItems()
    {
        // The apple has weight 5 and the heart crystal weight 2.
        GameObject apple = ShopItem("Apple", 5);
        ItemFood food = Add<ItemFood>(apple);
        food.healAmount = 2;
        // The apple also carries a LivingBase with a maximum health of 1.
        LivingBase eaten = Add<LivingBase>(apple);
        eaten.maxHealth = 1;
        Describe(food, "Apple", "Heals one heart", Rarity.COMMON);

        GameObject crystal = ShopItem("HeartCrystal", 2);
        ItemUpgrade upgrade = Add<ItemUpgrade>(crystal);
        // The crystal raises maximum hit points by 2 and heals 2.
        upgrade.maxHitpoints = 2;
        upgrade.healsHitpoints = 2;
        Describe(upgrade, "Heart Crystal", "One more heart", Rarity.RARE);

        // The table holds the ItemWeighted components, not the game objects.
        return new[] { apple.GetComponent<ItemWeighted>(), crystal.GetComponent<ItemWeighted>() };
    }

    static GameObject ShopItem(string name, int weight)
    {
        GameObject go = Prefab(name);
        // Shop items are scaled to 0.15, grabbable, and made under the prefab root.
        go.transform.localScale = Vector3.one * 0.15f;
        Add<MeshFilter>(go);
        Add<MeshRenderer>(go);
        Add<BoxCollider>(go);
        Add<Rigidbody>(go);
        Add<VRTK_InteractableObject>(go).isGrabbable = true;
        Add<ItemWeighted>(go).weight = weight;
        return go;
    }

    static void Describe(ItemBase item, string displayName, string desc, Rarity rarity)
    {
        item.displayName = displayName;
        item.displayDesc = desc;
        item.rarity = rarity;
        // The price is 5 for COMMON and 20 for any other rarity, so the apple costs 5 and the
        // crystal 20.
        item.priceInShop = rarity == Rarity.COMMON ? 5 : 20;
        // Only upgrades are usable, so the crystal is and the apple is not. The GetComponent
        // result is used directly, so ShopItem must already have added the interactable.
        item.GetComponent<VRTK_InteractableObject>().isUsable = item is ItemUpgrade;
    }

    static ProgressHandler.ProgressItem Progress(string id, string name, string desc, int price)
    {
        // Each icon is a sprite named after its id.
        return new ProgressHandler.ProgressItem { identifer = id, name = name, desc = desc, icon = new Sprite { name = id }, price = price };
    }

    static AudioClip Clip(string name)
    {
        // Every clip is 0.5 seconds long and named after its use.
        return new AudioClip { name = name, length = 0.5f };
    }

    static Text Label(string name, Transform parent)
    {
        return Add<Text>(Ui(name, parent));
    }

    static GameObject Prefab(string name)
    {
        // Prefabs go under prefabRoot, at its origin.
        return Obj(name, prefabRoot, Vector3.zero);
    }

    static GameObject Ui(string name, Transform parent)
    {
        // The RectTransform is given at creation. SetParent with false keeps local values, and the
        // layer is "UI", 5 in Build's table.
        GameObject go = new GameObject(name, typeof(RectTransform));
        go.transform.SetParent(parent, false);
        go.layer = LayerMask.NameToLayer("UI");
        return go;
    }

    internal static GameObject Obj(string name, Transform parent, Vector3 localPos, string tag = "Untagged", int layer = 0)
    {
        GameObject go = new GameObject(name);
        // Parenting with worldPositionStays false comes before setting localPos, so localPos is
        // always relative to the parent. The method is internal so DungeonPrefabs can use it.
        go.transform.SetParent(parent, false);
        go.transform.localPosition = localPos;
        go.tag = tag;
        go.layer = layer;
        return go;
    }

    static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }
}

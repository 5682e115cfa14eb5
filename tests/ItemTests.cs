/*
 * Tests items, the inventory, the shop, progress and settings against the simulated engine. Begin
 * rebuilds the scene, runs three frames and clears AudioSource.played, so sound assertions see
 * only clips played during the test. Item and Add build templates under prefabRoot that Spawn then
 * copies. Interaction goes through VRTK_InteractableObject calls for the right controller (Touch,
 * Grab, Use) or through moving the controller and headset transforms. Most tests end requiring no
 * logged errors, while the progress test expects exactly one.
 */
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using VRTK;
using Xunit;
using Object = UnityEngine.Object;

public class ItemTests
{
    /// <summary>
    /// The right controller's GameObject is the hand that touches, grabs and uses items.
    /// </summary>
    static GameObject R => Scene.rightController.gameObject;

    static GameHandler Begin()
    {
        GameHandler gh = Scene.Build();
        EngineLoop.RunFrames(3);
        // Clearing played makes checks such as Assert.Empty on it see only sounds from the test
        // itself.
        AudioSource.played.Clear();
        return gh;
    }

    /// <summary>
    /// pos is local to parent, or world space when parent is null.
    /// </summary>
    static GameObject Go(string name, Transform parent, Vector3 pos)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.transform.localPosition = pos;
        return go;
    }

    // As the inspector gives a new component: serialized arrays empty, not null.
    static T Add<T>(GameObject go) where T : Component
    {
        T c = go.AddComponent<T>();
        // Walks from T up through its base types only while they belong to ItemBase's assembly, so
        // engine and VRTK types are skipped. For example, Add<Rigidbody> touches nothing, while
        // Add<ItemPotion> also fills the arrays of its game base classes. DeclaredOnly keeps each
        // field from being visited on more than one level.
        for (Type t = typeof(T); t.Assembly == typeof(ItemBase).Assembly; t = t.BaseType)
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                if (f.FieldType.IsArray && f.GetValue(c) == null) f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
        return c;
    }

    static T Spawn<T>(GameObject prefab, Vector3 pos) where T : Component
    {
        return Object.Instantiate(prefab, pos, Quaternion.identity).GetComponent<T>();
    }

    static GameObject Prefab(string name) => Scene.prefabRoot.Find(name).gameObject;

    static VRTK_InteractableObject Io(Component c) => c.GetComponent<VRTK_InteractableObject>();

    /// <summary>
    /// One complete press: use, release, then a frame for the item to react.
    /// </summary>
    static void Use(Component c)
    {
        Io(c).Use(R);
        Io(c).Unuse(R);
        EngineLoop.RunFrames(1);
    }

    /// <summary>
    /// Builds a grabbable item template, usable unless told otherwise, whose displayName is the
    /// given name.
    /// </summary>
    static T Item<T>(string name, bool usable = true) where T : ItemBase
    {
        GameObject go = Go(name, Scene.prefabRoot, Vector3.zero);
        Add<Rigidbody>(go);
        Add<BoxCollider>(go).size = Vector3.one * 0.1f;
        VRTK_InteractableObject io = Add<VRTK_InteractableObject>(go);
        io.isGrabbable = true;
        io.isUsable = usable;
        T item = Add<T>(go);
        item.displayName = name;
        return item;
    }

    [Fact]
    public void TouchedFoodShowsItsInfoAndIsEatenAtTheMouth()
    {
        GameHandler gh = Begin();
        ItemHightlightInfo info = gh.itemHightlightInfo;
        Vector3 head = Scene.headset.position;
        // The apple lies 0.4 m below the head and 0.3 m out on both x and z; health is set to 3 so
        // the healing shows.
        ItemFood apple = Spawn<ItemFood>(Prefab("Apple"), head + new Vector3(0.3f, -0.4f, 0.3f));
        Scene.player.health = 3;

        // Touching the apple brings the info panel to full size with the apple's name, rarity,
        // description and health value. The damage row and buy background stay hidden, and the
        // background uses the COMMON sprite.
        Io(apple).Touch(R);
        EngineLoop.RunSeconds(0.3f);
        Assert.Equal(Vector3.one, info.transform.localScale);
        Assert.Equal(new[] { "Apple", "Common", "Heals one heart", "1" }, new[] { info.txtName.text, info.txtRarity.text, info.txtDesc.text, info.statHealth.txtValue.text });
        Assert.True(info.statHealth.gameObject.activeSelf);
        Assert.False(info.statDamage.gameObject.activeSelf || info.buyBg.enabled);
        Assert.Equal("BackgroundCOMMON", info.bg.sprite.name);

        // Grabbing it shrinks the panel to zero without eating the apple.
        Io(apple).Grab(R);
        EngineLoop.RunSeconds(0.3f);
        Assert.Equal(Vector3.zero, info.transform.localScale);
        Assert.Equal(3, Scene.player.health);

        // Bringing the hand 0.1 m below and 0.1 m in front of the head eats the apple within two
        // frames: health goes from 3 to 5 and the apple is destroyed.
        R.transform.position = head + new Vector3(0, -0.1f, 0.1f);
        EngineLoop.RunFrames(2);
        Assert.Equal(5, Scene.player.health);
        Assert.True(apple == null);
        Assert.Equal(0, Debug.errorCount);
    }

    /// <summary>
    /// Builds a potion template of the given type that can be grabbed but not used. It breaks on
    /// impacts of at least 2 m/s with 1 health. Its cork is a separate child with a joint and its
    /// own interactable, tied back to the potion.
    /// </summary>
    static ItemPotion Potion(ItemPotion.POTIONTYPE type)
    {
        ItemPotion p = Item<ItemPotion>("Potion" + type, false);
        GameObject go = p.gameObject;
        Add<MeshCollider>(go);
        Add<ThrowableBase>(go).maxHealth = 1;
        Add<KillOnCollide>(go).minVelocityMagnitudeToKill = 2;
        p.potiontype = type;
        p.particles = Add<ParticleSystem>(Go("Pour", go.transform, Vector3.up * 0.1f));
        p.fillerRenderer = Add<MeshRenderer>(Go("Filler", go.transform, Vector3.zero));
        p.potionCloudParticles = Go("Cloud", Scene.prefabRoot, Vector3.zero);
        Add<ParticleSystem>(p.potionCloudParticles);
        Add<ParticleSystemRenderer>(p.potionCloudParticles);
        p.cloudMaterial = new Material();
        GameObject cork = Go("Cork", go.transform, Vector3.up * 0.12f);
        Add<SphereCollider>(cork).radius = 0.02f;
        Add<ConfigurableJoint>(cork);
        p.cork = Add<PotionCork>(cork);
        p.cork.vrtkObj = Add<VRTK_InteractableObject>(cork);
        p.cork.potion = p;
        p.cork.soundPlop = new AudioClip { name = "Plop" };
        p.cork.corkAnchorPos = Go("CorkAnchor", go.transform, Vector3.up * 0.12f).transform;
        return p;
    }

    [Fact]
    public void UncorkedPotionPoursOnlyUpsideDownOrBreaksIntoACloud()
    {
        Begin();
        Vector3 head = Scene.headset.position;
        Scene.player.health = 2;
        ItemPotion heal = Spawn<ItemPotion>(Potion(ItemPotion.POTIONTYPE.HEALTH).gameObject, head + new Vector3(0, -0.2f, 0.4f));
        EngineLoop.RunFrames(1);
        SphereCollider cork = heal.cork.GetComponent<SphereCollider>();
        // While the potion lies free, the cork's collider is off.
        Assert.False(cork.enabled);
        // Grabbing turns on the cork's collider and makes the potion's mesh a trigger. It also
        // turns off the solid box and the break-on-impact component, so the potion cannot shatter
        // in the hand.
        Io(heal).Grab(R);
        Assert.True(cork.enabled && heal.GetComponent<MeshCollider>().isTrigger);
        Assert.False(heal.GetComponent<BoxCollider>().enabled || heal.GetComponent<KillOnCollide>().enabled);

        // Unity sends OnJointBreak with the breaking force; sending it by hand opens the potion
        // and plays the plop.
        heal.cork.SendMessage("OnJointBreak", 300f);
        Assert.True(heal.opened);
        Assert.Contains(heal.cork.soundPlop, AudioSource.played);
        // Held upright it does not pour, and the fill reads 0.45.
        EngineLoop.RunSeconds(1.2f);
        Assert.False(heal.particles.emission.enabled);
        Assert.Equal(0.45f, heal.fillerRenderer.material.GetFloat("_FillAmount"));

        // Turning the hand upside down starts pouring, and the fill reading rises to between 0.5
        // and 0.53.
        R.transform.rotation = Quaternion.Euler(180, 0, 0);
        EngineLoop.RunSeconds(0.5f);
        Assert.True(heal.particles.emission.enabled);
        Assert.InRange(heal.fillerRenderer.material.GetFloat("_FillAmount"), 0.5f, 0.53f);
        // Health is still 2 at half a second of pouring and 4 about 1.1 s in; by then the potion
        // has closed and stopped emitting.
        Assert.Equal(2, Scene.player.health);
        EngineLoop.RunSeconds(0.6f);
        Assert.Equal(4, Scene.player.health);
        Assert.False(heal.opened || heal.particles.emission.enabled);
        // Breaking the emptied health potion leaves no cloud particle renderer.
        heal.GetComponent<ThrowableBase>().OnDeath(null);
        EngineLoop.RunFrames(1);
        Assert.Empty(Object.FindObjectsOfType<ParticleSystemRenderer>());

        LivingBase target = Add<LivingBase>(Go("Target", null, head + new Vector3(5, -1, 0)));
        target.maxHealth = 5;
        target.poisonEffect = Scene.player.poisonEffect;
        // A poison potion 0.3 m above the target's height is grabbed and let go, so it falls and
        // shatters within a second.
        ItemPotion poison = Spawn<ItemPotion>(Potion(ItemPotion.POTIONTYPE.POISON).gameObject, head + new Vector3(5, -0.7f, 0));
        EngineLoop.RunFrames(1);
        R.transform.position = poison.transform.position;
        Io(poison).Grab(R);
        Io(poison).Ungrab(R);
        EngineLoop.RunSeconds(1f);
        Assert.True(poison == null);
        ParticleSystemRenderer cloud = Object.FindObjectOfType<ParticleSystemRenderer>();
        // poison compares equal to null once destroyed, yet its managed fields are still readable,
        // so the cloud can be checked against its material.
        Assert.Same(poison.cloudMaterial, cloud.sharedMaterial);
        // The cloud poisons the target but not the player.
        Assert.NotNull(target.transform.Find("PlayerPoison(Clone)"));
        Assert.Null(Scene.player.transform.Find("PlayerPoison(Clone)"));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void AKeyLetGoOfOverTheFloorLandsRightBelowTheHand()
    {
        Begin();
        Vector3 hand = R.transform.position;
        ItemKey key = Spawn<ItemKey>(Item<ItemKey>("Key").gameObject, hand);
        // On its edge: thinner across than it is tall.
        key.GetComponent<BoxCollider>().size = new Vector3(0.06f, 0.02f, 0.01f);
        EngineLoop.RunFrames(1);
        Io(key).Grab(R);
        Io(key).Ungrab(R);
        EngineLoop.RunSeconds(1);
        // Let go over the floor, the key comes to rest 0.01 m up, half of its 0.02 m height,
        // within 1 cm of the point straight below the hand.
        Assert.InRange(Vector3.Distance(new Vector3(hand.x, 0.01f, hand.z), key.transform.position), 0, 0.01f);
        Assert.Equal(0, Debug.errorCount);
    }

    /// <summary>
    /// A 10-damage sword template whose handle and tip, 0.8 m up, each track their own velocity.
    /// </summary>
    static SwordBase Sword()
    {
        SwordBase sword = Item<SwordBase>("Sword", false);
        sword.damage = 10;
        sword.handleVelocity = Add<Velocity>(sword.gameObject);
        sword.tipVelocity = Add<Velocity>(Go("Tip", sword.transform, new Vector3(0, 0.8f, 0)));
        return sword;
    }

    [Fact]
    public void UsedKeysLocksCoinsAndUpgradesChangeThePlayerAndAreConsumed()
    {
        Begin();
        PlayerLiving pl = Scene.player;
        Vector3 at = Scene.headset.position + Vector3.forward;
        // The lock has its own LivingBase, and is spawned with the key, coin and crystal all 1 m
        // in front of the head.
        Lock door = Item<Lock>("Lock");
        Add<LivingBase>(door.gameObject);
        door.destroyParticles = Prefab("ImpactStone");
        door.unlockSound = new AudioClip { name = "Unlock" };
        door = Spawn<Lock>(door.gameObject, at);
        ItemKey key = Spawn<ItemKey>(Item<ItemKey>("Key").gameObject, at);
        AncientCoin coin = Spawn<AncientCoin>(Item<AncientCoin>("AncientCoin").gameObject, at);
        ItemUpgrade crystal = Spawn<ItemUpgrade>(Prefab("HeartCrystal"), at);
        EngineLoop.RunFrames(1);

        // Using the lock with no keys leaves it in place and plays nothing.
        Use(door);
        Assert.True(door != null);
        Assert.Empty(AudioSource.played);
        // Using the key removes it and gives the player one key.
        Use(key);
        Assert.True(key == null);
        Assert.Equal(1, pl.currentKeys);
        // Using the lock now spends the key, destroys the lock, plays the Unlock clip and leaves
        // an ImpactStone effect.
        Use(door);
        Assert.True(door == null);
        Assert.Equal(0, pl.currentKeys);
        Assert.Equal(new[] { "Unlock" }, AudioSource.played.Select(c => c.name));
        Assert.NotNull(GameObject.Find("ImpactStone(Clone)"));
        Use(coin);
        Assert.True(coin == null);
        Assert.Equal(1, pl.globalAncientCoins);
        // The heart crystal is used up and leaves max health and health both at 8.
        Use(crystal);
        Assert.True(crystal == null);
        Assert.Equal((8, 8), (pl.maxHealth, pl.health));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void ThrownItemHurtsAnEnemyAndAChestOpensOnItsFirstHit()
    {
        Begin();
        Vector3 at = Scene.headset.position + new Vector3(0, 0, 3);
        EnemyBase bat = Spawn<EnemyBase>(Prefab("Bat"), at);
        GameObject go = Go("Jar", Scene.prefabRoot, Vector3.zero);
        Add<BoxCollider>(go).size = Vector3.one * 0.2f;
        Add<Rigidbody>(go).useGravity = false;
        ThrowableBase jar = Add<ThrowableBase>(go);
        jar.thrownFromPlayer = true;
        jar.throwDamage = 1;
        jar.knockback = 3;
        jar.spawnOnDeath = Prefab("ImpactWood");
        // The jar is thrown from the player, 0.6 m in front of the bat at 10 m/s, so it reaches
        // the bat in about 0.06 s.
        jar = Spawn<ThrowableBase>(go, at - new Vector3(0, 0, 0.6f));
        jar.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        // Within six frames the jar is destroyed, the bat has lost one point to 1, it is knocked
        // upward faster than 1 m/s, and an ImpactWood effect appears.
        EngineLoop.RunFrames(6);
        Assert.True(jar == null);
        Assert.Equal(1, bat.health);
        Assert.True(bat.GetComponent<Rigidbody>().velocity.y > 1);
        Assert.NotNull(GameObject.Find("ImpactWood(Clone)"));

        Chest[] chests = new Chest[2];
        for (int i = 0; i < 2; i++)
        {
            // Two chests with 100 health at x offsets of -3 and -1 from the bat's spot, each with
            // a loot point 1 m up.
            chests[i] = Add<Chest>(Go("Chest", null, at + new Vector3(2 * i - 3, 0, 0)));
            chests[i].maxHealth = 100;
            chests[i].spawnParent = Go("Loot", chests[i].transform, Vector3.up).transform;
            Add<Animator>(chests[i].gameObject);
        }
        chests[0].itemToSpawn = Item<ItemKey>("Key").gameObject;
        chests[1].dropTable = "SHOP_DEFAULT";
        EngineLoop.RunFrames(1);
        foreach (Chest chest in chests)
        {
            // Two hits open each chest only once. The loot point is hidden at zero scale, holding
            // one item at its origin at unit scale, and the animator gets one ChestOpen.
            chest.DoHit(Scene.rightHand.gameObject, 1);
            chest.DoHit(Scene.rightHand.gameObject, 1);
            Assert.Equal(Vector3.zero, chest.spawnParent.localScale);
            Assert.Equal(1, chest.spawnParent.childCount);
            Assert.Equal((Vector3.zero, Vector3.one), (chest.spawnParent.GetChild(0).localPosition, chest.spawnParent.GetChild(0).localScale));
            Assert.Equal(new[] { "ChestOpen" }, chest.GetComponent<Animator>().triggers);
        }
        // The drop-table chest's loot carries ItemWeighted.
        Assert.NotNull(chests[1].GetComponentInChildren<ItemWeighted>());

        // The physics steps under the hidden spot leave the loot there; the clip then grows the spot back.
        EngineLoop.RunFrames(3);
        // Sets the scale that the opening clip would restore, since the loot point stays at zero
        // scale until then.
        chests[0].spawnParent.localScale = Vector3.one;
        ItemKey loot = chests[0].GetComponentInChildren<ItemKey>();
        Assert.InRange(Vector3.Distance(chests[0].spawnParent.position, loot.transform.position), 0, 0.01f);
        Scene.rightController.transform.position = loot.transform.position;
        Scene.rightController.GetComponentInChildren<VRTK_InteractGrab>().AttemptGrab();
        // Moving the controller onto the loot and grabbing picks it up.
        Assert.True(Io(loot).IsGrabbed(R));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void SpawnersPlaceTheirItems()
    {
        Begin();
        Transform room = Go("Room", null, Scene.headset.position + new Vector3(2, -1.5f, 2)).transform;
        Vector3 at = room.position;
        // Spawns one pickup from the SHOP_DEFAULT table, 1 m above the room point.
        PickupSpawner pickup = Add<PickupSpawner>(Go("Pickup", room, Vector3.zero));
        pickup.dropTables = new[] { "SHOP_DEFAULT" };
        pickup.spawnOffset = Vector3.up;
        // Two potion spawns with chances 1 and 0, so exactly one potion appears, parented to the
        // room.
        foreach (float chance in new[] { 1f, 0f })
        {
            PotionSpawn potions = Add<PotionSpawn>(Go("PotionSpawn", room, Vector3.zero));
            potions.potionList = new ItemBase[] { Potion(ItemPotion.POTIONTYPE.HEALTH) };
            potions.spawnProbability = chance;
        }
        RandomItemSpawner random = Add<RandomItemSpawner>(Go("Random", room, Vector3.zero));
        // Only the +x drop spot (chance 1) and only the coin (probability 1) can be picked, so a
        // coin lands 1 m right of the room point.
        random.dropPositions = new[] { new RandomItemSpawner.DropPosition { offset = Vector3.right, spawnProbability = 1 }, new RandomItemSpawner.DropPosition { offset = -Vector3.right, spawnProbability = 0 } };
        random.dropEntries = new[] { new RandomItemSpawner.DropEntry { item = Item<ItemKey>("Key").gameObject, probability = 0 }, new RandomItemSpawner.DropEntry { item = Item<AncientCoin>("AncientCoin").gameObject, probability = 1 } };
        RandomItemSpawner none = Add<RandomItemSpawner>(Go("None", room, Vector3.zero));
        none.dropPositions = random.dropPositions;
        // This spawner's only likely entry has no item, and the key has probability 0, so it
        // spawns nothing; no key exists anywhere afterwards.
        none.dropEntries = new[] { random.dropEntries[0], new RandomItemSpawner.DropEntry { probability = 1 } };
        // With probability 1, a sword is stuck in the ground 1 m toward -z.
        SwordInGroundSpawner ground = Add<SwordInGroundSpawner>(Go("SwordInGround", room, -Vector3.forward));
        ground.spawnList = new[] { Sword() };
        ground.probability = 1;
        CoinSpawner coins = Add<CoinSpawner>(Go("Coins", room, Vector3.forward));
        coins.coinPrefab = Prefab("Loot");
        coins.amount = 3;
        EngineLoop.RunFrames(1);

        // The pickup hangs 0.9 to 1.1 m above the room point and idles with RotateWhenIdle.
        Transform item = pickup.transform.GetChild(0);
        Assert.NotNull(item.GetComponent<ItemWeighted>());
        Assert.NotNull(item.GetComponent<RotateWhenIdle>());
        Assert.InRange(item.position.y - at.y, 0.9f, 1.1f);
        Assert.Same(room, Object.FindObjectOfType<ItemPotion>().transform.parent);
        Assert.Single(Object.FindObjectsOfType<ItemPotion>());
        Assert.InRange(Vector3.Distance(at + Vector3.right, Object.FindObjectOfType<AncientCoin>().transform.position), 0, 0.01f);
        Assert.Null(Object.FindObjectOfType<ItemKey>());

        SwordBase sword = ground.GetComponentInChildren<SwordBase>();
        // While stuck, the sword is frozen with a trigger collider; grabbing frees its body and
        // makes the collider solid.
        Assert.Equal(RigidbodyConstraints.FreezeAll, sword.GetComponent<Rigidbody>().constraints);
        Assert.True(sword.GetComponent<BoxCollider>().isTrigger);
        Io(sword).Grab(R);
        Assert.Equal(RigidbodyConstraints.None, sword.GetComponent<Rigidbody>().constraints);
        Assert.False(sword.GetComponent<BoxCollider>().isTrigger);

        EngineLoop.RunSeconds(0.2f);
        // Within 0.2 s the coin spawner has made three Loot copies and destroyed itself.
        Assert.Equal(3, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Loot(Clone)"));
        Assert.True(coins == null);
        Assert.Equal(0, Debug.errorCount);
    }

    /// <summary>
    /// Adds a T on a new child of owner named name, at the owner's origin.
    /// </summary>
    static T Part<T>(Component owner, string name) where T : Component => Add<T>(Go(name, owner.transform, Vector3.zero));

    [Fact]
    public void ProceduralRollsScaleDamageByBothPartsAndKeepTiersClose()
    {
        Begin();
        SwordBase sword = Sword();
        ProceduralSword ps = Add<ProceduralSword>(sword.gameObject);
        ps.bladeMeshFilter = Part<MeshFilter>(sword, "Blade");
        ps.bladeMeshCollider = Add<MeshCollider>(ps.bladeMeshFilter.gameObject);
        ps.handleMeshFilter = Part<MeshFilter>(sword, "Handle");
        ps.handleMeshCollider = Add<MeshCollider>(ps.handleMeshFilter.gameObject);
        Mesh blade = new Mesh(), handle = new Mesh();
        // One blade, Iron, tier 5 with a 0.8 damage multiplier, and two handles: tier 0 with ×3
        // and tier 2 with ×1.5 plus a mesh.
        ps.proceduralBlades = new[] { new ProceduralSword.ProceduralBlade { identifier = "Iron", probability = 1, tier = 5, damageMultiplier = 0.8f, pitchChange = 0.1f, massChange = 1, bladeMesh = blade } };
        ps.proceduralHandles = new[]
        {
            new ProceduralSword.ProceduralHandle { probability = 1, tier = 0, damageMultiplier = 3 },
            new ProceduralSword.ProceduralHandle { probability = 1, tier = 2, damageMultiplier = 1.5f, modification = MODIFICATION.NONE, handleMesh = handle }
        };
        // One curse entry of NONE and one FIRE effect entry with a 0.3 chance and 2 damage.
        ps.proceduralCurses = new[] { new ProceduralSword.ProceduralCurse { probability = 1, curse = CURSE.NONE } };
        ps.proceduralEffects = new[] { new ProceduralSword.ProceduralEffect { probability = 1, effect = EFFECT.FIRE, effectTriggerProbability = 0.3f, effectDamage = 2 } };

        BowBase bow = Item<BowBase>("Bow", false);
        bow.arrowDamage = 10;
        bow.effect = EFFECT.POISON;
        ProceduralBow pb = Add<ProceduralBow>(bow.gameObject);
        pb.arcTopMeshFilter = pb.arcBottomMeshFilter = Part<MeshFilter>(bow, "Arc");
        pb.arcTopMeshCollider = pb.arcBottomMeshCollider = Add<MeshCollider>(pb.arcTopMeshFilter.gameObject);
        pb.stringTopRenderer = Part<MeshRenderer>(bow, "StringTop");
        pb.stringBottomRenderer = Part<MeshRenderer>(bow, "StringBottom");
        // One arc, Oak, tier 4 with ×1.5, and two strings: tier 0 with ×5 and tier 1 with ×1.2 in
        // red.
        pb.proceduralArcs = new[] { new ProceduralBow.ProceduralArc { identifier = "Oak", probability = 1, tier = 4, damageMultiplier = 1.5f, arcMesh = blade } };
        pb.proceduralStrings = new[]
        {
            new ProceduralBow.ProceduralString { probability = 1, tier = 0, damageMultiplier = 5 },
            new ProceduralBow.ProceduralString { probability = 1, tier = 1, damageMultiplier = 1.2f, stringColor = Color.red }
        };
        // The bow's fire effect entry sets no probability, and the bow keeps its POISON effect.
        pb.proceduralEffects = new[] { new ProceduralBow.ProceduralEffect { effect = EFFECT.FIRE } };

        // Each Instantiate rolls the parts again; twenty rolls check that the result never
        // changes.
        for (int i = 0; i < 20; i++)
        {
            SwordBase s = Object.Instantiate(sword);
            // Damage is 10 × 0.8 × 1.5 = 12, which matches the tier 2 handle and never the ×3 one.
            Assert.Equal(("Iron Sword", 12, 0.9, 1.3, 2f), (s.displayName, s.damage, Math.Round(s.minPitch, 3), Math.Round(s.maxPitch, 3), s.GetComponent<Rigidbody>().mass));
            Assert.Equal((MODIFICATION.NOTHING, CURSE.NOTHING, EFFECT.FIRE, 0.3f, 2), (s.modification, s.curse, s.effect, s.effectChance, s.effectDamage));
            Assert.Same(handle, s.transform.Find("Handle").GetComponent<MeshCollider>().sharedMesh);
            BowBase b = Object.Instantiate(bow);
            // Arrow damage is 10 × 1.5 × 1.2 = 18, which matches the tier 1 red string and never
            // the ×5 one.
            Assert.Equal(("Oak Bow", 18, EFFECT.POISON), (b.displayName, b.arrowDamage, b.effect));
            Assert.Equal(Color.red, b.transform.Find("StringBottom").GetComponent<MeshRenderer>().material.color);
        }
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void ItemReleasedOverASlotIsStoredSpinsAndIsTakenOutByGrabbing()
    {
        GameHandler gh = Begin();
        Inventory inv = gh.inventory;
        Slot slot = inv.slots[0];
        // With the head turned 90°, pressing button two opens the inventory at the head with a yaw
        // of 270, and every slot lies in front of the view.
        Scene.headset.rotation = Quaternion.Euler(0, 90, 0);
        Scene.rightController.PressButtonTwo();
        Assert.Equal(Scene.headset.position, inv.transform.position);
        Assert.Equal(270, inv.transform.eulerAngles.y, 3);
        Assert.All(inv.slots, s => Assert.True(Vector3.Dot(s.transform.position - Scene.headset.position, Scene.headset.forward) > 0.3f));
        Assert.True(inv.animo.GetBool("opened"));
        // Stands in for the animation event that enables interaction once the opening animation is
        // done.
        inv.SendMessage("EnableBaseInteract");

        // Holding the heart crystal over the first slot lights the slot's emission white within
        // two frames.
        ItemUpgrade crystal = Spawn<ItemUpgrade>(Prefab("HeartCrystal"), Scene.headset.position + new Vector3(0, -0.5f, 0.5f));
        Io(crystal).Grab(R);
        R.transform.position = slot.transform.position;
        EngineLoop.RunFrames(2);
        Assert.Equal(Color.white, slot.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor"));
        // Letting go over the slot stores the crystal, makes its collider a trigger, and spins it
        // in place at the slot's position.
        Io(crystal).Ungrab(R);
        Assert.Same(crystal.gameObject, slot.objInSlot);
        Assert.True(crystal.GetComponent<BoxCollider>().isTrigger);
        Quaternion before = crystal.transform.rotation;
        EngineLoop.RunSeconds(0.5f);
        Assert.NotEqual(before, crystal.transform.rotation);
        Assert.Equal(slot.transform.position, crystal.transform.position);

        // Closing the inventory disables the stored item and parents it to the slot.
        Scene.leftController.PressButtonTwo();
        inv.SendMessage("DisableBaseInteract");
        Assert.False(inv.animo.GetBool("opened") || crystal.enabled);
        Assert.Same(slot.transform, crystal.transform.parent);
        // Reopening enables it again and unparents it.
        Scene.leftController.PressButtonTwo();
        inv.SendMessage("EnableBaseInteract");
        Assert.True(crystal.enabled && crystal.transform.parent == null);
        // Grabbing it empties the slot, stops the spin and makes its collider solid.
        Io(crystal).Grab(R);
        Assert.Null(slot.objInSlot);
        Assert.False(crystal.GetComponent<RotateInInventory>().enabled || crystal.GetComponent<BoxCollider>().isTrigger);
        // Let go over a slot that closing hid, taken away and let go after it shows again: not stored there.
        Slot hidden = inv.slots[1];
        R.transform.position = hidden.transform.position;
        EngineLoop.RunFrames(2);
        hidden.gameObject.SetActive(false);
        Io(crystal).Ungrab(R);
        Io(crystal).Grab(R);
        R.transform.position = Scene.headset.position;
        EngineLoop.RunFrames(2);
        hidden.gameObject.SetActive(true);

        // Moving through a point above the head and back onto the first slot stores the crystal
        // there again.
        foreach (Vector3 to in new[] { Scene.headset.position + Vector3.up, slot.transform.position })
        {
            R.transform.position = to;
            EngineLoop.RunFrames(2);
        }
        Io(crystal).Ungrab(R);
        Assert.Same(crystal.gameObject, slot.objInSlot);
        // Walking into the portal to the dungeon destroys the stored crystal within 1.5 s.
        Vector3 portal = Scene.generateDungeon.transform.position;
        Scene.headset.position = new Vector3(portal.x, Scene.headset.position.y, portal.z);
        EngineLoop.RunSeconds(1.5f);
        Assert.True(crystal == null);

        QuickInventory quick = Object.FindObjectOfType<QuickInventory>();
        Transform left = Scene.leftController.transform;
        Assert.Equal(Vector3.zero, quick.transform.localScale);
        // Turns the left controller so that, with the quick inventory's local rotation undone, it
        // faces straight away from the head; this shows the quick inventory, and turning back to
        // identity hides it.
        left.rotation = Quaternion.LookRotation(left.position - Scene.headset.position) * Quaternion.Inverse(quick.transform.localRotation);
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(Vector3.one, quick.transform.localScale);
        left.rotation = Quaternion.identity;
        EngineLoop.RunSeconds(0.5f);
        Assert.Equal(Vector3.zero, quick.transform.localScale);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void ShopItemIsBoughtWithTheTriggerWhenAffordableAtTheMultipliedPrice()
    {
        GameHandler gh = Scene.Build();
        // The price multiplier is set before the first frames run, so the stand's item is priced
        // with it.
        Scene.player.shopPriceMultiplier = 0.8f;
        EngineLoop.RunFrames(3);
        ItemBase item = Scene.shopStand.GetComponentInChildren<ItemBase>();
        // The expected price depends on which item the stand holds.
        int price = item.displayName == "Apple" ? 4 : 16;
        Assert.Equal(price, item.priceInShop);
        Transform hand = Scene.rightController.transform;
        Vector3 rest = hand.position;

        // Sets the cash, brings the hand to the stand, touches the item and pulls the trigger,
        // then takes the hand back and ends the touch.
        void Buy(int cash)
        {
            Scene.player.currentCash = cash;
            hand.position = Scene.shopStand.transform.position;
            EngineLoop.RunFrames(2);
            Io(item).Touch(R);
            Scene.rightController.PressTrigger();
            Scene.rightController.ReleaseTrigger();
            hand.position = rest;
            EngineLoop.RunFrames(2);
            Io(item).Untouch(R);
        }
        // One coin short: the panel reads "Can't afford" with the price, the item stays in the
        // shop and cannot be grabbed.
        Buy(price - 1);
        Assert.Equal("Can't afford (" + price + ")", gh.itemHightlightInfo.txtBuyDesc.text);
        Assert.True(item.currentlyInShop && gh.itemHightlightInfo.buyBg.enabled);
        Assert.False(Io(item).isGrabbable);
        // With two coins more than the price, the purchase leaves 2. The item leaves the shop, the
        // stand switches off, and the item becomes grabbable, usable and unconstrained.
        Buy(price + 2);
        Assert.False(gh.itemHightlightInfo.buyBg.enabled);
        Assert.Equal(2, Scene.player.currentCash);
        Assert.False(item.currentlyInShop || Scene.shopStand.enabled);
        Assert.True(Io(item).isGrabbable && Io(item).isUsable);
        Assert.Equal(RigidbodyConstraints.None, item.GetComponent<Rigidbody>().constraints);
        // A bought item is not sold again, so the cash stays untouched.
        Buy(price + 2);
        Assert.Equal(price + 2, Scene.player.currentCash);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void UpgradeOrbSellsItsProgressForAncientCoinsOnceUnlockedAndTheNextRunHasIt()
    {
        GameHandler gh = Begin();
        UpgradeOrb first = Scene.upgradeOrbs[0], second = Scene.upgradeOrbs[1];
        // The second orb starts locked, with an empty description.
        Assert.Equal(("Locked", ""), (second.textTitle.text, second.textDesc.text));
        Scene.player.globalAncientCoins = 9;
        Use(first);
        Scene.player.globalAncientCoins = 14;
        Use(second);
        // Neither the first use at 9 coins nor the second orb at 14 buys anything.
        Assert.False(first.bought || second.bought);
        // Two uses in a row at 14 coins buy the first orb for 10, leaving 4, and mark its progress
        // item EXPLORERHEART as bought.
        Use(first);
        Use(first);
        Assert.True(first.bought && gh.progressHandler.GetProgressItem("EXPLORERHEART").bought);
        Assert.Equal(4, Scene.player.globalAncientCoins);
        Assert.Equal("OrbBought", first.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name);
        // Buying the first orb unlocks the second, which shows its title; 4 coins are not enough
        // to buy it.
        Assert.Equal(("Explorer's Wrath", "OrbUnlocked"), (second.textTitle.text, second.transform.GetChild(0).GetComponent<SpriteRenderer>().sprite.name));
        Use(second);
        Assert.False(second.bought || gh.progressHandler.GetProgressItem("EXPLORERWRATH").bought);

        RunTests.EnterPortal();
        // The next run starts with 8 max health and 8 health, with melee damage at 0.
        Assert.Equal((8, 8, 0), (Scene.player.maxHealth, Scene.player.health, Scene.player.meeleDamage));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void BoughtProgressRaisesStatsOnEveryNewRun()
    {
        GameHandler gh = Begin();
        ProgressHandler progress = gh.progressHandler;
        PlayerLiving pl = Scene.player;
        // Lookup ignores case, and an unknown name returns null.
        Assert.Same(progress.progressItems[1], progress.GetProgressItem("explorerWrath"));
        Assert.Null(progress.GetProgressItem("missing"));
        progress.GetProgressItem("EXPLORERHEART").bought = true;
        progress.GetProgressItem("EXPLORERWIT").bought = true;
        // Two runs in a row each reset melee damage from 5 to 0 and apply the bought items once: 8
        // health and a 0.9 price multiplier, the same both times.
        for (int run = 0; run < 2; run++)
        {
            pl.meeleDamage = 5;
            gh.GenerateNewDungeon(true);
            EngineLoop.RunSeconds(0.5f);
            Assert.Equal((8, 8, 0, 0.9f), (pl.maxHealth, pl.health, pl.meeleDamage, pl.shopPriceMultiplier));
        }
        // A direct ApplyProgress call on top of an applied run raises max health again, from 8 to
        // 10.
        progress.ApplyProgress();
        Assert.Equal(10, pl.maxHealth);
        Assert.Equal(0, Debug.errorCount);
        progress.progressItems[1].bought = true;
        // With the identifier changed to lower case, ApplyProgress logs one error and melee damage
        // stays 0.
        progress.progressItems[1].identifer = "explorerwrath";
        progress.ApplyProgress();
        Assert.Equal((1, 0), (Debug.errorCount, pl.meeleDamage));
    }

    [Fact]
    public void UsedSettingsItemAdvancesSavesAndAppliesItsSetting()
    {
        // Cleared preferences start the settings at their defaults; the second clear at the end
        // leaves defaults for whatever runs next.
        PlayerPrefs.DeleteAll();
        Begin();
        Settings set = Scene.settings;
        Assert.True(set.vrtkMovementLeft.activeSelf && set.vrtkSnapTurningRight.gameObject.activeSelf);
        Assert.False(set.vrtkMovementRight.activeSelf || set.vrtkTunnelOverlay.enabled);
        // Using each settings item once moves it one step, and the six labels show the new values.
        foreach (SettingsItem item in Scene.settingsItems)
            Use(item);
        Assert.Equal(new[] { "MOVEMENT:\nRIGHT TOUCHPAD", "MOVE TYPE:\nCONTROLLER DIRECTION", "AMBIENT OCCLUSION:\nOFF", "TURN MODE:\nSMOOTH TURNING", "TURN SPEED:\n2", "COMFORT MOVE VIGNETTE:\nLOW" },
            Scene.settingsItems.Select(i => i.infoText.text));

        // A rebuilt scene reads the saved choices and applies them: right-pad movement toward the
        // controller's direction, smooth turning, vignette, and ambient occlusion off.
        Scene.Build();
        EngineLoop.RunFrames(3);
        set = Scene.settings;
        Assert.True(set.vrtkMovementRight.activeSelf && set.vrtkSmoothTurningLeft.gameObject.activeSelf && set.vrtkTunnelOverlay.enabled);
        Assert.False(set.vrtkMovementLeft.activeSelf || set.vrtkSnapTurningLeft.gameObject.activeSelf || set.vrtkSmoothTurningRight.gameObject.activeSelf);
        Assert.Equal(VRTK_ObjectControl.DirectionDevices.RightController, set.vrtkTouchpadControlRight.deviceForDirection);
        Assert.False(set.postProcessingProfile.ambientOcclusion.enabled);
        Assert.Equal((30f, 14f, 0.863f), (set.vrtkSnapTurningLeft.anglePerSnap, set.vrtkSmoothTurningRight.maximumRotationSpeed, set.vrtkTunnelOverlay.maximumEffectSize));

        // Using the first and fourth items again wraps them back to left movement and snap
        // turning, and the fifth item's label changes to a 30° turn angle.
        Use(Scene.settingsItems[0]);
        Use(Scene.settingsItems[3]);
        Assert.True(set.vrtkMovementLeft.activeSelf && set.vrtkSnapTurningRight.gameObject.activeSelf);
        Assert.Equal("TURN ANGLE:\n30", Scene.settingsItems[4].infoText.text);
        Assert.Equal(0, Debug.errorCount);
        PlayerPrefs.DeleteAll();
    }
}

/*
 * Drives the combat code end to end. Each test calls Start to build the scene, then uses the
 * static builders to make enemies, weapons and props. It then advances the engine loop by frames
 * or seconds and asserts on health, velocities, recorded audio, haptic pulses and spawned objects.
 * The builders add components to an inactive object and activate it last, so the components'
 * start-up code sees the fields already set. Every test ends by asserting that no error was
 * logged.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using VRTK;
using Xunit;

public class CombatTests
{
    /// <summary>
    /// Creates a tagged object under an optional parent. The parent is set before the position, and
    /// the position setter is world-space, so pos is the final world position whatever the parent's
    /// transform is.
    /// </summary>
    static GameObject Obj(string name, Vector3 pos, string tag = "Untagged", Transform parent = null)
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent, false);
        go.transform.position = pos;
        return go;
    }

    /// <summary>
    /// Builds an enemy of any LivingBase type with a 0.4 box collider and a gravity-free rigidbody.
    /// The object is kept inactive while components are added, so the living component starts up
    /// with maxHealth, hit splashes and the player's impact type already set.
    /// </summary>
    static T Enemy<T>(Vector3 pos, int health) where T : LivingBase
    {
        GameObject go = Obj("Enemy", pos, "Enemy");
        go.SetActive(false);
        go.AddComponent<MeshRenderer>();
        go.AddComponent<BoxCollider>().size = Vector3.one * 0.4f;
        go.AddComponent<Rigidbody>().useGravity = false;
        T living = go.AddComponent<T>();
        living.maxHealth = health;
        living.showHitSplashs = true;
        living.hitImpactType = Scene.player.hitImpactType;
        go.SetActive(true);
        return living;
    }

    // The item is laid in the hand's reach; a frame later the hand grabs it.
    static void Grab(BaseInteract item, VRTK_ControllerEvents controller)
    {
        item.transform.position = controller.transform.position;
        EngineLoop.RunFrames(1);
        Assert.True(item.GetComponent<VRTK_InteractableObject>().Grab(controller.gameObject));
    }

    /// <summary>
    /// Builds a bullet prefab under the prefab root: one damage, destroyed on collision, with a
    /// travel limit of 10. Tests instantiate it or hand it to a staff rather than use it directly.
    /// </summary>
    static BulletBase Bullet()
    {
        GameObject go = Obj("Bullet", Vector3.zero, "Bullet", Scene.prefabRoot);
        go.AddComponent<SphereCollider>().radius = 0.05f;
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<ParticleSystem>();
        BulletBase bullet = go.AddComponent<BulletBase>();
        bullet.destroyOnCollide = true;
        bullet.bulletDamage = 1;
        bullet.distanceTillDestroy = 10;
        return bullet;
    }

    /// <summary>
    /// Builds a staff with a trigger box on the root and a solid child shaft of the same size. Its
    /// tip Velocity sits 0.6 above the handle Velocity, and bullet is the prefab it fires.
    /// </summary>
    static StaffBase Staff(BulletBase bullet)
    {
        GameObject go = Obj("Staff", Vector3.zero, "PlayerWeapon");
        go.SetActive(false);
        // The chained assignment sets both isGrabbable and isUsable to true on the same
        // interactable.
        go.AddComponent<VRTK_InteractableObject>().isGrabbable = go.GetComponent<VRTK_InteractableObject>().isUsable = true;
        go.AddComponent<Rigidbody>();
        BoxCollider root = go.AddComponent<BoxCollider>();
        root.isTrigger = true;
        root.size = new Vector3(0.05f, 1, 0.05f);
        Obj("Shaft", Vector3.zero, "Untagged", go.transform).AddComponent<BoxCollider>().size = root.size;
        StaffBase staff = go.AddComponent<StaffBase>();
        staff.meshRenderer = go.AddComponent<MeshRenderer>();
        staff.handleVelocity = go.AddComponent<Velocity>();
        staff.tipVelocity = Obj("Tip", new Vector3(0, 0.6f, 0), "Untagged", go.transform).AddComponent<Velocity>();
        staff.bulletToShoot = bullet;
        go.SetActive(true);
        return staff;
    }

    /// <summary>
    /// Builds an untagged arrow prefab under the prefab root. The bow spawns copies of it, and
    /// Shoot instantiates it directly.
    /// </summary>
    static Arrow ArrowPrefab()
    {
        GameObject go = Obj("Arrow", Vector3.zero, "Untagged", Scene.prefabRoot);
        go.AddComponent<SphereCollider>().radius = 0.05f;
        go.AddComponent<Rigidbody>();
        return go.AddComponent<Arrow>();
    }

    /// <summary>
    /// Builds a bow whose child string carries a trigger sphere of radius 0.1, the reach within
    /// which a hand can draw. The string's rigidbody is kinematic, so physics does not move it.
    /// </summary>
    static BowBase Bow(Arrow arrow)
    {
        GameObject go = Obj("Bow", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<VRTK_InteractableObject>().isGrabbable = true;
        go.AddComponent<Rigidbody>();
        go.AddComponent<Animator>();
        go.AddComponent<ConfigurableJoint>();
        BoxCollider grip = go.AddComponent<BoxCollider>();
        grip.size = new Vector3(0.05f, 0.6f, 0.05f);
        GameObject str = Obj("String", Vector3.zero, "Untagged", go.transform);
        SphereCollider reach = str.AddComponent<SphereCollider>();
        reach.isTrigger = true;
        reach.radius = 0.1f;
        ArrowPullback pullback = str.AddComponent<ArrowPullback>();
        pullback.rigidb = str.AddComponent<Rigidbody>();
        pullback.rigidb.isKinematic = true;
        BowBase bow = go.AddComponent<BowBase>();
        bow.arrowPullback = pullback;
        // One grip collider serves as the interact collider and as both ignored parts.
        bow.interactCollider = bow.ignoreTopPart = bow.ignoreBottomPart = grip;
        bow.arrowSpawnPos = Obj("ArrowSpawn", Vector3.zero, "Untagged", go.transform).transform;
        bow.arrowObject = arrow.gameObject;
        bow.arrowDamage = 20;
        bow.arrowVelocity = 400;
        // The clip is named so that tests can find the loose sound in AudioSource.played.
        bow.audioLoose = new AudioClip { name = "Loose" };
        go.SetActive(true);
        return bow;
    }

    /// <summary>
    /// Builds the scene and runs three frames so its objects are past their first updates. It then
    /// clears the recorded audio so each test sees only the sounds it caused.
    /// </summary>
    static void Start()
    {
        Scene.Build();
        EngineLoop.RunFrames(3);
        AudioSource.played.Clear();
    }

    [Fact]
    public void ASwingHitsByWeaponStatsAndSpeedAndAnEnemySwordIsParried()
    {
        Start();
        Transform hand = Scene.rightHand.transform;
        // The enemy sits 0.6 in front of the right hand with 20 health.
        EnemyBase enemy = Enemy<EnemyBase>(hand.position + new Vector3(0, 0, 0.6f), 20);
        Scene.player.meeleDamage = 9;
        EngineLoop.RunFrames(1);
        // Pushes the controller forward 0.1 per frame for at most 10 frames, stopping at the first
        // hit, so the hand travels at most 1.
        for (int i = 0; i < 10 && enemy.health == 20; i++)
        {
            Scene.rightController.transform.position += new Vector3(0, 0, 0.1f);
            EngineLoop.RunFrames(1);
        }
        // A single hit is expected to take 13, leaving 7; the same 13 must appear on the hit
        // splash.
        Assert.Equal(20 - 13, enemy.health);
        Assert.True(enemy.GetComponent<Rigidbody>().velocity == new Vector3(0, 4, 4));
        Assert.Equal("13", Object.FindObjectOfType<HitSplash>().GetComponent<TextMeshPro>().text);
        Assert.Equal(Color.red, enemy.GetComponent<MeshRenderer>().material.GetColor("_EmissionColor"));
        ParticleSystem impact = Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "ImpactFlesh(Clone)");
        // The flesh impact is expected to emit 8 particles within 0.5 of the enemy.
        Assert.Equal(8, impact.emitted);
        Assert.True(Vector3.Distance(enemy.transform.position, impact.transform.position) < 0.5f);
        Assert.Contains(AudioSource.played, c => c.name == "ImpactFlesh");
        Assert.Equal(1f, VRTK_ControllerHaptics.lastPulse[Scene.rightController.gameObject]);

        // Second part: a staff in the left hand, and a human enemy 0.3 in front of it wielding a
        // sword that does 2 damage.
        StaffBase staff = Staff(Bullet());
        Grab(staff, Scene.leftController);
        HumanBase human = Enemy<HumanBase>(staff.transform.position + new Vector3(0, 0, 0.3f), 5);
        Animator animator = human.gameObject.AddComponent<Animator>();
        GameObject blade = Obj("EnemySword", human.transform.position, "Untagged", human.transform);
        BoxCollider edge = blade.AddComponent<BoxCollider>();
        edge.isTrigger = true;
        edge.size = Vector3.one * 0.1f;
        EnemySword sword = blade.AddComponent<EnemySword>();
        sword.human = human;
        sword.animator = animator;
        sword.damage = 2;
        EngineLoop.RunFrames(1);
        // Opens the human's damage window before the blade is moved onto the staff.
        human.SendMessage("CanDealDamage", 1);
        // Places the blade 0.05 beside the staff so it overlaps the staff's trigger. The test
        // expects a parry: a block trigger, a closed damage window and a left-hand pulse.
        blade.transform.position = staff.transform.position + new Vector3(-0.05f, 0, 0);
        EngineLoop.RunFrames(2);
        Assert.Contains("block", animator.triggers);
        Assert.False(human.canDealDamage);
        Assert.Equal(1f, VRTK_ControllerHaptics.lastPulse[Scene.leftController.gameObject]);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void HoldingUseOnAStaffShootsBulletsThatHurtAndDiePastTheirDistance()
    {
        Start();
        BulletBase prefab = Bullet();
        StaffBase staff = Staff(prefab);
        // With these values the test expects each bullet to carry 3 damage.
        staff.extraRangeDamage = 1;
        staff.bulletSpeedMultiplicator = 0.8f;
        Scene.player.rangeDamage = 2;
        Grab(staff, Scene.rightController);
        Vector3 tip = staff.tipVelocity.transform.position;
        // The enemy starts 1 to the side of and 2 above the tip, off the path of bullets fired
        // straight up.
        EnemyBase enemy = Enemy<EnemyBase>(tip + new Vector3(1, 2, 0), 10);
        EngineLoop.RunFrames(1);
        // Holding Use starts the shooting; the Unuse at the end stops it.
        staff.GetComponent<VRTK_InteractableObject>().Use(Scene.rightController.gameObject);
        // No bullet exists at 0.65 s, and exactly one exists by 0.75 s.
        EngineLoop.RunSeconds(0.65f);
        Assert.Empty(Object.FindObjectsOfType<BulletBase>());
        EngineLoop.RunSeconds(0.1f);
        BulletBase first = Object.FindObjectsOfType<BulletBase>().Single();
        Assert.True(first.GetComponent<Rigidbody>().velocity == new Vector3(0, 12, 0));
        Assert.Equal(3, first.bulletDamage);
        // After another 0.5 s the first bullet is disabled between 5 and 5.3 from the tip.
        EngineLoop.RunSeconds(0.5f);
        Assert.False(first.enabled);
        Assert.InRange(Vector3.Distance(first.transform.position, tip), 5, 5.3f);
        // Moves the enemy into the bullets' path 2 above the tip. Over the next 0.4 s its health
        // is expected to fall from 10 to 7.
        enemy.transform.position = tip + new Vector3(0, 2, 0);
        EngineLoop.RunSeconds(0.4f);
        Assert.Equal(7, enemy.health);
        staff.GetComponent<VRTK_InteractableObject>().Unuse(Scene.rightController.gameObject);
        EngineLoop.RunSeconds(0.5f);

        // Enemies aim at the head.
        BulletBase shot = Object.Instantiate(prefab.gameObject, Scene.headset.position + new Vector3(0, 0, 1), Quaternion.identity).GetComponent<BulletBase>();
        // Fired from 1 in front of the headset at 10 toward it, the shot passes the head within
        // the 0.2 s run. The player is expected at 5 health, with a flesh impact within 1 of the
        // head.
        shot.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, -10);
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal(5, Scene.player.health);
        Assert.True(Vector3.Distance(Scene.headset.position, Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "ImpactFlesh(Clone)").transform.position) < 1);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void ADrawnBowShootsAnArrowBySpeedAndDamageOfTheDrawThatSticks()
    {
        Start();
        BowBase bow = Bow(ArrowPrefab());
        Grab(bow, Scene.rightController);
        Vector3 at = bow.transform.position;
        // The enemy is 3 ahead with 40 health. Its head child at 2.7 is struck first by an arrow
        // flying along +z.
        EnemyBase enemy = Enemy<EnemyBase>(at + new Vector3(0, 0, 3), 40);
        GameObject head = Obj("Head", at + new Vector3(0, 0, 2.7f), "Untagged", enemy.transform);
        head.AddComponent<BoxCollider>().size = Vector3.one * 0.3f;
        head.AddComponent<DamageMultiplier>().multiplier = 2;
        Transform drawHand = Scene.leftController.transform;
        // Puts the drawing hand on the bow and runs five frames before pressing, so the string's
        // reach sees the hand. The press is expected to spawn exactly one arrow.
        drawHand.position = at;
        EngineLoop.RunFrames(5);
        Scene.leftController.PressTrigger();
        EngineLoop.RunFrames(1);
        Arrow arrow = Object.FindObjectsOfType<Arrow>().Single();
        // Pulling the hand back 0.1 is expected to give a pullback of 0.35 and put the arrow 1.01
        // ahead of the bow.
        drawHand.position = at - new Vector3(0, 0, 0.1f);
        EngineLoop.RunFrames(3);
        Assert.Equal(0.35f, bow.arrowPullback.currentPullback, 3);
        Assert.True(arrow.transform.position == at + new Vector3(0, 0, 1.01f));
        // The bow hand's trigger does not let the string go.
        Scene.rightController.ReleaseTrigger();
        Assert.True(bow.arrowPullback.isGrabbing);
        // Releasing the drawing hand's trigger looses the arrow with 15 damage, a forward speed of
        // 14 and the Loose sound.
        Scene.leftController.ReleaseTrigger();
        EngineLoop.RunFrames(2);
        Assert.True(arrow.shot);
        Assert.Equal(15, arrow.damage);
        Assert.Equal(14, arrow.GetComponent<Rigidbody>().velocity.z, 2);
        Assert.Contains(AudioSource.played, c => c.name == "Loose");
        EngineLoop.RunSeconds(0.3f);
        // The head's multiplier of 2 doubles the arrow's 15 damage to 30, so health goes 40 to 10.
        // The arrow then sticks: it is parented to the head and becomes kinematic.
        Assert.Equal(40 - 30, enemy.health);
        Assert.Same(head.transform, arrow.transform.parent);
        Assert.True(arrow.GetComponent<Rigidbody>().isKinematic);
        // A hand that holds an item does not draw.
        Grab(Staff(Bullet()), Scene.leftController);
        Scene.leftController.PressTrigger();
        Assert.False(bow.arrowPullback.isGrabbing);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void APoisonAuraChargePoisonsNearbyEnemiesInPulsesUnlessImmune()
    {
        Start();
        PlayerLiving player = Scene.player;
        // One aura charge. Near and immune stand 1.2 to either side; far stands 3 ahead.
        player.poisonousAuraCharge = 1;
        Vector3 body = player.transform.position;
        EnemyBase near = Enemy<EnemyBase>(body + new Vector3(1.2f, 0, 0), 10);
        EnemyBase immune = Enemy<EnemyBase>(body + new Vector3(-1.2f, 0, 0), 10);
        EnemyBase far = Enemy<EnemyBase>(body + new Vector3(0, 0, 3), 10);
        foreach (EnemyBase e in new[] { near, immune, far })
            e.poisonEffect = player.poisonEffect;
        immune.immuneToEffects = new[] { EFFECT.POISON };
        // Spawning the Bat prefab at the player's body is expected, within three frames, to leave
        // the player at 5 health and spend the charge to 0.
        Object.Instantiate(Scene.prefabRoot.Find("Bat").gameObject, body, Quaternion.identity);
        EngineLoop.RunFrames(3);
        Assert.Equal(5, player.health);
        Assert.Equal(0, player.poisonousAuraCharge);
        // No poison damage lands in the first 2.4 s; the first pulse of 2 lands by 2.6 s, shown
        // with a green splash.
        EngineLoop.RunSeconds(2.4f);
        Assert.Equal(10, near.health);
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal(8, near.health);
        HitSplash splash = Object.FindObjectsOfType<HitSplash>().Single();
        Assert.Equal(Color.green, splash.GetComponent<TextMeshPro>().color);
        // Nine more seconds bring near from 8 to 4, two more pulses of 2. Immune is spared by its
        // list and far by distance.
        EngineLoop.RunSeconds(9);
        Assert.Equal(4, near.health);
        Assert.Equal(10, immune.health);
        Assert.Equal(10, far.health);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void AKilledEnemyDropsCoinsForThePlayerAndTellsEveryDeathListener()
    {
        Start();
        // Coin prefab with a 1.5 trigger pickup radius, worth 2 each.
        GameObject coin = Obj("Coin", Vector3.zero, "Untagged", Scene.prefabRoot);
        SphereCollider pickup = coin.AddComponent<SphereCollider>();
        pickup.isTrigger = true;
        pickup.radius = 1.5f;
        coin.AddComponent<Coin>().coinAmount = 2;
        coin.GetComponent<Rigidbody>().drag = 2;

        EnemyBase enemy = Enemy<EnemyBase>(Scene.player.transform.position + new Vector3(0, 0.5f, 1), 5);
        GameObject go = enemy.gameObject;
        // The enemy is deactivated again so the drop table, dismember parts and ragdoll are set
        // before its start-up. destroyOnDeath is false so its object stays for the later asserts.
        go.SetActive(false);
        enemy.destroyOnDeath = false;
        // Probability 1 with amount 3 means every death drops three coins.
        go.AddComponent<DropTable>().dropEntries = new[] { new DropTable.DropEntry { objToDrop = coin, probability = 1, amount = 3 } };
        GameObject head = Obj("Head", go.transform.position + Vector3.up * 0.3f, "Untagged", go.transform);
        head.AddComponent<MeshRenderer>();
        enemy.objToDismemberOnDeath = new[] { head.AddComponent<DismemberObject>() };
        GameObject arm = Obj("Arm", go.transform.position + Vector3.right * 0.3f, "Untagged", go.transform);
        RagdollCreator ragdoll = go.AddComponent<RagdollCreator>();
        ragdoll.livingBase = enemy;
        ragdoll.baseObj = go;
        ragdoll.connectors = new[] { arm };
        go.SetActive(true);

        // The watcher is configured while inactive. Its watch list holds a null entry beside the
        // enemy, and the test still expects no logged error.
        GameObject watcher = Obj("Activator", Vector3.zero);
        watcher.SetActive(false);
        ScriptActivatorOnDestroy activator = watcher.AddComponent<ScriptActivatorOnDestroy>();
        activator.objectsToWatch = new LivingBase[] { enemy, null };
        RotateWhenIdle spinner = watcher.AddComponent<RotateWhenIdle>();
        spinner.shouldMoveUpDown = false;
        activator.scriptsToEnable = new MonoBehaviour[] { spinner };
        watcher.SetActive(true);
        GameObject door = Obj("Door", Scene.player.transform.position);
        door.AddComponent<BoxCollider>().isTrigger = true;
        Transform leaf = Obj("Leaf", door.transform.position, "Untagged", door.transform).transform;
        door.AddComponent<DoorPropRoomActivator>().AddObjectsToWatch(enemy);
        EngineLoop.RunFrames(3);
        Assert.False(spinner.enabled);
        // SendMessage runs synchronously, so the spinner is enabled and three coins exist on the
        // very next line.
        enemy.SendMessage("Debug_Kill");
        Assert.True(spinner.enabled);
        Assert.Equal(3, Object.FindObjectsOfType<Coin>().Length);
        EngineLoop.RunFrames(3);
        // Three frames later the head is replaced by a free copy with a rigidbody, and a spring
        // joint ties the body to the arm. The body moves up at 3 and the enemy component is
        // disabled.
        Assert.Null(go.transform.Find("Head"));
        Assert.NotNull(GameObject.Find("Head(Clone)").GetComponent<Rigidbody>());
        Assert.Same(arm.GetComponent<Rigidbody>(), go.GetComponent<SpringJoint>().connectedBody);
        Assert.Equal(3, go.GetComponent<Rigidbody>().velocity.y, 3);
        Assert.False(enemy.enabled);
        EngineLoop.RunSeconds(3);
        Assert.Empty(Object.FindObjectsOfType<Coin>());
        // Three coins of 2 each give 6 cash.
        Assert.Equal(6, Scene.player.currentCash);
        float swing = leaf.localEulerAngles.y;
        // 255 is 360 minus 105, so a swing of about 105 degrees either way passes.
        Assert.True(Mathf.Abs(swing - 105) <= 3 || Mathf.Abs(swing - 255) <= 3, swing.ToString());
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void PropDeathsShowTheSecretRoomAndALockWithAKeyOpensItsPrisonDoor()
    {
        Start();
        Vector3 at = new Vector3(20, 1, 0);
        // The secret room is tagged RoomBounds and starts inactive. The wall beside it is a
        // DestroyProp with 1 health.
        GameObject secret = Obj("SecretRoom", at + new Vector3(2, 0, 0), "RoomBounds");
        secret.AddComponent<BoxCollider>().size = Vector3.one * 2;
        GameObject wall = Obj("Wall", at, "DestroyProp");
        wall.SetActive(false);
        wall.AddComponent<LivingBase>().maxHealth = 1;
        wall.AddComponent<BreakWall>();
        wall.SetActive(true);
        secret.SetActive(false);

        GameObject lockObj = Obj("Lock", at + Vector3.up);
        lockObj.SetActive(false);
        lockObj.AddComponent<VRTK_InteractableObject>().isUsable = true;
        lockObj.AddComponent<LivingBase>();
        lockObj.AddComponent<Lock>().destroyParticles = Obj("LockBreak", Vector3.zero, "Untagged", Scene.prefabRoot);
        lockObj.SetActive(true);
        // The prison door is a child of a Cell object, hinged and bound to the lock.
        GameObject door = Obj("PrisonDoor", at, "Untagged", Obj("Cell", at).transform);
        door.SetActive(false);
        Rigidbody hinge = door.AddComponent<Rigidbody>();
        door.AddComponent<HingeJoint>();
        door.AddComponent<PrisonDoor>().correspondingLock = lockObj.GetComponent<Lock>();
        door.SetActive(true);
        EngineLoop.RunFrames(2);
        // Before the lock opens, the door's rigidbody is fully frozen.
        Assert.Equal(RigidbodyConstraints.FreezeAll, hinge.constraints);

        wall.SendMessage("Debug_Kill");
        Assert.True(secret.activeSelf);
        var use = lockObj.GetComponent<VRTK_InteractableObject>();
        GameObject hand = Scene.rightController.gameObject;
        // Using the lock without a key leaves the door frozen.
        use.Use(hand);
        use.Unuse(hand);
        EngineLoop.RunFrames(1);
        Assert.Equal(RigidbodyConstraints.FreezeAll, hinge.constraints);
        // With one key, a use spends it and destroys the lock; a destroyed Unity object compares
        // equal to null. The door then rotates only about Y.
        Scene.player.currentKeys = 1;
        use.Use(hand);
        EngineLoop.RunFrames(1);
        Assert.Equal(0, Scene.player.currentKeys);
        Assert.True(lockObj == null);
        Assert.Equal(RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ, hinge.constraints);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void AHeldSwordHitsOnlyWhenSwungFastAndAddsItsDamageAndEffect()
    {
        Start();
        GameObject go = Obj("Sword", Vector3.zero);
        go.SetActive(false);
        go.AddComponent<VRTK_InteractableObject>().isGrabbable = true;
        go.AddComponent<Rigidbody>();
        BoxCollider blade = go.AddComponent<BoxCollider>();
        blade.isTrigger = true;
        // The trigger blade is 0.8 long along z, centred 0.4 from the handle.
        blade.size = new Vector3(0.05f, 0.05f, 0.8f);
        blade.center = new Vector3(0, 0, 0.4f);
        SwordBase sword = go.AddComponent<SwordBase>();
        sword.damage = 10;
        // Both the handle and the tip must reach a speed of 2 for a hit to count.
        sword.minHandleVelocity = sword.minTipVelocity = 2;
        sword.handleVelocity = go.AddComponent<Velocity>();
        sword.tipVelocity = Obj("Tip", new Vector3(0, 0, 0.8f), "Untagged", go.transform).AddComponent<Velocity>();
        sword.swingSound = new AudioClip { name = "Swing" };
        sword.effect = EFFECT.FIRE;
        sword.effectChance = 1;
        sword.effectDamage = 2;
        go.SetActive(true);
        Grab(sword, Scene.rightController);
        Transform controller = Scene.rightController.transform;
        EnemyBase enemy = Enemy<EnemyBase>(controller.position + new Vector3(0, 0, 1.3f), 30);
        enemy.fireEffect = Scene.player.fireEffect;
        EngineLoop.RunFrames(2);
        // While the sword is held, the hand's own collider is disabled.
        Assert.False(Scene.rightHand.GetComponent<BoxCollider>().enabled);

        // A slow push of 0.02 per frame over 20 frames reaches the enemy 1.3 ahead without a hit
        // or a swing sound.
        for (int i = 0; i < 20; i++)
        {
            controller.position += new Vector3(0, 0, 0.02f);
            EngineLoop.RunFrames(1);
        }
        Assert.Equal(30, enemy.health);
        Assert.DoesNotContain(AudioSource.played, c => c.name == "Swing");
        // Pulls the hand back 1 and clears the audio, so only the fast swing's sounds are counted.
        controller.position -= new Vector3(0, 0, 1);
        EngineLoop.RunFrames(2);
        AudioSource.played.Clear();
        // At 0.05 per frame the swing hits for 11 with exactly one swing sound. The fire effect
        // then takes 2 more by 2.6 s.
        for (int i = 0; i < 20 && enemy.health == 30; i++)
        {
            controller.position += new Vector3(0, 0, 0.05f);
            EngineLoop.RunFrames(1);
        }
        Assert.Equal(30 - 11, enemy.health);
        Assert.Single(AudioSource.played, c => c.name == "Swing");
        EngineLoop.RunSeconds(2.6f);
        Assert.Equal(30 - 11 - 2, enemy.health);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void DoHitIsTurnedAwayByTheCooldownTheTagFilterAndInvincibility()
    {
        Start();
        EnemyBase e = Enemy<EnemyBase>(new Vector3(20, 1, 0), 20);
        // Sets a hit cooldown of 0.5 and wires up poison for the invincible poison check below.
        e.hitCooldown = 0.5f;
        e.poisonEffect = Scene.player.poisonEffect;
        GameObject hand = Scene.rightHand.gameObject, bullet = Obj("Shot", Vector3.zero, "Bullet");
        EngineLoop.RunFrames(1);
        // The first hand hit lands for 2. A second hand hit at once returns 0, inside the
        // cooldown.
        Assert.Equal(2, e.DoHit(hand, 2));
        Assert.Equal(0, e.DoHit(hand, 2));
        // Knockback at this point is expected to leave the enemy at rest.
        e.Knockback(hand.transform.position, 5);
        Assert.True(e.GetComponent<Rigidbody>().velocity == Vector3.zero);
        // Waiting 0.55 s passes the 0.5 cooldown. Two bullet hits in a row then each return 1.
        EngineLoop.RunSeconds(0.55f);
        Assert.Equal(1, e.DoHit(bullet, 1));
        Assert.Equal(1, e.DoHit(bullet, 1));
        // With the tag filter, a hand hit and a hit with no source both return 0, while a bullet
        // still lands.
        e.damageOnlyFromTag = new[] { "Bullet" };
        Assert.Equal(0, e.DoHit(hand, 1));
        Assert.Equal(0, e.DoHit(null, 1));
        Assert.Equal(1, e.DoHit(bullet, 1));
        // Invincibility refuses both a plain hit and a poison hit.
        e.invincible = true;
        Assert.Equal(0, e.DoHit(bullet, 1));
        Assert.Equal(0, e.DoHit(bullet, 1, ATTACKTYPE.POISON, Vector3.zero));
        EngineLoop.RunSeconds(3);
        // Loss is 2 from the hand plus 3 bullet hits of 1, giving 15; the refused poison never
        // ticks.
        Assert.Equal(20 - 2 - 3, e.health);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void FireAndPoisonHitsRunOneTimedEffectEachUnlessImmune()
    {
        Start();
        EnemyBase e = Enemy<EnemyBase>(new Vector3(20, 1, 0), 30), immune = Enemy<EnemyBase>(new Vector3(22, 1, 0), 30);
        foreach (EnemyBase l in new[] { e, immune })
        {
            l.fireEffect = Scene.player.fireEffect;
            l.poisonEffect = Scene.player.poisonEffect;
        }
        immune.immuneToEffects = new[] { EFFECT.FIRE, EFFECT.POISON };
        var told = new System.Collections.Generic.List<string>();
        // Records each hit event as its attack type and damage.
        e.HitEvent += (info, dmg) => told.Add(info.attacktype + " " + dmg);
        EngineLoop.RunFrames(1);
        // Fire 3 and poison 4 each return their damage but leave health at 30 at first. The second
        // fire hit of 9 comes while the first fire runs.
        Assert.Equal(3, e.DoHit(null, 3, ATTACKTYPE.FIRE, Vector3.zero));
        e.DoHit(null, 9, ATTACKTYPE.FIRE, Vector3.zero);
        Assert.Equal(4, e.DoHit(null, 4, ATTACKTYPE.POISON, Vector3.zero));
        immune.DoHit(null, 3, ATTACKTYPE.FIRE, Vector3.zero);
        immune.DoHit(null, 3, ATTACKTYPE.POISON, Vector3.zero);
        Scene.player.DoHit(null, 5, ATTACKTYPE.FIRE, Vector3.zero);
        Assert.Equal(30, e.health);
        EngineLoop.RunSeconds(2.6f);
        // After 2.6 s the loss is 3 plus 4. Only those two hits have raised events, so the 9 has
        // not.
        Assert.Equal(30 - 3 - 4, e.health);
        Assert.Equal(new[] { "FIRE 3", "POISON 4" }, told);
        Assert.Equal(5, Scene.player.health);
        // Poison splashes are green and fire splashes are orange.
        var colors = Object.FindObjectsOfType<TextMeshPro>().Select(t => t.color).ToList();
        Assert.Contains(Color.green, colors);
        Assert.Contains(new Color(1, 0.5f, 0), colors);
        EngineLoop.RunSeconds(5.2f);
        // After 5.2 s more the total loss is 21 (9 fire, 12 poison). The immune enemy keeps 30,
        // and the fire's light is off.
        Assert.Equal(30 - 9 - 12, e.health);
        Assert.Equal(30, immune.health);
        Assert.False(e.transform.Find("PlayerFire(Clone)").GetComponent<Light>().enabled);
        Assert.Equal(0, Debug.errorCount);
    }

    /// <summary>
    /// Spawns an arrow 0.5 behind the part, marked as shot with the given damage and fire chance,
    /// flying +z at 10. The 0.1 s run lets it travel 1, past the 0.5 gap.
    /// </summary>
    static void Shoot(Arrow prefab, GameObject part, int damage, float fire = 0)
    {
        Arrow a = Object.Instantiate(prefab.gameObject, part.transform.position - new Vector3(0, 0, 0.5f), Quaternion.identity).GetComponent<Arrow>();
        a.shot = true;
        a.damage = damage;
        a.chanceFireEffect = fire;
        a.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 10);
        EngineLoop.RunSeconds(0.1f);
    }

    [Fact]
    public void ArrowsRespectArmourAndMayDismemberAndSetOnFire()
    {
        Start();
        Arrow prefab = ArrowPrefab();
        EnemyBase e = Enemy<EnemyBase>(new Vector3(20, 1, 0), 30);
        // Freezing the enemy keeps the arrows from pushing it out of line with its parts.
        e.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
        e.fireEffect = Scene.player.fireEffect;
        // Adds a 0.2 box child 0.6 above the enemy, offset x to the side.
        GameObject Part(string name, float x)
        {
            GameObject part = Obj(name, e.transform.position + new Vector3(x, 0.6f, 0), "Untagged", e.transform);
            part.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            return part;
        }
        ArmorPiece helmet = Part("Helmet", 0).AddComponent<ArmorPiece>();
        helmet.maxHealth = 2;
        GameObject head = Part("Head", 0.4f), arm = Part("Arm", -0.4f);
        head.AddComponent<ArmoredPart>().armorPieceToWatch = helmet;
        arm.AddComponent<MeshRenderer>();
        arm.AddComponent<DismemberObject>();
        EngineLoop.RunFrames(1);
        // While the helmet stands, a head shot does no damage.
        Shoot(prefab, head, 5);
        Assert.Equal(30, e.health);
        // Five damage on a 2-health helmet destroys it, and the enemy is unhurt.
        Shoot(prefab, helmet.gameObject, 5);
        Assert.Equal(30, e.health);
        Assert.True(helmet == null);
        Shoot(prefab, head, 5);
        Assert.Equal(25, e.health);
        // A fire chance of 1 on the dismemberable arm takes 5 and sets the enemy alight. It leaves
        // an unparented copy of the arm.
        Shoot(prefab, arm, 5, 1);
        Assert.Equal(20, e.health);
        Assert.Null(GameObject.Find("Arm(Clone)").transform.parent);
        Assert.NotNull(e.transform.Find("PlayerFire(Clone)"));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void AStaffPutBackInTheHandGoesWithItAndIsThrownWithItsSpeed()
    {
        Start();
        StaffBase staff = Staff(Bullet());
        Rigidbody body = staff.GetComponent<Rigidbody>();
        Transform hand = Scene.leftController.transform;
        EngineLoop.RunFrames(1);
        // Equips the staff straight into the left hand without Grab. The game handler is expected
        // to record it and make it kinematic.
        staff.StartEquipBackInHandAfterInventoryClose(hand.gameObject);
        EngineLoop.RunFrames(3);
        Assert.Same(staff, GameHandler.instance.itemInLeftController);
        Assert.True(body.isKinematic);
        // The staff is expected to follow the hand's 0.1 move within one frame.
        hand.position += new Vector3(0, 0, 0.1f);
        EngineLoop.RunFrames(1);
        Assert.True(staff.transform.position == hand.position);
        // After release the staff is unparented, driven by physics again and moving at 6 along z.
        staff.GetComponent<VRTK_InteractableObject>().Ungrab(hand.gameObject);
        Assert.Null(staff.transform.parent);
        Assert.False(body.isKinematic);
        Assert.Equal(6, body.velocity.z, 2);
        // At 6 for 0.1 s the staff moves about 0.6 ahead, hence the range 0.55 to 0.65.
        EngineLoop.RunSeconds(0.1f);
        Assert.InRange(staff.transform.position.z - hand.position.z, 0.55f, 0.65f);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void AnArrowStuckInAMovingEnemyMovesAndTurnsWithIt()
    {
        Start();
        EnemyBase e = Enemy<EnemyBase>(new Vector3(20, 1, 0), 30);
        EngineLoop.RunFrames(1);
        Shoot(ArrowPrefab(), e.gameObject, 5);
        Assert.Equal(25, e.health);
        Transform arrow = Object.FindObjectOfType<Arrow>().transform;
        // Stores the arrow's offset and rotation in the enemy's local frame to compare after it
        // moves.
        Vector3 offset = Quaternion.Inverse(e.transform.rotation) * (arrow.position - e.transform.position);
        Quaternion turn = Quaternion.Inverse(e.transform.rotation) * arrow.rotation;
        Rigidbody body = e.GetComponent<Rigidbody>();
        body.mass = 20;
        // 2 along x and pi radians per second about y. Over 0.5 s that is 1 of travel, to x about
        // 21, and a quarter turn.
        body.velocity = new Vector3(2, 0, 0);
        body.angularVelocity = new Vector3(0, Mathf.PI, 0);
        EngineLoop.RunSeconds(0.5f);
        Assert.InRange(e.transform.position.x, 20.8f, 21.2f);
        // The arrow must keep its local offset within 0.01 and its local facing within 1 degree.
        Assert.InRange(Vector3.Distance(e.transform.position + e.transform.rotation * offset, arrow.position), 0, 0.01f);
        Assert.InRange(Vector3.Angle(e.transform.rotation * turn * Vector3.forward, arrow.forward), 0, 1);
        Assert.Equal(0, Debug.errorCount);
    }
}

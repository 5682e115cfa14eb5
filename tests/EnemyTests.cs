/*
 * Drives enemy AI, bosses, traps and spawners through a simulated engine loop. Each test rebuilds
 * the scene with Begin and assembles enemies by hand from components, either on new GameObjects or
 * on copies of scene prefabs. It then steers the player by moving the headset, advances time in
 * frames or seconds, and asserts on health, animator triggers, clone counts and positions. Obj,
 * Box, Projectile and Walker build templates under Scene.prefabRoot, so their Instantiate copies
 * carry the "(Clone)" names that Count and Find look up. Every test ends by requiring
 * Debug.errorCount to be zero, so any error logged during the run fails it.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests
{
    static readonly Vector3 Down = Vector3.down;

    // Builds the scene and returns a spot at head height 20 m beside the player, far from every enemy's sight.
    static Vector3 Begin()
    {
        Scene.Build();
        // Seeding Random after the build makes the random choices of enemies and spawners repeat
        // identically on every run.
        UnityEngine.Random.InitState(1);
        // Three frames let the freshly built scene finish its startup before a test moves
        // anything.
        EngineLoop.RunFrames(3);
        return Scene.headset.position + new Vector3(20, 0, 0);
    }

    /// <summary>
    /// Moving the headset is how the tests move the player; the tenth of a second lets triggers and
    /// AI react to the new position before the next assertion.
    /// </summary>
    static void Walk(Vector3 head)
    {
        Scene.headset.position = head;
        EngineLoop.RunSeconds(0.1f);
    }

    /// <summary>
    /// Steps one frame at a time until done holds or the given simulated time runs out, then
    /// evaluates done once more and returns that. A condition that becomes true on the last frame
    /// therefore still passes, and any side effect inside done, like the assignment at the MistBall
    /// wait, runs again at the end.
    /// </summary>
    static bool Until(Func<bool> done, float seconds)
    {
        for (float t = 0; t < seconds && !done(); t += EngineLoop.frameTime)
            EngineLoop.RunFrames(1);
        return done();
    }

    /// <summary>
    /// Counts only Instantiate copies, because those get the "(Clone)" suffix; the template under
    /// prefabRoot and children with their own names are not counted.
    /// </summary>
    static int Count(string prefab) => Object.FindObjectsOfType<Transform>().Count(t => t.name == prefab + "(Clone)");

    /// <summary>
    /// SetParent with worldPositionStays false is followed by setting the world position, so pos is
    /// always world space whatever the parent is.
    /// </summary>
    static GameObject Obj(string name, Vector3 pos, Transform parent = null, string tag = "Untagged")
    {
        var go = new GameObject(name) { tag = tag };
        go.transform.SetParent(parent, false);
        go.transform.position = pos;
        return go;
    }

    /// <summary>
    /// The BoxCollider is added before T, so it already exists when T is attached. It is a trigger
    /// unless trigger is false, and the method returns the new T, not the collider.
    /// </summary>
    static T Box<T>(GameObject go, Vector3 size, bool trigger = true) where T : Component
    {
        var box = go.AddComponent<BoxCollider>();
        box.size = size;
        box.isTrigger = trigger;
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Builds a gravity-free trigger sphere with a light under prefabRoot, used as the bullet
    /// template; its copies are named name + "(Clone)".
    /// </summary>
    static GameObject Projectile(string name)
    {
        GameObject go = Obj(name, Vector3.zero, Scene.prefabRoot);
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<SphereCollider>().isTrigger = true;
        go.AddComponent<Light>();
        return go;
    }

    /// <summary>
    /// Builds an Enemy-tagged walking enemy template: a gravity-free body, a solid unit box with 10
    /// health, and an AI of type T that stops at stopAt metres from the player.
    /// </summary>
    static GameObject Walker<T>(float stopAt) where T : AIWalkToEnemy
    {
        GameObject go = Obj("Walker", Vector3.zero, Scene.prefabRoot, "Enemy");
        go.AddComponent<Rigidbody>().useGravity = false;
        go.AddComponent<Animator>();
        Box<EnemyBase>(go, Vector3.one, false).maxHealth = 10;
        go.AddComponent<T>().stopAtDistance = stopAt;
        return go;
    }

    static T Spawn<T>(GameObject prefab, Vector3 pos) where T : Component => Object.Instantiate(prefab, pos, Quaternion.identity).GetComponent<T>();

    [Fact]
    public void EnemiesSeeTheComingPlayerTellTheirNeighboursAndAttack()
    {
        // feet is 0.9 m below the spot, the height the walkers and the knight are placed at; the
        // player is still at the start, far from all of them.
        Vector3 s = Begin(), feet = s + Down * 0.9f;
        GameObject bat = Object.Instantiate(Scene.prefabRoot.Find("Bat").gameObject, s + new Vector3(0, 0, 5), Quaternion.identity);
        // The golem stands 5 m to the side of the spot and stops 1.5 m from the player, which the
        // later range check of 0 to 1.6 m allows for.
        AIGolem golem = Spawn<AIGolem>(Walker<AIGolem>(1.5f), feet + new Vector3(-5, 0, 0));
        var notify = golem.gameObject.AddComponent<AINotifyNearbyEnemies>();
        // The knight is placed 3 m from the golem, inside this 6 m radius, so the golem's sighting
        // reaches it after the half-second delay.
        notify.notifyRadius = 6;
        notify.notifyDelay = 0.5f;
        GameObject k = Obj("MistKnight", Vector3.zero, Scene.prefabRoot, "Enemy");
        k.AddComponent<Rigidbody>().isKinematic = true;
        k.AddComponent<Animator>();
        k.AddComponent<EnemyMistKnight>().maxHealth = 5;
        var mk = k.AddComponent<AIMistKnight>();
        // From its place the knight is about 5.8 m (the length of (5, 0, 3)) from the point under
        // the player, beyond this 3 m, so it never sees the player itself.
        mk.recognitionDistance = 3;
        mk.attackDelay = 0.5f;
        mk.projectile = Projectile("MistBall");
        mk.projectileSpeed = 4;
        mk.projectileSpawnPos = Obj("SpawnPos", Vector3.forward, k.transform).transform;
        // (5, 0, -3) is the step from the knight's place to the point under the spot, so the
        // knight is turned to face the player, and the shot's speed along this direction is
        // checked later.
        Vector3 toPlayer = new Vector3(5, 0, -3).normalized;
        AIMistKnight knight = Object.Instantiate(k, feet + new Vector3(-5, 0, 3), Quaternion.LookRotation(toPlayer)).GetComponent<AIMistKnight>();
        Vector3 batStart = bat.transform.position;

        // With the player far away, nobody may notice them for two seconds, yet the bat must still
        // move more than half a metre on its own.
        EngineLoop.RunSeconds(2);
        Assert.False(golem.hasSeenPlayer || bat.GetComponent<AI>().hasSeenPlayer);
        Assert.True(Vector3.Distance(batStart, bat.transform.position) > 0.5f);

        Walk(s);
        // Within 0.3 s of the player arriving, the golem sees them and gets an exclamation mark as
        // a child.
        Assert.True(Until(() => golem.hasSeenPlayer, 0.3f));
        Assert.NotNull(golem.transform.Find("ExclamationMark(Clone)"));
        // The golem walks up and triggers its attack within 4 s, stopping within 1.6 m, and by
        // then the exclamation mark has been removed.
        Assert.True(Until(() => golem.GetComponent<Animator>().triggers.Contains("normalAttack"), 4));
        Assert.InRange(Vector3.Distance(golem.transform.position, Scene.player.transform.position), 0, 1.6f);
        Assert.Null(golem.transform.Find("ExclamationMark(Clone)"));

        Assert.False(knight.hasSeenPlayer);
        // The knight attacks although it never saw the player; only the golem's notice can have
        // set it off.
        Assert.Contains("attack", knight.GetComponent<Animator>().triggers);
        Rigidbody ball = null;
        // Waits for exactly one moving MistBall copy and keeps it in ball; SingleOrDefault would
        // throw if two existed at once.
        Assert.True(Until(() => (ball = Object.FindObjectsOfType<Rigidbody>().SingleOrDefault(r => r.name == "MistBall(Clone)")) != null && ball.velocity != Vector3.zero, 2));
        Assert.InRange(ball.transform.localScale.x, 0.95f, 1);
        // The shot's velocity along the direction to the player equals projectileSpeed 4 to two
        // decimals, so it flies straight along the knight's facing.
        Assert.Equal(4, Vector3.Dot(ball.velocity, toPlayer), 2);

        // The first bat reaches the player and is destroyed within 10 s, leaving health at 5.
        Assert.True(Until(() => bat == null, 10));
        Assert.Equal(5, Scene.player.health);
        // Past the hit cooldown, one that comes up beside the still player, flying past the head, turns onto it too.
        EngineLoop.RunSeconds(Scene.player.hitCooldown);
        bat = Object.Instantiate(Scene.prefabRoot.Find("Bat").gameObject, s + new Vector3(1, -1, 0), Quaternion.identity);
        Assert.True(Until(() => bat == null, 5));
        // The second bat costs exactly one more point, from 5 to 4.
        Assert.Equal(4, Scene.player.health);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void PlantBossFightRunsFromTheActivatorToTheUpgradeTable()
    {
        // feet here is 1.7 m below the spot. The activator lies 3 m ahead and the door 3 m behind,
        // both as 2 m trigger boxes 0.7 m below head height.
        Vector3 s = Begin(), feet = s + Down * 1.7f;
        BossActivator activator = Box<BossActivator>(Obj("BossActivator", s + new Vector3(0, -0.7f, 3)), Vector3.one * 2);
        BossDoor door = Box<BossDoor>(Obj("BossDoor", s + new Vector3(0, -0.7f, -3)), Vector3.one * 2);
        door.bossActivator = activator;
        Animator doorAnim = door.gameObject.AddComponent<Animator>();

        // The plant is built inactive and only switched on after every field is set, so its
        // components start with a complete setup.
        GameObject plant = Obj("Killerplant", feet + new Vector3(0, 0, 8), null, "Enemy");
        plant.SetActive(false);
        plant.AddComponent<MeshCollider>();
        Animator plantAnim = plant.AddComponent<Animator>(), leaf = Obj("Leaf", plant.transform.position, plant.transform).AddComponent<Animator>();
        GameObject headObj = Obj("Head", plant.transform.position + Vector3.up * 2, plant.transform);
        headObj.AddComponent<LookAtPlayer>().distanceToBeginLooking = 20;
        var head = headObj.AddComponent<BossKillerplantHead>();
        head.shootPos = head.transform;
        head.spitParticles = headObj.AddComponent<ParticleSystem>();
        head.spitDamageObject = Projectile("Spit");
        ParticleSystem leaves = Obj("Leaves", feet, plant.transform).AddComponent<ParticleSystem>();
        GameObject table = Obj("UpgradeTable", feet, plant.transform);
        table.AddComponent<PerkUpgradeTable>();
        table.SetActive(false);
        var boss = plant.AddComponent<BossKillerplant>();
        boss.maxHealth = 60;
        (boss.leafAnimators, boss.animatorPlant, boss.killerHead, boss.bossActivator, boss.upgradeTable) = (new[] { leaf }, plantAnim, head, activator, table);
        (boss.leavesComingUpParticles, boss.potionToSpawn) = (leaves, Projectile("Potion"));
        boss.potionSpawnPositions = new[] { Obj("P1", feet, plant.transform).transform, Obj("P2", feet, plant.transform).transform };
        plant.SetActive(true);
        int deaths = 0;
        boss.DeathEvent += () => deaths++;

        // Passing through the door before touching the activator makes it open and then close.
        Walk(door.transform.position + Vector3.up * 0.7f);
        Walk(s);
        Assert.Equal(new[] { "DoorOpen", "DoorClose" }, doorAnim.triggers);
        // Until the fight starts, the plant is hidden at a scale of 0.001.
        Assert.Equal(0.001f, plant.transform.localScale.x);
        // After the activator is touched, passing the door again only adds a DoorClose with no
        // DoorOpen, so the door shuts the player in.
        Walk(activator.transform.position + Vector3.up * 0.7f);
        Walk(door.transform.position + Vector3.up * 0.7f);
        Walk(s);
        Assert.Equal(new[] { "DoorOpen", "DoorClose", "DoorClose" }, doorAnim.triggers);

        // After 1.2 s the plant has grown to full scale and faces -z, toward the player 8 m in
        // front of it.
        EngineLoop.RunSeconds(1.2f);
        Assert.Equal(Vector3.one, plant.transform.localScale);
        Assert.True(Vector3.Dot(plant.transform.forward, -Vector3.forward) > 0.99f);
        // Moving to (-8, 0, 8) puts the player straight to the plant's left at the same depth, so
        // the plant must turn to face -x.
        Walk(s + new Vector3(-8, 0, 8));
        Assert.True(Vector3.Dot(plant.transform.forward, -Vector3.right) > 0.99f);
        Walk(s);
        // The head starts spitting within 3.5 s, three Spit copies exist 1.5 s later, and the spit
        // particles stop within another second.
        Assert.True(Until(() => head.spitParticles.isPlaying, 3.5f));
        EngineLoop.RunSeconds(1.5f);
        Assert.Equal(3, Count("Spit"));
        Assert.True(Until(() => !head.spitParticles.isPlaying, 1));

        // DoHit returns the damage actually dealt: 25 of the 60 health. The boss then turns
        // invincible and plays its leaf particles, so the second hit deals 0.
        Assert.Equal(25, boss.DoHit(Scene.rightHand.gameObject, 25));
        Assert.True(boss.invincible && leaves.isPlaying);
        Assert.Equal(0, boss.DoHit(Scene.rightHand.gameObject, 25));
        // Within 8 s the plant closes, with the leaf not open; two potions appear, one per spawn
        // position, and then the plant reopens and can be hurt again.
        Assert.True(Until(() => plantAnim.GetBool("closed") && !leaf.GetBool("open"), 8));
        Assert.True(Until(() => Count("Potion") == 2, 3));
        Assert.True(Until(() => !plantAnim.GetBool("closed") && !boss.invincible, 3));
        // By the time the plant reopens, every Spit copy is gone.
        Assert.Equal(0, Count("Spit"));

        // 25 + 35 = 60 reaches maxHealth, so this hit kills the boss.
        boss.DoHit(Scene.rightHand.gameObject, 35);
        EngineLoop.RunFrames(2);
        // Death shows the upgrade table, switches off both animators, destroys the plant and fires
        // DeathEvent exactly once.
        Assert.True(table.activeSelf);
        Assert.False(leaf.enabled || plantAnim.enabled);
        Assert.True(plant == null);
        Assert.Equal(1, deaths);
        Assert.Equal(0, Debug.errorCount);
    }

    /// <summary>
    /// Builds a fire trap that is on for 1 s and off for 1 s. It is built inactive so the trap
    /// starts only after its particles, damage collider and light are set; the damage collider is
    /// the box that Box added.
    /// </summary>
    static FireShootingTrap FireTrap(Vector3 pos, bool continuous)
    {
        GameObject go = Obj("FireTrap", pos);
        go.SetActive(false);
        go.AddComponent<AudioSource>();
        var trap = Box<FireShootingTrap>(go, Vector3.one);
        (trap.continuousShoot, trap.shootTimeOn, trap.shootTimeOff) = (continuous, 1, 1);
        (trap.particles, trap.damageCollider) = (go.AddComponent<ParticleSystem>(), go.GetComponent<BoxCollider>());
        trap.lights = new[] { Obj("Light", pos, go.transform) };
        go.SetActive(true);
        return trap;
    }

    /// <summary>
    /// The button is a 0.6 × 0.2 × 0.6 trigger that is a child of a ButtonBase at the same place,
    /// so its local height shows how far it is pressed in; it drives every receiver passed in.
    /// </summary>
    static ButtonActivator Button(Vector3 pos, params ButtonReceiver[] receivers)
    {
        var button = Box<ButtonActivator>(Obj("Button", pos, Obj("ButtonBase", pos).transform), new Vector3(0.6f, 0.2f, 0.6f));
        button.receivers = receivers;
        return button;
    }

    [Fact]
    public void SpikesCycleAndHurtUntilAButtonStopsThemLightsAFireTrapAndKillsATarget()
    {
        Vector3 s = Begin(), feet = s + Down * 1.7f;
        GameObject sp = Obj("Spikes", feet, Obj("Trap", feet).transform);
        sp.AddComponent<AudioSource>();
        // The hurting part is an invincible EnemyBase with 1 touch damage in a 1 × 0.5 × 1 box, so
        // the spikes can hurt but can never be destroyed.
        var hurt = Box<EnemyBase>(Obj("Hurt", feet + Vector3.up * 0.25f, sp.transform), new Vector3(1, 0.5f, 1));
        (hurt.touchDamage, hurt.maxHealth, hurt.invincible) = (1, 1, true);
        var spikes = sp.AddComponent<Spikes>();
        (spikes.dmgCollider, spikes.stayUpTime, spikes.stayDownTime) = (hurt.GetComponent<Collider>(), 1.5f, 1.5f);
        FireShootingTrap fire = FireTrap(s + new Vector3(0, 0, 5), true);
        EnemyBase target = Box<EnemyBase>(Obj("Target", s + new Vector3(5, 0, 0)), Vector3.one, false);
        GameObject receivers = Obj("Receivers", s);
        receivers.AddComponent<ButtonReceiverSpikes>().spikes = new[] { spikes };
        var toggle = receivers.AddComponent<ButtonReceiverShootTrap>();
        toggle.traps = new[] { fire };
        var kill = receivers.AddComponent<ButtonReceiverKill>();
        kill.livingBases = new[] { target };
        // One Receivers object holds the spikes, fire and kill receivers, and the button gets all
        // three of them.
        ButtonActivator button = Button(feet + new Vector3(3, 0.05f, 0), receivers.GetComponents<ButtonReceiver>());

        // Arriving on the raised spikes costs a point at once, bringing health to 5.
        Walk(s);
        Assert.Equal(5, Scene.player.health);
        // Within 1.5 s the spikes drop and their damage collider turns off.
        Assert.True(Until(() => !spikes.dmgCollider.enabled, 1.5f));
        int health = Scene.player.health;
        EngineLoop.RunSeconds(1.2f);
        // 1.2 s into the down phase the spikes sit at -0.4 local height, and the player has lost
        // no health while they were down.
        Assert.Equal(-0.4f, sp.transform.localPosition.y, 3);
        Assert.Equal(health, Scene.player.health);
        // When they rise again the player loses one more point within half a second, and an
        // ImpactFlesh effect appears within 0.1 m of the player.
        Assert.True(Until(() => Scene.player.health == health - 1, 0.5f));
        Assert.True(Vector3.Distance(Scene.player.transform.position, Object.FindObjectsOfType<ParticleSystem>().Single(p => p.name == "ImpactFlesh(Clone)").transform.position) < 0.1f);
        // The continuous fire trap is off until the button is pressed.
        Assert.False(fire.damageCollider.enabled || fire.lights[0].activeSelf);
        EngineLoop.RunSeconds(0.3f);

        // Stepping onto the button at +3 m pushes it down to -0.0625, starts the fire trap with
        // its light and sound, and destroys the target.
        Walk(s + new Vector3(3, 0, 0));
        Assert.Equal(-0.0625f, button.transform.localPosition.y);
        Assert.True(fire.damageCollider.enabled && fire.lights[0].activeSelf && fire.GetComponent<AudioSource>().isPlaying);
        Assert.True(target == null);
        // The stopped spikes settle at 0 local height within 4 s.
        Assert.True(Until(() => sp.transform.localPosition.y == 0, 4));
        health = Scene.player.health;
        // After standing on the stopped spikes for 4 s, they still rest at 0 with their damage
        // collider off, and the player has lost no health.
        Walk(s);
        EngineLoop.RunSeconds(4);
        Assert.Equal(0, sp.transform.localPosition.y);
        Assert.False(spikes.dmgCollider.enabled);
        Assert.Equal(health, Scene.player.health);
        // Once the player leaves the button, the fire trap is off and silent again.
        Assert.False(fire.damageCollider.enabled || fire.GetComponent<AudioSource>().isPlaying);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void AiIsBlindBehindWallsLosesThePlayerPastLooseDistanceAndLooksFurtherWhenHurt()
    {
        Vector3 s = Begin(), feet = s + Down * 0.9f;
        GameObject prefab = Walker<AIWalkToEnemy>(1);
        AIWalkToEnemy ai = prefab.GetComponent<AIWalkToEnemy>();
        (ai.moveSpeed, ai.recognitionDistance, ai.looseDistance, ai.ignoreRecognitionDistanceWhenAttacked, ai.occlusionMask) = (0, 8, 12, true, LayerMask.GetMask("Static"));
        ai = Spawn<AIWalkToEnemy>(prefab, feet + new Vector3(0, 0, 5));
        // The wall stands halfway between the enemy 5 m ahead and the player, as a 3 × 3 × 0.2 box
        // on the Static layer.
        GameObject wall = Obj("Wall", feet + new Vector3(0, 0, 2.5f));
        wall.layer = LayerMask.NameToLayer("Static");
        wall.AddComponent<BoxCollider>().size = new Vector3(3, 3, 0.2f);
        int exclamations = 0;
        ai.OnExclamation += () => exclamations++;

        // Although the player is within 8 m, the wall hides them for half a second.
        Walk(s);
        EngineLoop.RunSeconds(0.5f);
        Assert.False(ai.hasSeenPlayer);
        wall.SetActive(false);
        // Once the wall is switched off, the enemy sees the player within 0.3 s.
        Assert.True(Until(() => ai.hasSeenPlayer, 0.3f));
        // At 10 m the player is beyond recognitionDistance 8 but inside looseDistance 12, so the
        // enemy keeps them.
        Walk(s + new Vector3(0, 0, -5));
        EngineLoop.RunSeconds(0.5f);
        Assert.True(ai.hasSeenPlayer);
        // At 13 m, past 12, the enemy loses the player within 0.3 s.
        Walk(s + new Vector3(0, 0, -8));
        Assert.True(Until(() => !ai.hasSeenPlayer, 0.3f));
        // Back at 10 m the player stays unseen, because noticing again needs the 8 m distance, not
        // 12.
        Walk(s + new Vector3(0, 0, -5));
        EngineLoop.RunSeconds(0.5f);
        Assert.False(ai.hasSeenPlayer);

        // A hit that deals 0 damage leaves recognitionDistance at 8.
        ai.GetComponent<EnemyBase>().DoHit(Scene.rightHand.gameObject, 0);
        Assert.Equal(8, ai.recognitionDistance);
        // A hit of 1 raises recognitionDistance to the 12 m of looseDistance, so the player at 10
        // m is noticed again.
        ai.GetComponent<EnemyBase>().DoHit(Scene.rightHand.gameObject, 1);
        Assert.Equal(12, ai.recognitionDistance);
        Assert.True(Until(() => ai.hasSeenPlayer, 0.3f));
        // One exclamation for the first sighting and one for the sighting after the hit.
        Assert.Equal(2, exclamations);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void WizardShootsAtTheHeadOnlyBetweenItsDistancesAndNotThroughEnemies()
    {
        Vector3 s = Begin();
        GameObject go = Obj("Wizard", s + new Vector3(0, 0, 5), null, "Enemy");
        go.SetActive(false);
        var wizard = go.AddComponent<WizardBase>();
        (wizard.bulletToShoot, wizard.bulletFrequency, wizard.bulletSpeed, wizard.attackDistance, wizard.stopAttackDistance) = (Projectile("Bolt"), 0.5f, 3, 8, 2);
        go.SetActive(true);
        // A unit box on the Enemy layer halfway along the line of fire stops all shooting.
        GameObject blocker = Obj("Blocker", s + new Vector3(0, 0, 2.5f));
        blocker.layer = LayerMask.NameToLayer("Enemy");
        blocker.AddComponent<BoxCollider>();

        Walk(s);
        EngineLoop.RunSeconds(1.2f);
        Assert.Equal(0, Count("Bolt"));
        // With the blocker gone, one second at a 0.5 s interval gives two bolts.
        blocker.SetActive(false);
        EngineLoop.RunSeconds(1);
        Assert.Equal(2, Count("Bolt"));
        Rigidbody bolt = Object.FindObjectsOfType<Rigidbody>().First(r => r.name == "Bolt(Clone)");
        // The bolt flies at -3 on z, straight from the wizard 5 m ahead toward the player's head.
        Assert.Equal(-3, bolt.velocity.z, 1);
        Assert.True(Vector3.Dot(go.transform.forward, new Vector3(0, 0, -1)) > 0.5f);
        // At 1.5 m the player is inside stopAttackDistance 2 and at 9 m beyond attackDistance 8,
        // so no bolts are added and the count stays at 2.
        Walk(s + new Vector3(0, 0, 3.5f));
        EngineLoop.RunSeconds(1);
        Walk(s + new Vector3(0, 0, -4));
        EngineLoop.RunSeconds(1);
        Assert.Equal(2, Count("Bolt"));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void HumanTurnsToANearPlayerAndItsSwordHurtsOnlyInTheAttackWindow()
    {
        Vector3 s = Begin(), feet = s + Down * 0.9f;
        // The swordsman stands 1.5 m to the player's right.
        var human = Obj("Swordsman", feet + new Vector3(1.5f, 0, 0), null, "Enemy").AddComponent<HumanBase>();
        // The sword lies 6 m away and is tied to the human, whose state decides whether it hurts.
        var sword = Box<EnemySword>(Obj("Sword", feet + new Vector3(0, 0, 6)), Vector3.one * 0.5f);
        (sword.human, sword.damage) = (human, 1);
        Vector3 atSword = s + new Vector3(0, 0, 6);

        Walk(s);
        EngineLoop.RunSeconds(2);
        // The human has turned toward the player at -x, only around the vertical axis, with pitch
        // and roll summing to 0.
        Assert.True(Vector3.Dot(human.transform.forward, new Vector3(-1, 0, 0)) > 0.95f);
        Assert.Equal(0, human.transform.eulerAngles.x + human.transform.eulerAngles.z, 3);
        // Touching the sword before any attack window costs nothing, and health stays at 6.
        Walk(atSword);
        Assert.Equal(6, Scene.player.health);
        Walk(s);
        // CanDealDamage with 1 opens the attack window, so the next touch costs one point.
        human.gameObject.SendMessage("CanDealDamage", 1);
        Walk(atSword);
        Assert.Equal(5, Scene.player.health);
        Walk(s);
        // CanDealDamage with 0 closes the window; a second later, touching the sword costs
        // nothing.
        human.gameObject.SendMessage("CanDealDamage", 0);
        EngineLoop.RunSeconds(1);
        Walk(atSword);
        Assert.Equal(5, Scene.player.health);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void SpawnPositionSpawnsWhenThePlayerComesAndLocksItsDoorsUntilTheEnemyDies()
    {
        Vector3 s = Begin(), feet = s + Down * 1.7f;
        var door = Obj("Door", feet + new Vector3(3, 0, 0)).AddComponent<DoorPropRoomActivator>();
        Obj("Leaf", door.transform.position, door.transform);
        var spawn = Obj("SpawnPosition", feet + new Vector3(0, 0, 8)).AddComponent<EnemySpawnPosition>();
        (spawn.possibleEnemies, spawn.doorsToCloseOnSpawn) = (new[] { Walker<AIWalkToEnemy>(1) }, new[] { door });

        // With the player 20 m away, nothing spawns in 4 s.
        EngineLoop.RunSeconds(4);
        Assert.Equal(0, spawn.transform.childCount);
        Walk(s);
        // After the player comes near, one enemy is spawned as a child within 4.1 s.
        Assert.True(Until(() => spawn.transform.childCount == 1, 4.1f));
        EnemyBase enemy = spawn.GetComponentInChildren<EnemyBase>();
        // The door waits for one enemy to die, and one spawn effect copy exists.
        Assert.Equal(1, door.amountTillEnable);
        Assert.Equal(1, Count("EnemySpawnParticles"));
        EngineLoop.RunSeconds(0.4f);
        // Within 0.4 s the spawned enemy has grown to full scale.
        Assert.Equal(Vector3.one, enemy.transform.localScale);
        // 10 damage equals the walker's maxHealth, so it dies and the door's counter drops to 0.
        enemy.DoHit(null, 10);
        Assert.Equal(0, door.amountTillEnable);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void MaggotBossSpitsBurstsDigsDownWhenHitSurfacesAwayFromThePlayerAndMaySpawnAMinion()
    {
        Vector3 s = Begin(), feet = s + Down * 1.7f;
        // Reseeding with 2 after Begin's seed 1 gives this boss its own fixed series of random
        // choices.
        UnityEngine.Random.InitState(2);
        Walk(s);
        GameObject go = Obj("Maggot", feet + new Vector3(0, 0, 5), null, "Enemy");
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        var maggot = go.AddComponent<BossMaggot>();
        (maggot.maxHealth, maggot.minDistanceFromPlayerOnDigUp, maggot.bossAnimator, maggot.spitPos) = (100, 4, go.AddComponent<Animator>(), go.transform);
        (maggot.digParticles, maggot.bulletToSpit, maggot.maggotMinionToSpawn) = (go.AddComponent<ParticleSystem>(), Projectile("Spit"), Walker<AIWalkToEnemy>(1));
        Vector3 far = feet + new Vector3(0, 0, 8);
        // Near is 2 m from the point under the player, closer than 4 m, so only Far can be chosen,
        // as the position checks require.
        maggot.digUpPositions = new[] { Obj("Near", feet + new Vector3(0, 0, 2)).transform, Obj("Far", far).transform };
        go.SetActive(true);
        GameObject sword = Scene.rightHand.gameObject;

        // In 7.5 s the maggot spits eight times, with one Attack trigger per spit.
        EngineLoop.RunSeconds(7.5f);
        Assert.Equal(8, Count("Spit"));
        Assert.Equal(8, maggot.bossAnimator.triggers.Count(t => t == "Attack"));
        // The first hit of 1 lands and sends the boss digging as invincible, so the second hit
        // deals 0.
        Assert.Equal(1, maggot.DoHit(sword, 1));
        Assert.True(maggot.invincible && maggot.digParticles.isPlaying);
        Assert.Equal(0, maggot.DoHit(sword, 1));
        // Within 4 s it is vulnerable again, after DigDown and DigUp triggers following the eight
        // attacks, and it stands exactly at Far.
        Assert.True(Until(() => !maggot.invincible, 4));
        Assert.Equal(new[] { "DigDown", "DigUp" }, maggot.bossAnimator.triggers.Skip(8));
        Assert.Equal(far, go.transform.position);
        // Hits it again up to 20 times, 4.5 s apart, until a Walker copy appears; every dig must
        // still end at Far.
        for (int i = 0; i < 20 && Count("Walker") == 0; i++)
        {
            maggot.DoHit(sword, 1);
            EngineLoop.RunSeconds(4.5f);
            Assert.Equal(far, go.transform.position);
        }
        // The spawned minion notices the player from any distance. If the loop ended without one,
        // FindObjectOfType returns null and this line fails the test.
        Assert.Equal(float.MaxValue, Object.FindObjectOfType<AIWalkToEnemy>().recognitionDistance);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void TrapTimersCycleTheFireTrapShootTheTurretAndMoveTheWall()
    {
        Vector3 s = Begin();
        // A fire trap that cycles on its own, 1 s on and 1 s off, and is not held on by any
        // button.
        FireShootingTrap fire = FireTrap(s, false);
        GameObject t = Obj("Turret", s + new Vector3(0, 0, 5));
        t.SetActive(false);
        var turret = Box<Turret>(t, Vector3.one, false);
        (turret.shootBullet, turret.shootIntervallInSecs) = (Projectile("Shot"), 1);
        // Two spawn points, 1 m east and 1 m west of the turret and 0.5 m up.
        turret.spawnPoses = new[] { Obj("E", t.transform.position + new Vector3(1, 0.5f, 0), t.transform), Obj("W", t.transform.position + new Vector3(-1, 0.5f, 0), t.transform) };
        t.SetActive(true);
        GameObject wall = Obj("Wall", s + new Vector3(0, 0, -5));
        wall.transform.rotation = Quaternion.Euler(0, 90, 0);
        wall.AddComponent<MovingWall>();
        Vector3 wallStart = wall.transform.position;

        // At 0.9 s the fire is on and the turret has not fired yet.
        EngineLoop.RunSeconds(0.9f);
        Assert.True(fire.damageCollider.enabled && fire.lights[0].activeSelf);
        Assert.Equal(0, Count("Shot"));
        // At 1.1 s the fire is off, and the turret has fired one shot from each point, outward at
        // -3 and 3 on x.
        EngineLoop.RunSeconds(0.2f);
        Assert.False(fire.damageCollider.enabled || fire.lights[0].activeSelf);
        Assert.Equal(new[] { -3f, 3f }, Object.FindObjectsOfType<Rigidbody>().Where(r => r.name == "Shot(Clone)").Select(r => (float)Math.Round(r.velocity.x, 3)).OrderBy(x => x));
        EngineLoop.RunSeconds(1);
        Assert.True(fire.damageCollider.enabled);
        EngineLoop.RunSeconds(0.6f);
        // At 2.7 s the wall has moved 2 m along +x.
        Assert.True(Vector3.Distance(wallStart + new Vector3(2, 0, 0), wall.transform.position) < 1e-3f);
        EngineLoop.RunSeconds(2.5f);
        // At 5.2 s the wall is back at its start, and 10 shots exist: volleys of two at about 1,
        // 2, 3, 4 and 5 s.
        Assert.True(Vector3.Distance(wallStart, wall.transform.position) < 1e-3f);
        Assert.Equal(10, Count("Shot"));
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void ShootingTrapAndButtonAnswerOnlyThoseThatMayPressThem()
    {
        // onButton is 4 m behind the spot, with the button on the floor below it.
        Vector3 s = Begin(), feet = s + Down * 1.7f, onButton = s + new Vector3(0, 0, -4);
        // An arrow trap at hip height, turned -90° around the vertical axis, shooting at 5 m/s
        // once per second.
        var trap = Box<ShootingTrap>(Obj("ShootingTrap", s + Down * 0.9f), Vector3.one);
        (trap.bulletToShoot, trap.shootInterval, trap.shootSpeed) = (Projectile("Arrow"), 1, 5);
        trap.transform.rotation = Quaternion.Euler(0, -90, 0);
        FireShootingTrap fire = FireTrap(s + new Vector3(0, 0, 5), true);
        var toggle = Obj("Receiver", s).AddComponent<ButtonReceiverShootTrap>();
        toggle.traps = new[] { fire };
        ButtonActivator button = Button(feet + new Vector3(0, 0.05f, -4), toggle);
        GameObject Presser(string tag)
        {
            GameObject go = Obj(tag, button.transform.position, null, tag);
            go.AddComponent<BoxCollider>().size = Vector3.one * 0.2f;
            go.AddComponent<Rigidbody>().isKinematic = true;
            return go;
        }

        Walk(s);
        // The first arrow flies at 5 on z.
        Assert.Equal(5, Object.FindObjectsOfType<Rigidbody>().Single(r => r.name == "Arrow(Clone)").velocity.z, 3);
        // A short stay on the button adds no arrow, because the 1 s interval has not passed.
        Walk(onButton);
        Walk(s);
        Assert.Equal(1, Count("Arrow"));
        // A full second on the button lets the interval pass, giving a second arrow.
        Walk(onButton);
        EngineLoop.RunSeconds(1);
        Walk(s);
        Assert.Equal(2, Count("Arrow"));

        // An Untagged body on the button does not press it, so the fire trap stays off.
        GameObject crate = Presser("Untagged");
        EngineLoop.RunSeconds(0.1f);
        Assert.False(fire.damageCollider.enabled);
        // A Bullet-tagged body dropped on the button while the player stands there keeps it
        // pressed after the player leaves.
        Walk(onButton);
        GameObject bullet = Presser("Bullet");
        Walk(s);
        Assert.True(fire.damageCollider.enabled);
        // Moving the bullet away releases the button, and the fire trap turns off.
        bullet.transform.position = s;
        EngineLoop.RunSeconds(0.1f);
        Assert.False(fire.damageCollider.enabled);

        // With pressOnce set, the fire trap stays on after the player steps off.
        button.pressOnce = true;
        Walk(onButton);
        Walk(s);
        Assert.True(fire.damageCollider.enabled);
        Assert.Equal(0, Debug.errorCount);
    }

    [Fact]
    public void KillOnCollideNeedsSpeedAndSparesPlayerWeapons()
    {
        Vector3 s = Begin();
        int deaths = 0;
        // Builds a pot 1.5 m in front of a gravity-free rock and launches the rock at it at the
        // given speed: once, or twice with the rock reset in between when lies is true. In that
        // case destroyOnDeath is off, so the pot stays in the scene. The method returns whether
        // the pot was destroyed, resets deaths for each call, and removes both objects afterwards.
        bool Dies(string tag, float speed, bool lies = false)
        {
            GameObject pot = Obj("Pot", s), rock = Obj("Rock", s + new Vector3(0, 0, -1.5f), null, tag);
            LivingBase living = Box<LivingBase>(pot, Vector3.one, false);
            (living.destroyOnDeath, deaths) = (!lies, 0);
            living.DeathEvent += () => deaths++;
            pot.AddComponent<KillOnCollide>().minVelocityMagnitudeToKill = 3;
            rock.AddComponent<BoxCollider>();
            var body = rock.AddComponent<Rigidbody>();
            for (int i = lies ? 0 : 1; i < 2; i++)
            {
                (body.useGravity, body.velocity, rock.transform.position) = (false, new Vector3(0, 0, speed), s + new Vector3(0, 0, -1.5f));
                EngineLoop.RunSeconds(1);
            }
            bool dead = pot == null;
            Object.Destroy(rock);
            Object.Destroy(pot);
            EngineLoop.RunFrames(1);
            return dead;
        }
        // 5 m/s is above the 3 m/s threshold and kills; 2 m/s does not; a PlayerWeapon-tagged rock
        // never kills.
        Assert.True(Dies("Untagged", 5));
        Assert.False(Dies("Untagged", 2));
        Assert.False(Dies("PlayerWeapon", 5));
        // A body left lying, struck twice, dies once.
        Assert.False(Dies("Untagged", 5, true));
        Assert.Equal(1, deaths);
        // Only the Ground layer grounds a living: the home floor does, a crate does not.
        LivingBase stander = Obj("Stander", Scene.startPosition.position).AddComponent<LivingBase>();
        Assert.True(stander.IsGrounded());
        // A crate half a metre below the spot is not on the Ground layer, so standing there is not
        // grounded.
        Obj("Crate", s + Down * 0.5f).AddComponent<BoxCollider>();
        stander.transform.position = s;
        Assert.False(stander.IsGrounded());
        Assert.Equal(0, Debug.errorCount);
    }
}

/*
 * A scene-wide singleton holding the player, VR rig, controllers and game subsystems, plus helpers
 * that other scripts reach through GameHandler.instance. On startup it waits one frame, finds the
 * headset and camera rig by tag (or by the simulator rig's name), and teleports to the start
 * point. It wraps teleporting, projectile firing, hit splashes, haptics and the item highlight
 * panel. Dungeon generation runs as a coroutine: it parks the rig far away, rebuilds the world,
 * optionally resets the player, then brings the rig back and builds the minimap. Each frame it
 * moves roomActivator to the headset.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using VRTK;

public class GameHandler : MonoBehaviour
{
    /// <summary>
    /// Set in Awake: the first instance keeps it and any later one destroys its own GameObject.
    /// </summary>
    public static GameHandler instance;
    [Header("General")]
    public Transform playerHeadset;
    public Transform cameraRig;
    public PlayerLiving playerLiving;
    public Transform roomActivator;

    [Header("Configuration")]
    public GameObject hitSplash;
    public GameObject exclamationMark;
    public ItemHightlightInfo itemHightlightInfo;
    public VRTK_ControllerEvents leftControllerEvents;
    public VRTK_ControllerEvents rightControllerEvents;
    public VRTK_TouchpadControl leftTouchpadControl;
    public VRTK_TouchpadControl rightTouchpadControl;
    public GameObject leftHandObject;
    public GameObject rightHandObject;
    public GameObject enemySpawnParticles;
    public WorldGenerator worldGenerator;
    public GameObject homeBaseObject;
    public UnityEngine.AI.NavMeshSurface navMeshSurface;
    public ImpactHandler impactHandler;
    public OnScreenInfos onScreenInfos;
    public DropTables dropTables;
    public Inventory inventory;
    public ProgressHandler progressHandler;
    public Minimap minimap;
    [System.Obsolete]
    public bool occlusionCullingEnabled;

    /// <summary>
    /// A separate System.Random created in Awake, independent of UnityEngine.Random.
    /// </summary>
    public System.Random sysRandom;

    [HideInInspector]
    public int currentFloor = 1;
    public Color itemHighlightColor;

    [Header("Startup")]
    public Transform positionToTeleportOnStartup;
    [Header("Runtime Variables")]
    public BaseInteract itemInLeftController;
    public BaseInteract itemInRightController;

    void Awake()
    {
        // if the singleton hasn't been initialized yet
        if (instance == null)
        {
            instance = this;
        }
        else if (instance != this)
        {
            // Destroy takes effect at the end of the frame, so the duplicate still runs the rest
            // of this Awake.
            Destroy(this.gameObject);
        }
        sysRandom = new System.Random();
    }

    void OnEnable()
    {
        Debug.Log(leftControllerEvents);
        // Paired with the removals in OnDisable, so a disable and re-enable does not subscribe the
        // handlers twice.
        leftControllerEvents.ButtonTwoPressed += LeftControllerEvents_ButtonTwoPressed;
        rightControllerEvents.ButtonTwoPressed += RightControllerEvents_ButtonTwoPressed;
    }

    void OnDisable()
    {
        leftControllerEvents.ButtonTwoPressed -= LeftControllerEvents_ButtonTwoPressed;
        rightControllerEvents.ButtonTwoPressed -= RightControllerEvents_ButtonTwoPressed;
    }


    void Start()
    {
        StartCoroutine(OnStartup());
    }

    public void OnControllerSet(string _s)
    {
        // Only the exact string "VIVE" switches both touchpads to press activation; any other
        // value keeps the configured buttons.
        if(_s == "VIVE")
        {
            leftTouchpadControl.primaryActivationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadPress;
            rightTouchpadControl.primaryActivationButton = VRTK_ControllerEvents.ButtonAlias.TouchpadPress;
        }
    }

    public void TeleportTo(Vector3 position, bool precision)
    {
        // Example: if the headset is 0.3 along x from the rig origin, the rig is shifted a further
        // -0.3 in x, so the headset itself lands on the target.
        cameraRig.transform.position = position;
        if (precision)
        {
            Vector3 newVec = cameraRig.transform.position - playerHeadset.transform.position;
            // Only the horizontal offset is corrected, so the rig keeps the target height.
            newVec.y = 0;
            cameraRig.transform.position += newVec;
        }
    }

    void RightControllerEvents_ButtonTwoPressed(object sender, ControllerInteractionEventArgs e)
    {

    }

    void LeftControllerEvents_ButtonTwoPressed(object sender, ControllerInteractionEventArgs e)
    {

    }

    public void FireProjectile(Transform source, Vector3 forward, GameObject projectilePrefab, Vector3 pos, Collider collToIgnore, float speed, AudioClip shootingSound = null)
    {
        GameObject bullet = Instantiate(projectilePrefab, pos, Quaternion.identity);
        if(collToIgnore != null)
        {
            // Keeps the projectile from hitting the shooter's own collider.
            Physics.IgnoreCollision(collToIgnore, bullet.GetComponent<Collider>());
        }


        Rigidbody bulletRb = bullet.GetComponent<Rigidbody>();
        // Speed is applied along the given direction, and the torque only adds spin.
        bulletRb.velocity = forward * speed;
        bulletRb.AddTorque(30, 30, 30);
        if(shootingSound != null)
        {
            AudioManager.instance.PlayOneShotAt(pos, 1, .85f, 1.15f, shootingSound, 2, 12);
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Keeps the room activator at the headset position every frame when one is assigned.
        if(roomActivator)
            roomActivator.position = playerHeadset.position;
    }

    IEnumerator OnStartup()
    {
        yield return null; //empty yield, that way, all Awake and Start messages are called!
        playerHeadset = GameObject.FindGameObjectWithTag("MainCamera").transform;
        GameObject p = GameObject.FindGameObjectWithTag("CameraRig");
        if(p == null)
        {
            // Used when no object carries the CameraRig tag.
            cameraRig = GameObject.Find("VRSimulatorCameraRig").transform;
        }
        else
        {
            cameraRig = p.transform;
        }

        // Precision mode, so the headset rather than the rig origin lands on the start point.
        TeleportTo(positionToTeleportOnStartup.position, true);
    }

    public void SpawnHit(int dmg, Vector3 pos, ATTACKTYPE attacktype)
    {
        HitSplash h = Instantiate(hitSplash, pos, Quaternion.identity).GetComponent<HitSplash>();
        // Concatenating with "" turns the damage number into the splash text.
        h.SetHitSplash(dmg + "", attacktype);
    }


    public void DoHapticPulse(VRTK_ControllerReference controllerReference)
    {
        if (controllerReference != null)
        {
            // Fixed short pulse: full strength, 0.07 seconds, 0.01 interval.
            VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, 1f, 0.07f, 0.01f);
        }
    }

    public void DoHapticPulse(bool left, float strength, float duration, float pulseInterval)
    {

        if (left)
        {
            // Resolves the controller reference from the events object of the chosen hand.
            DoHapticPulse(VRTK_ControllerReference.GetControllerReference(leftControllerEvents.gameObject), strength, duration, pulseInterval);
        }
        else
        {
            DoHapticPulse(VRTK_ControllerReference.GetControllerReference(rightControllerEvents.gameObject), strength, duration, pulseInterval);
        }
    }

    public void DoHapticPulseTick(VRTK_ControllerReference controllerReference, float strength)
    {
        if (controllerReference != null)
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, strength);
        }
    }

    public void DoHapticPulse(VRTK_ControllerReference controllerReference, float strength, float duration, float pulseInterval = 0.01f)
    {
        if (controllerReference != null)
        {
            VRTK_ControllerHaptics.TriggerHapticPulse(controllerReference, strength, duration, pulseInterval);
        }
    }

    public void ShowItemHightlightInfo(bool show, GameObject interactingObject, ItemBase item)
    {
        if(!itemHightlightInfo)
        {
            return;
        }

        if(!show)
        {
            itemHightlightInfo.Hide();
            return;
        }
        itemHightlightInfo.interactingObject = interactingObject;
        itemHightlightInfo.Show();
        itemHightlightInfo.UpdateItemName(item);
    }

    public void ReturnBackToHomeBase()
    {
        playerLiving.Heal(1000, false);
        homeBaseObject.SetActive(true);
        // The world is reset only after the player has been moved back to the home base.
        TeleportTo(positionToTeleportOnStartup.position, true);
        if (minimap)
        {
            minimap.gameObject.SetActive(false);
        }
        worldGenerator.ResetValues();

    }

    [ContextMenu("GENERATE NEW")]
    public void GenerateNewDungeon(bool reset = false)
    {
        StartCoroutine(GenerationRoutine(reset));

    }

    IEnumerator GenerationRoutine(bool reset)
    {
        // Parks the rig far from the dungeon and waits a physics step before the world is reset
        // and rebuilt.
        cameraRig.transform.position = new Vector3(1000, 1000, 1000);
        yield return new WaitForFixedUpdate();
        worldGenerator.ResetValues();

        worldGenerator.GenerateWorld();
        homeBaseObject.SetActive(false);

        if (reset)
        {
            playerLiving.ResetPlayerStats();
            progressHandler.ApplyProgress();
        }
        // Two more physics steps pass before the rig returns. The rig is placed at (0, 0.8, 0)
        // directly, without the headset correction from TeleportTo.
        yield return new WaitForFixedUpdate();

        yield return new WaitForFixedUpdate();

        cameraRig.transform.position = new Vector3(0, 0.8f, 0);
        if(itemInLeftController != null)
        {
            // Held items are moved to the new spawn area along with the rig.
            itemInLeftController.transform.position = new Vector3(0, 1, 0);
        }
        if(itemInRightController != null)
        {
            itemInRightController.transform.position = new Vector3(0, 1, 0);
        }
        if(minimap)
        {
            // The minimap is built last, once the new world exists.
            minimap.CreateMinimap();
        }
    }
}

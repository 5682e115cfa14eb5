/*
 * Breaks a part off into a free physics object. Dismember runs once: it disables the listed
 * behaviours and objects, optionally kills the owning LivingBase and spawns particles. It then
 * unparents the part, adds a Rigidbody and spawns a copy with a random velocity while the original
 * is destroyed. TryDismember gates this on a chance scaled by the player's beheading multiplier.
 */
using System.Collections;
using UnityEngine;
/// <summary>
/// A component that gets attached to an object that should be turned into ragdoll
/// </summary>
public class DismemberObject : MonoBehaviour
{
    private MeshRenderer _meshRend;
    private bool _dismembered;
    private Material _thisMaterial;


    [Header("Only Set if Kill on Dismember")] public bool killEnemyOnDismember;
    public LivingBase livingBase;

    [Header("Configuration")] [Range(0, 1)]
    public float chanceToDismember = 1;

    public GameObject particlesOnDismember;
    public MonoBehaviour[] stuffToDisableOnDismember;
    public GameObject[] gameObjectsToDisableOnDismember;
    public int massToInit = 15;

    //Default Methods
    private void Start()
    {
        _meshRend = GetComponent<MeshRenderer>();
        // Start must have run before IDismember, which uses both cached values.
        _thisMaterial = _meshRend.sharedMaterial;
    }


    //Main Functions
    [ContextMenu("DISMEMBER")]
    public void Dismember()
    {
        // This guard makes repeated calls do nothing, since the coroutine detaches and duplicates
        // the object.
        if (_dismembered)
            return;

        _dismembered = true;
        StartCoroutine(IDismember());
    }

    private IEnumerator IDismember()
    {
        foreach (var g in stuffToDisableOnDismember)
        {
            g.enabled = false;
        }

        foreach (var g in gameObjectsToDisableOnDismember)
        {
            g.SetActive(false);
        }

        if (killEnemyOnDismember && livingBase)
        {
            livingBase.OnDeath(gameObject);
        }

        if (particlesOnDismember)
        {
            Destroy(Instantiate(particlesOnDismember, transform.position, Quaternion.identity), 60f);
        }

        //Unparent itself from all parents, as to give it the ability to become single ragdoll dance 
        transform.SetParent(null, true);
        // The Rigidbody is added before the one-step wait, so the copy made below already carries
        // one and can take the launch velocity.
        gameObject.AddComponent<Rigidbody>().mass = massToInit;
        yield return new WaitForFixedUpdate();
        // Restores the material captured in Start, so the copy starts with it rather than with any
        // material set on this renderer since.
        _meshRend.material = _thisMaterial;
        // Destroy takes effect at the end of the frame, so the Instantiate below still copies this
        // object as it is now: unparented and with its Rigidbody. The copy is what stays in the
        // scene.
        Destroy(gameObject);

        Instantiate(gameObject, transform.position, transform.rotation).GetComponent<Rigidbody>().velocity =
            Util.RandVector(-2, 2, 1, 2, -2, 2);
        yield return null;

        foreach (var arrow in GetComponentsInChildren<Arrow>())
        {
            arrow.transform.parent = null;
            gameObject.AddComponent<FixedJoint>().connectedBody = arrow.GetComponent<Rigidbody>();
            arrow.GetComponent<Rigidbody>().isKinematic = false;
        }
    }

    public void TryDismember()
    {
        // Util.IsValid gets the effective chance. For example, chanceToDismember 0.5 with a
        // multiplier of 2 passes it 1.
        if (!Util.IsValid(chanceToDismember * GameHandler.instance.playerLiving.beheadingChanceMultiplier))
            return;

        Dismember();
    }
}

using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the enemy AIs: looks for the player a few times a second from a coroutine, since the
/// subclasses own Update and FixedUpdate, and tells them when it sees or loses the player.
/// </summary>
public abstract class AI : MonoBehaviour
{
    [Header("Recognition")]
    public float recognitionDistance = 8f;
    public float looseDistance = 12f;
    public bool ignoreRecognitionDistanceWhenAttacked;
    public float stunTime = 0.5f;
    public LayerMask occlusionMask;

    [HideInInspector] public bool hasSeenPlayer;

    public event Action OnSeesPlayer;
    public event Action OnExclamation;

    protected Rigidbody rigidb;

    private void Awake()
    {
        rigidb = GetComponent<Rigidbody>();
        // Subscribed once here, so re-enabling does not add a second handler.
        LivingBase living = GetComponent<LivingBase>();
        if (living)
        {
            living.HitEvent += OnHit;
        }
    }

    public virtual void OnEnable()
    {
        // Unity stops coroutines when the object is disabled, so each enable starts a fresh one.
        StartCoroutine(LookForPlayer());
    }

    IEnumerator LookForPlayer()
    {
        while (true)
        {
            yield return new WaitForSeconds(0.2f);
            Vector3 playerPos = GameHandler.instance.playerLiving.transform.position;
            float distance = Vector3.Distance(transform.position, playerPos);
            if (distance < recognitionDistance && !Physics.Linecast(transform.position, playerPos, occlusionMask))
            {
                if (!hasSeenPlayer)
                {
                    hasSeenPlayer = true;
                    // The mark follows the enemy and disappears after a second.
                    GameObject mark = Instantiate(GameHandler.instance.exclamationMark, transform.position + Vector3.up, Quaternion.identity, transform);
                    Destroy(mark, 1f);
                    OnExclamation?.Invoke();
                }
                OnSeesPlayer?.Invoke();
                OnSeePlayer();
            }
            else if (hasSeenPlayer && distance > looseDistance)
            {
                hasSeenPlayer = false;
                OnLoosePlayer();
            }
        }
    }

    public abstract void OnSeePlayer();

    public abstract void OnLoosePlayer();

    public virtual void OnHitPlayer()
    {
    }

    public virtual void OnHit(HitEventInfos infos, int dmg)
    {
    }

    /// <summary>
    /// Returns the current rotation eased toward the direction, at the same rate as LivingBase.SmoothLook.
    /// </summary>
    public Quaternion SmoothLook(Vector3 newDirection)
    {
        return Quaternion.Lerp(transform.rotation, Quaternion.LookRotation(newDirection), 8f * Time.deltaTime);
    }
}

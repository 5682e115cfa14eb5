/*
 * Builds shared enemy behaviour on top of LivingBase. On enable it randomizes the animator start
 * time, collects mesh renderers and hooks HitEvent, so each hit flashes the renderers red and
 * fires the hit trigger. FixedUpdate feeds rigidbody speed to the animator. Knockback pushes the
 * enemy away from a point with an upward kick, and staying in a player trigger deals touch damage
 * through OnHitPlayer, which subclasses extend.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// The Basic Enemy Class, which is inherited from in every enemy
/// </summary>
public class EnemyBase : LivingBase
{
    [Header("Spawn Infos"), Range(0, 1)] public float spawnProbability = 1;
    public Vector3 spawnOffset = Vector3.up;


    [Header("Enemy Infos")] [Range(0, 1)] public float knockbackResistance;

    public int touchDamage;
    public bool killOnPlayerTouch;
    public float knockbackYForce = 4f;

    [Header("Basic Animation")] public string triggerHit;

    public string movespeed;

    protected Animator animo;

    private List<MeshRenderer> rendis;

    //Default Methods
    private void OnEnable()
    {
        animo = GetComponent<Animator>();
        if (animo)
            animo.Play(0, -1, Random.value);
        AddAllMeshRenderers();

        // Removed first, so re-enabling does not add another flash per hit.
        HitEvent -= EnemyBase_HitEvent;
        HitEvent += EnemyBase_HitEvent;
    }

    void EnemyBase_HitEvent(HitEventInfos infos, int dmg)
    {
        StartCoroutine(HandleHitFlash());
        HandleAnimation(infos.gameObject);
    }

    public override void Update()
    {
        base.Update();
    }

    private void FixedUpdate()
    {
        // movespeed is the name of the animator float parameter, and an empty name skips the
        // update.
        if (animo && movespeed != "" && rigidb)
        {
            animo.SetFloat(movespeed, rigidb.velocity.magnitude);
        }
    }

    /// <summary>
    /// Sets full red emission on every collected renderer, holds it for 0.1 s, then fades it by 2
    /// per second, reaching zero about 0.5 s later. Reading .material gives each renderer its own
    /// material instance.
    /// </summary>
    IEnumerator HandleHitFlash()
    {
        float _col = 1f;
        foreach (var m in rendis)
        {
            if (m == null)
                continue;

            m.material.EnableKeyword("_EMISSION");
            m.material.SetColor("_EmissionColor", new Color(_col, 0, 0));
        }

        yield return new WaitForSeconds(0.1f);
        while (_col > 0)
        {
            _col -= Time.deltaTime * 2f;


            foreach (var m in rendis)
            {
                if (m == null)
                    continue;

                m.material.SetColor("_EmissionColor", new Color(_col, 0, 0));
            }
            yield return null;
        }
    }

    //Main Functions
    void HandleAnimation(GameObject source)
    {
        // Hits from objects tagged Bullet do not play the hit animation, but a null source still
        // does.
        if (!animo || (source != null && source.tag == "Bullet"))
            return;

        if (triggerHit != null && triggerHit != "")
        {
            animo.SetTrigger(triggerHit);
        }
    }

    public virtual void Knockback(Vector3 _sourcePoint, float _strength)
    {
        // There is no knockback while hitCooldownTimer is positive.
        if (hitCooldownTimer > 0)
            return;

        Vector3 _noYSource = new Vector3(_sourcePoint.x, 0, _sourcePoint.z);
        Vector3 _noYThis = new Vector3(transform.position.x, 0, transform.position.z);

        // Resistance scales strength linearly: resistance 0.25 turns strength 8 into 6.
        _strength *= (1 - knockbackResistance);

        // Velocity is replaced, not added. It points horizontally away from the source, plus
        // knockbackYForce upward. If source and enemy share x and z, the normalized part is zero
        // and only the lift remains.
        rigidb.velocity = ((_noYThis - _noYSource).normalized * _strength) + (new Vector3(0, knockbackYForce, 0));
    }

    public override void OnDeath(GameObject source)
    {
        base.OnDeath(source);
    }


    public float DistanceToPlayer()
    {
        return Vector3.Distance(transform.position, GameHandler.instance.playerHeadset.position);
    }

    private void OnTriggerStay(Collider other)
    {
        // There is no touch damage when the enemy deals none or is already dead.
        if (touchDamage <= 0 || health <= 0)
            return;

        if (!Util.IsPlayerTag(other.gameObject.tag))
            return;

        // The collider's own object must carry PlayerLiving.
        var player = other.gameObject.GetComponent<PlayerLiving>();
        OnHitPlayer(player);
    }

    public virtual void OnHitPlayer(PlayerLiving p)
    {
        p.DoHit(gameObject, touchDamage, ATTACKTYPE.UNDEFINED, p.transform.position);
        if (killOnPlayerTouch)
            OnDeath(null);
    }

    void AddAllMeshRenderers()
    {
        rendis = new List<MeshRenderer>();
        if (GetComponent<MeshRenderer>())
            rendis.Add(GetComponent<MeshRenderer>());

        AddRendis(transform, rendis);
    }

    /// <summary>
    /// A child is taken only when the transform being scanned is tagged Enemy. The search descends
    /// only through children that have a MeshRenderer, so renderers below a child without one are
    /// not collected.
    /// </summary>
    void AddRendis(Transform t, List<MeshRenderer> l)
    {
        foreach (Transform trans in t)
        {
            if (t.tag != "Enemy")
                continue;

            var _rendi = trans.GetComponent<MeshRenderer>();
            if (_rendi)
            {
                l.Add(_rendi);
                if (trans.childCount > 0)
                    AddRendis(trans, l);
            }
        }
    }
}

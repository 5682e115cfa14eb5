/*
 * A walking enemy that, within stop distance of the player, turns toward the player and triggers
 * an attack animation at most once every three seconds. The interrupt setters pause the inherited
 * movement. The golem also kills objects tagged DestroyProp that it collides with.
 */
using UnityEngine;
using UnityEngine.AI;

public class AIGolem : AIWalkToEnemy
{
    private float timeToStall = 3f;

    private float timer;

    private Animator animo;
    
    public override void Start()
    {
        base.Start();
        animo = GetComponent<Animator>();
    }
    protected override void OnReachedStopDistance()
    {
        base.OnReachedStopDistance();
        rigidb.rotation = SmoothLook(GameHandler.instance.playerLiving.transform.position - transform.position);
        // The timer starts at zero and Update drives it negative, so the golem attacks as soon as
        // it first reaches stop distance.
        if (timer < 0)
        {
            animo.SetTrigger("normalAttack");
            timer = timeToStall;
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        if (collision.gameObject.tag == "DestroyProp")
        {
            collision.gameObject.GetComponent<LivingBase>().OnDeath(this.gameObject);
        }
    }

    void Update()
    {
        timer -= Time.deltaTime;
    }

    public void SetInterruptTrue()
    {
        interrupted = true;
    }

    public void SetInterruptFalse()
    {
        interrupted = false;
    }
}

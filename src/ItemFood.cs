/*
 * Food eaten by bringing it close to the headset while held: Update checks the distance each
 * frame, and Eat heals the player and ends the item through its own LivingBase.
 */
using UnityEngine;
using VRTK;

public class ItemFood : ItemBase
{
    [Header("Food Specific")]
    public int healAmount;
    public float distanceFromHeadsetToEat = 0.3f;

    VRTK_InteractableObject obj;
    LivingBase livingBase;

    public override void OnEnable()
    {
        base.OnEnable();
        livingBase = GetComponent<LivingBase>();
        obj = GetComponent<VRTK_InteractableObject>();
    }

    void Update()
    {
        if(grabbed)
        {
            if (Vector3.Distance(transform.position, GameHandler.instance.playerHeadset.position) < distanceFromHeadsetToEat)
            {
                Eat();
            } 
        }
    }

    void Eat()
    {
        // Cleared first so Update cannot eat the item again before it is gone.
        grabbed = false;
        GameHandler.instance.playerLiving.Heal(healAmount, false);
        livingBase.OnDeath(null);
    }
}

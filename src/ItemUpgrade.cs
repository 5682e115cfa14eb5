/*
 * Using the upgrade adds each of its fields to the matching PlayerLiving stat, heals by
 * healsHitpoints, adds to the poison aura charge and destroys the item. Values are added, so a
 * negative field lowers that stat and a zero field leaves it unchanged.
 */
using UnityEngine;
using VRTK;

public class ItemUpgrade : ItemBase
{
    [Header("Item Increases")]
    public int rangeDamage;
    public int meeleDamage;
    public int mageDamage;
    public float knockbackStrength;
    public float shootCooldown;
    public float bulletDistance;
    public float bulletSpeed;
    public float beheadingChance;
    public float damageVariation;
    public int maxHitpoints;
    public int healsHitpoints;

    [Header("Temporary Increases")]
    public int poisonAuraIncrease;
        
    public override void OnUse()
    {
        base.OnUse();

        PlayerLiving _pl = GameHandler.instance.playerLiving;

        _pl.rangeDamage += rangeDamage;
        _pl.meeleDamage += meeleDamage;
        _pl.mageDamage += mageDamage;
        _pl.knockbackStrength += knockbackStrength;
        _pl.shootCooldown += shootCooldown;
        _pl.bulletDistance += bulletDistance;
        _pl.bulletSpeed += bulletSpeed;
        _pl.damageVariation += damageVariation;
        _pl.maxHealth += maxHitpoints;
        // The beheadingChance field feeds the player's beheading chance multiplier, not a chance
        // value.
        _pl.beheadingChanceMultiplier += beheadingChance;
        _pl.Heal(healsHitpoints, false);

        _pl.poisonousAuraCharge += poisonAuraIncrease;

        Destroy(gameObject);
    }
}

/*
 * Using the item adds one ancient coin to the player, hides the item highlight info and removes
 * the item.
 */
using UnityEngine;



public class AncientCoin : ItemBase
{
    public override void OnUse()
    {
        base.OnUse();
        GameHandler.instance.playerLiving.globalAncientCoins++;
        GameHandler.instance.ShowItemHightlightInfo(false, null, null);
        Destroy(gameObject);
    }
}

/*
 * Using a key adds one to the player's key count, hides the hover panel and destroys the key
 * object.
 */
using UnityEngine;
using VRTK;

public class ItemKey : ItemBase
{
    public override void OnUse()
    {
        base.OnUse();
        GameHandler.instance.playerLiving.currentKeys += 1;
        GameHandler.instance.ShowItemHightlightInfo(false, null, null);
        Destroy(gameObject);
    }
}

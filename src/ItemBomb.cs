/*
 * Using the item hides the hover info panel and destroys the object.
 */
using UnityEngine;
using VRTK;

[System.Obsolete("Keine Items mehr")]
public class ItemBomb : ItemBase
{
    public override void OnUse()
    {
        base.OnUse();
        GameHandler.instance.ShowItemHightlightInfo(false, null, null);
        Destroy(gameObject);
    }
}

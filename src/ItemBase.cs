/*
 * Shared base for pickable items, adding shop and spawn data and the hover info panel on top of
 * BaseInteract's VRTK grab and touch callbacks. The grab callbacks set and clear grabbed, which
 * blocks the touch callbacks. Touching shows the panel only for an item not in hand, while
 * grabbing, untouching or disabling hides it, all only when showHightlightInfo is set.
 */
using UnityEngine;
using VRTK;

public class ItemBase : BaseInteract
{
    [Header("Item Base General Info")]
    public bool showHightlightInfo = true; 

    public string displayName;
    public string displayDesc;
    public Rarity rarity;
    public int priceInShop;
    public int spawnsAfterFloor;

    [Header("Spawn Infos")]
    [Range(0f, 1f)]
    public float spawnProbability = 1;

    [Header("Runtime Variables")]
    public bool currentlyInShop;
    [HideInInspector]
    public bool grabbed;

    public override void OnGrab(object sender, InteractableObjectEventArgs e)
    {
        base.OnGrab(sender, e);
        grabbed = true;

        if (showHightlightInfo)
        {
            GameHandler.instance.ShowItemHightlightInfo(false, null, null);
        }
    }

    public override void OnUngrab(object sender, InteractableObjectEventArgs e)
    {
        base.OnUngrab(sender, e);
        grabbed = false;
    }


    public override void OnTouch(object sender, InteractableObjectEventArgs e)
    {
        base.OnTouch(sender, e);
        if (grabbed)
        {
            return;
        }
        if(showHightlightInfo)
        {
            GameHandler.instance.ShowItemHightlightInfo(true, e.interactingObject, this);
        }
    }

    public override void OnUntouch(object sender, InteractableObjectEventArgs e)
    {
        base.OnUntouch(sender, e);
        if (grabbed)
        {
            return;
        }
        if(showHightlightInfo)
        {
            GameHandler.instance.ShowItemHightlightInfo(false, null, null);
        }
    }


    /// <summary>
    /// Spawn roll: a probability of 0.25 passes about a quarter of the time, and 0 never passes.
    /// </summary>
    public bool IsValid()
    {
        return Random.Range(0f, 1f) < spawnProbability;
    }

    public override void OnDisable()
    {
        base.OnDisable();
        if (showHightlightInfo)
        {
            GameHandler.instance.ShowItemHightlightInfo(false, null, this);
        }
    }
}

/*
 * Purchasable upgrade orb in a chain. Each orb names its predecessor, and its own Start writes
 * itself into that predecessor's successor field. An orb is unlocked once its predecessor is
 * bought, or from the start if it has no predecessor. Using an unlocked orb that has not been
 * bought, with enough global ancient coins, deducts the price and runs BuyUpgrade. BuyUpgrade
 * marks the orb and its progress item as bought and redraws this orb and its direct successor.
 * UpdateLockStatus draws three states, locked, unlocked and bought, through sprites, a tint and
 * text colors.
 */
using UnityEngine;
using VRTK;

/// <summary>
/// Attach this script to a buy-able perk-orb
/// </summary>
public class UpgradeOrb : MonoBehaviour
{
    [Header("Upgrade Orb Settings")]
    public UpgradeOrb predecessor;
    [HideInInspector]
    //the next orb is automatically set in the start method.
    public UpgradeOrb successor;

    public Color textColorLocked, textColorUnlocked, textColorBought;

    public int price;
    //the identifier of the ProgressItem this orb sells
    public string progressIdentifier;
    public TextMesh textTitle;
    public TextMesh textDesc;

    //the different sprites for the background and item per lock stat
    public Sprite lockedBGSprite;
    public Sprite unlockedBGSprite;
    public Sprite boughtBGSprite;

    [HideInInspector]
    public bool bought;

    bool _using;
    float _buyTimer;
    SpriteRenderer _bgSpriteRend;
    SpriteRenderer _itemSpriteRend;
    Sprite _unlockedSprite;

    string _textTitle;
    string _textDesc;

    private void Start()
    {
        // Needs child 0 with a SpriteRenderer for the background, and its own child 0 with a
        // SpriteRenderer for the item.
        _bgSpriteRend = transform.GetChild(0).GetComponent<SpriteRenderer>();
        _itemSpriteRend = transform.GetChild(0).GetChild(0).GetComponent<SpriteRenderer>();

        // The configured texts are cached here, before UpdateLockStatus can replace them with
        // "Locked" and an empty string, so that later unlocking can bring them back.
        _textTitle = textTitle.text;
        _textDesc = textDesc.text;
        _unlockedSprite = _bgSpriteRend.sprite;

        // The link back is set only when this orb starts. Until then its predecessor has no
        // successor to redraw after a purchase.
        if (predecessor)
            predecessor.successor = this;

        UpdateLockStatus();
        GetComponent<VRTK_InteractableObject>().InteractableObjectUsed += UpgradeOrb_InteractableObjectUsed;
    }

    private void UpgradeOrb_InteractableObjectUsed(object sender, InteractableObjectEventArgs e)
    {
        PlayerLiving player = GameHandler.instance.playerLiving;
        // A use is ignored if the orb is already bought, still locked, or the price is more than
        // the player's coins. No coins change in any of these cases.
        if (bought || !Unlocked || player.globalAncientCoins < price)
            return;

        player.globalAncientCoins -= price;
        BuyUpgrade();
    }

    /// <summary>
    /// Read-only variable
    /// </summary>
    public bool Unlocked
    {
        get
        {
            if (!predecessor)
                return true;

            return predecessor.bought;
        }
    }

    /// <summary>
    /// This function updates the appearance of the orb depending on its lock status
    /// </summary>
    public void UpdateLockStatus()
    {
        if (bought)
        {
            _itemSpriteRend.color = Color.white;
            _bgSpriteRend.sprite = boughtBGSprite;

            // Renderer.material affects only this renderer's own material instance, so each orb's
            // text color changes on its own.
            textTitle.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorBought);
            textDesc.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorBought);

            textDesc.text = _textDesc;
            textTitle.text = _textTitle;
        }
        else if (Unlocked)
        {
            _itemSpriteRend.color = Color.white;
            _bgSpriteRend.sprite = unlockedBGSprite;

            textTitle.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorUnlocked);
            textDesc.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorUnlocked);

            textDesc.text = _textDesc;
            textTitle.text = _textTitle;
        } 
        else
        {
            // A locked orb shows the item as a black silhouette and hides the real title and
            // description.
            _itemSpriteRend.color = Color.black;
            _bgSpriteRend.sprite = lockedBGSprite;

            textTitle.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorLocked);
            textDesc.GetComponent<MeshRenderer>().material.SetColor("_Color", textColorLocked);

            textTitle.text = "Locked";
            textDesc.text = "";
        }
    }

    void BuyUpgrade()
    {
        bought = true;
        // The progress item for progressIdentifier must exist, because it is dereferenced
        // directly.
        GameHandler.instance.progressHandler.GetProgressItem(progressIdentifier).bought = true;
        UpdateLockStatus();

        // Only the direct successor is redrawn. Orbs further down still have a predecessor that is
        // not bought, so they stay locked.
        if (successor)
            successor.UpdateLockStatus();
    }
}

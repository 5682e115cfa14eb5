/*
 * Drives a floating item info panel. UpdateItemName hides every stat row, turns on the rows that
 * fit the item (food heal, sword damage, effect, modification and curse, bow arrow damage, some
 * potions) and adds a buy prompt for shop items. It then sets the rarity background and resizes by
 * the active row count. Update keeps the panel in front of the interacting object, facing the
 * headset.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ItemHightlightInfo : UtilBehavior
{
	public GameObject interactingObject;
	public Text txtName;
	public Text txtDesc;
	public Text txtRarity;

	public Image buyBg;
	public TextMeshProUGUI txtBuyDesc;

	public Image bg;
	public Sprite[] rarityBackgrounds;
	public RectTransform highlightInfo;

	[Header("Stats")]
	public OverlayStat statDamage;
	public OverlayStat[] statModifications;
	public OverlayStat[] statsCurses;
	public OverlayStat statPoison;
	public OverlayStat statFire;
	public OverlayStat statThunder;
	public OverlayStat statHealth;

	public void Show()
	{
	
		StartCoroutine(PopUp(7f));
	}

	public void Hide()
	{
		StartCoroutine(Shrink(7f));
	}

	/// <summary>
	/// The loop indexes statsCurses with the same i as statModifications, so statsCurses must be at
	/// least as long.
	/// </summary>
	int StatsActive()
	{
		int count = 0;

		if(statDamage.gameObject.activeInHierarchy)
			count++;

		if(statPoison.gameObject.activeInHierarchy)
			count++;

		if(statFire.gameObject.activeInHierarchy)
			count++;

		if(statThunder.gameObject.activeInHierarchy)
			count++;

		if(statHealth.gameObject.activeInHierarchy)
			count++;

		for (int i = 0; i < statModifications.Length; i++) 
		{
			if(statModifications[i].gameObject.activeInHierarchy)
				count++;

			if(statsCurses[i].gameObject.activeInHierarchy)
				count++;
		}

		return count;
	}

	void ResetStatDisplay()
	{
		statDamage.ActivateStat(false);

		foreach(OverlayStat stat in statModifications)
			stat.ActivateStat(false);

		foreach(OverlayStat stat in statsCurses)
			stat.ActivateStat(false);

		statPoison.ActivateStat(false);
		statFire.ActivateStat(false);
		statThunder.ActivateStat(false);
		statHealth.ActivateStat(false);
		ResizeInfoHeight();
	}

	void ResizeInfoHeight()
	{
		// More than six active rows gives the taller 241 height, otherwise 190; damage, fire, one
		// modification and one curse make four, so 190.
		if(StatsActive() > 6)
		{
			highlightInfo.sizeDelta = new Vector2(highlightInfo.sizeDelta.x, 241);
		}
		else
		{
			highlightInfo.sizeDelta = new Vector2(highlightInfo.sizeDelta.x, 190);
		}
	}

	public void UpdateItemName(ItemBase item)
	{
		if(!item)
			return;


		buyBg.enabled = false;
		txtBuyDesc.enabled = false;
		txtName.text = item.displayName;
		txtRarity.text = Translator.GetRarityString(item.rarity);

		ResetStatDisplay();

		if(item is ItemFood)
			statHealth.ActivateStat(true, ((ItemFood)item).healAmount / 2);

		if(item is SwordBase)
		{
			SwordBase sword = (SwordBase)item;

			statDamage.ActivateStat(true, sword.damage);

			if(sword.effectDamage > 0)
			{
				switch(sword.effect)
				{
				case EFFECT.POISON:
					statPoison.ActivateStat(true, sword.effectDamage);
					break;

				case EFFECT.FIRE:
					statFire.ActivateStat(true, sword.effectDamage);
					break;

				case EFFECT.LIGHTING:
					statThunder.ActivateStat(true, sword.effectDamage);
					break;

				}
			}

			if(sword.modification != MODIFICATION.NOTHING)
				statModifications[0].ActivateStat(true, sword.modification.ToString());

			if(sword.curse != CURSE.NOTHING)
				statsCurses[0].ActivateStat(true, sword.curse.ToString());
		}

		// Bows are detected by component, and their arrow damage fills the damage row.
		if(item.GetComponent<BowBase>() != null)
		{
			BowBase bow = item.GetComponent<BowBase>();

			statDamage.ActivateStat(true, bow.arrowDamage);
		}

		if(item is ItemPotion)
		{
			ItemPotion pot = (ItemPotion)item;

			// Only HEALTH and POISON potions show a row, each with the value 1.
			switch(pot.potiontype)
			{
			case ItemPotion.POTIONTYPE.RESTORE:
			case ItemPotion.POTIONTYPE.SECRET:
			case ItemPotion.POTIONTYPE.FOCUS:
			case ItemPotion.POTIONTYPE.BOOSTING:  
			case ItemPotion.POTIONTYPE.DODGING:
			case ItemPotion.POTIONTYPE.FIRE:
			case ItemPotion.POTIONTYPE.TRANSMOG:
			case ItemPotion.POTIONTYPE.EXPLOSIVE:
				break;

			case ItemPotion.POTIONTYPE.HEALTH:
				statHealth.ActivateStat(true, 1);
				break;

			case ItemPotion.POTIONTYPE.POISON:
				statPoison.ActivateStat(true, 1);
				break;
			}
		}


		if(item.currentlyInShop)
		{
			buyBg.enabled = true;
			txtBuyDesc.enabled = true;

			// With a price of 50 and cash of 40 the red "Can't afford (50)" shows; at cash 50 the
			// yellow buy prompt shows.
			string canAfford = "Trigger to buy (" + item.priceInShop + ")";
			string cannotAfford = "Can't afford (" + item.priceInShop + ")";

			if(GameHandler.instance.playerLiving.currentCash >= item.priceInShop)
			{
				txtBuyDesc.text = canAfford;
				txtBuyDesc.color = Color.yellow;
			}
			else
			{
				txtBuyDesc.text = cannotAfford;
				txtBuyDesc.color = Color.red;
			}
		}

		txtDesc.text = item.displayDesc;
		// The rarity's enum value indexes the sprites, so there must be one sprite per rarity in
		// enum order.
		bg.sprite = rarityBackgrounds[((int)item.rarity)];

		ResizeInfoHeight();
	}

	void Update()
	{
		if(!interactingObject)
			return;

		transform.position = interactingObject.transform.position - GameHandler.instance.playerHeadset.forward*0.1f;
		transform.LookAt(GameHandler.instance.playerHeadset);
		// Yaw gets 180 and pitch is negated after LookAt, so the panel's front faces the headset
		// at the matching tilt.
		transform.eulerAngles = new Vector3(-transform.eulerAngles.x, transform.eulerAngles.y+180, 0);
	}
}

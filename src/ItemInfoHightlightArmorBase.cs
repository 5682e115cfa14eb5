/*
 * Fills one text per armor bonus, with crit chance, crit damage and XP bonus formatted as
 * percentages by the Translator. Each bonus's parent row is shown only when its value is above
 * zero. GetActiveStats counts how many of the seven texts are active in the hierarchy, so it
 * reflects the armor last passed to UpdateValues.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Obsolete("Game wurde geändert, highlightinfos unnötig, kurze beschreibung durch base klasse")]
public class ItemInfoHightlightArmorBase : MonoBehaviour 
{
	public Text bonus_damage;
	public Text bonus_resistance;
	public Text bonus_critChance;
	public Text bonus_critDamage;
	public Text bonus_luck;
	public Text bonus_hpBonus;
	public Text bonus_expBonus;

	public void UpdateValues(ArmorBase a)
	{
		bonus_damage.text = "" + a.stat_weaponDamageAdd;
		bonus_resistance.text = "" + a.stat_damageReduction;
		bonus_critChance.text = Translator.GetFloatToPerc(a.stat_critChance);
		bonus_critDamage.text = Translator.GetFloatToPerc(a.stat_critDamage);
		bonus_luck.text = "" + a.stat_luck;
		bonus_hpBonus.text = "" + a.stat_hpBonus;
		bonus_expBonus.text = Translator.GetFloatToPerc(a.stat_xpBonus);

		bonus_damage.transform.parent.gameObject.SetActive((a.stat_weaponDamageAdd > 0));
		bonus_resistance.transform.parent.gameObject.SetActive((a.stat_damageReduction > 0));
		bonus_critChance.transform.parent.gameObject.SetActive((a.stat_critChance > 0));
		bonus_critDamage.transform.parent.gameObject.SetActive((a.stat_critDamage > 0));
		bonus_luck.transform.parent.gameObject.SetActive((a.stat_luck > 0));
		bonus_hpBonus.transform.parent.gameObject.SetActive((a.stat_hpBonus > 0));
		bonus_expBonus.transform.parent.gameObject.SetActive((a.stat_xpBonus > 0f));
	}

	public int GetActiveStats()
	{
		// Convert.ToInt32 turns each bool into 1 or 0; because activeInHierarchy also follows the
		// hidden parent row, a bonus of zero counts as 0.
		return System.Convert.ToInt32(bonus_damage.gameObject.activeInHierarchy) +
			   System.Convert.ToInt32(bonus_resistance.gameObject.activeInHierarchy) +
			   System.Convert.ToInt32(bonus_critChance.gameObject.activeInHierarchy) + 
			   System.Convert.ToInt32(bonus_critDamage.gameObject.activeInHierarchy) + 
			   System.Convert.ToInt32(bonus_luck.gameObject.activeInHierarchy) + 
			   System.Convert.ToInt32(bonus_hpBonus.gameObject.activeInHierarchy) + 
			   System.Convert.ToInt32(bonus_expBonus.gameObject.activeInHierarchy);
	}
}

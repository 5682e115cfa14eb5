/*
 * Writes an armor's damage reduction and HP bonus into two texts as plain strings; txtSpecial is
 * left unset.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Obsolete("Game unmgestellt, keine armor mehr sondern nur noch items")]
public class ItemInfoHightlightArmor : MonoBehaviour 
{
	public Text txtResistance;
	public Text txtHPBonus;
	public Text txtSpecial;

	public void UpdateValues(ArmorBase armor)
	{
		txtResistance.text = "" + armor.stat_damageReduction;
		txtHPBonus.text = "" + armor.stat_hpBonus;
	}
}

/*
 * Stores a staff to highlight and builds a colored difference tag: Compare(5, 3) gives "
 * <color=green>+(2)</color>)", equal values are yellow and lower ones red.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Obsolete("Game wurde geändert, highlightinfos unnötig, kurze beschreibung durch base klasse")]
public class ItemHightlightInfoWeapon : MonoBehaviour 
{
	public Text txtDamage;
	public Text txtKnockback;
	public Text txtCritChance;
	public Text txtCritDmg;
	public Text txtSpecialText;
	public Text txtMeeleDamage;

	private StaffBase hightlightStaff;
	private StaffBase equippedStaff;
	public void UpdateValues(StaffBase staff)
	{
		hightlightStaff = staff;
	}

	public string Compare(float f1, float f2)
	{
		string comp = "  <color=";
		if(f1 > f2)
			comp += "green>+";
		else if(f1 == f2)
			comp += "yellow>";
		else
			comp += "red>";

		comp += "(" + (f1-f2) + ")</color>)";

		return comp;
	}
}

/*
 * Holds purchasable progress items and applies each bought one to the player's stats.
 * GetProgressItem matches identifiers ignoring case, but ApplyProgress needs exact upper-case
 * identifiers and logs an error for unknown ones.
 */
using UnityEngine;

public class ProgressHandler : MonoBehaviour
{
	[System.Serializable]
	public class ProgressItem
	{
		public string identifer;
		public string name;
		public string desc;
		public Sprite icon;
		public int price;
		public bool bought;
	}

	public ProgressItem[] progressItems;

	public ProgressItem GetProgressItem(string _s)
	{
		foreach(ProgressItem item in progressItems)
		{
			if(item.identifer.ToLower() == _s.ToLower())
				return item;
		}

		return null;
	}

	/// <summary>
	/// Bonuses add on every call, so two calls with EXPLORERWIT bought take 0.2 off the price
	/// multiplier.
	/// </summary>
	public void ApplyProgress()
	{
		foreach(ProgressItem item in progressItems)
		{
			if(item.bought==false)
				continue;

			switch(item.identifer)
			{
			case "EXPLORERHEART":
				GameHandler.instance.playerLiving.maxHealth += 2;
				GameHandler.instance.playerLiving.health += 2;
				break;

			case "EXPLORERWRATH":
				GameHandler.instance.playerLiving.meeleDamage++;
				GameHandler.instance.playerLiving.rangeDamage++;
				GameHandler.instance.playerLiving.mageDamage++;
				break;

			case "EXPLORERWIT":
				GameHandler.instance.playerLiving.shopPriceMultiplier -= 0.1f;
				break;

			default:
				Debug.LogError("Could not apply " + item.identifer + " progress identifier since it does not exist!");
				break;
			}
		}
	}
}

/*
 * When the VRTK interactable on this object is used, sends the player home, clears the inventory,
 * resets player stats and closes the inventory, in that order.
 */
using UnityEngine;
using VRTK;

public class ButtonEndRun : MonoBehaviour 
{
	void Start()
	{
		GetComponent<VRTK_InteractableObject>().InteractableObjectUsed += Obj_InteractableObjectUsed;
	}

	void Obj_InteractableObjectUsed(object sender, InteractableObjectEventArgs e)
	{
		GameHandler.instance.ReturnBackToHomeBase();
		GameHandler.instance.inventory.ClearInventory();
		GameHandler.instance.playerLiving.ResetPlayerStats();
		GameHandler.instance.inventory.Close();
	}
}

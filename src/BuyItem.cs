/*
 * Runs one shop slot. On start it draws a weighted item from the drop table and spawns it under
 * this object, frozen, ungrabbable, priced by the player's multiplier and spinning while idle. A
 * controller's inventory toucher entering with enough cash subscribes this slot to that
 * controller's trigger. A press then pays, frees the item, shows its info and disables the slot,
 * and leaving or destroying the slot unsubscribes.
 */
using UnityEngine;
using VRTK;

public class BuyItem : MonoBehaviour
{
	[Header("Configuration")]
	public string dropTable = "SHOP_DEFAULT"; 

	private VRTK_InteractableObject _interactableObj;
	private ItemBase _spawnedItem;
	private Rigidbody _spawnedRigidb;
	public TextMesh priceOfItem;

	private VRTK_ControllerEvents _controllerEvents;

	void Start()
	{
		ItemWeighted spawning = GameHandler.instance.dropTables.GetWeightedDropFrom(dropTable);
		SpawnItem(spawning.gameObject);
	}

	public void SpawnItem(GameObject g)
	{
		GameObject spawned = Instantiate(g, transform.position, Quaternion.identity);
		_spawnedItem = spawned.GetComponent<ItemBase>();
		_spawnedItem.currentlyInShop = true;
		_spawnedItem.transform.SetParent(transform, true);

		_spawnedRigidb = spawned.GetComponent<Rigidbody>();
		_interactableObj = spawned.GetComponent<VRTK_InteractableObject>();
		// Every position and rotation axis is frozen, so the item hangs in place until it is
		// bought.
		_spawnedRigidb.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		_interactableObj.isGrabbable = false;
		_interactableObj.isUsable = false;

		// The price is rounded after scaling: 15 with a multiplier of 0.9 gives 13.5, which
		// RoundToInt makes 14.
		_spawnedItem.priceInShop = Mathf.RoundToInt(_spawnedItem.priceInShop * GameHandler.instance.playerLiving.shopPriceMultiplier);


		_spawnedItem.gameObject.AddComponent<RotateWhenIdle>();
	}

	void OnTriggerEnter(Collider other)
	{
		if(other.tag == "InventoryToucher")
		{
			if(GameHandler.instance.playerLiving.currentCash < _spawnedItem.priceInShop)
				return;

			// The previous controller is unsubscribed first, so only one controller at a time can
			// trigger the purchase.
			if(_controllerEvents)
				_controllerEvents.TriggerPressed -= ContrEvents_TriggerPressed;

			// The controller events are taken from the toucher's parent transform.
			_controllerEvents = other.transform.parent.GetComponent<VRTK_ControllerEvents>();
			_controllerEvents.TriggerPressed += this.ContrEvents_TriggerPressed;
		}
	}


	void OnTriggerExit(Collider other)
	{
		if(other.tag == "InventoryToucher")
		{
			if(_controllerEvents)
				_controllerEvents.TriggerPressed -= ContrEvents_TriggerPressed;
		}
	}

	private void ContrEvents_TriggerPressed(object sender, ControllerInteractionEventArgs e)
	{
		// Cash is checked again because it may have changed since the touch; a sold item is not sold again.
		if(_spawnedItem.currentlyInShop && GameHandler.instance.playerLiving.currentCash >= _spawnedItem.priceInShop)
		{
			_interactableObj.isGrabbable = true;
			_interactableObj.isUsable = true;

			GameHandler.instance.playerLiving.currentCash -= _spawnedItem.priceInShop;
			_spawnedItem.currentlyInShop = false;
			_spawnedRigidb.constraints = RigidbodyConstraints.None;

			GameHandler.instance.ShowItemHightlightInfo(true, e.controllerReference.actual, _spawnedItem);

			this.enabled = false;
		}
	}

	void OnDestroy()
	{
		if(_controllerEvents)
			_controllerEvents.TriggerPressed -= ContrEvents_TriggerPressed;
	}
}

/*
 * Spawns one weighted-random sword at this spawner, frozen in place with its colliders off, and
 * frees it from that state on the first grab.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRTK;

public class SwordInGroundSpawner : MonoBehaviour
{
	[Header("Configuration")]
	public SwordBase[] spawnList;
	[Range(0f,1f)]
	public float probability;

	public void Start()
	{
		// Nothing spawns if Util.IsValid rejects probability.
		if (!Util.IsValid(probability))
			return;

		ItemBase item = Util.GetWeightedItemFromList(spawnList);
		// The spawn point is offset by the tip's local position, and the 170 degree roll about z
		// turns the sword nearly upside down.
		Component spawned = Instantiate(item, transform.position + ((SwordBase)item).tipVelocity.transform.localPosition, Quaternion.Euler(5f,5f,170f));

		spawned.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeAll;
		spawned.GetComponent<ItemBase>().DisableColliders();
		spawned.GetComponent<VRTK_InteractableObject>().InteractableObjectGrabbed += SwordInGroundSpawner_InteractableObjectGrabbed;
		spawned.GetComponent<VRTK_InteractableObject>().InteractableObjectUngrabbed += SwordInGroundSpawner_InteractableObjectUngrabbed;
		spawned.transform.parent = transform;
	}

	/// <summary>
	/// Both handlers share this flag, so only the first grab or release changes the sword.
	/// </summary>
	bool _stuck = true;

	private void SwordInGroundSpawner_InteractableObjectGrabbed(object sender, InteractableObjectEventArgs e)
	{
		if (_stuck)
		{
			// Unfreezing and re-enabling colliders undoes what Start set, so physics acts on the
			// held sword.
			Component item = (VRTK_InteractableObject)sender;
			item.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.None;
			item.GetComponent<ItemBase>().EnableColliders();
			_stuck = false;
		}
	}

	private void SwordInGroundSpawner_InteractableObjectUngrabbed(object sender, InteractableObjectEventArgs e)
	{
		if (_stuck)
		{
			_stuck = false;
			StartCoroutine(WaitAFrame(sender));
		}
	}

	IEnumerator WaitAFrame(object sender)
	{
		yield return null;
	}

}

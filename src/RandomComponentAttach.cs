/*
 * Only once per object, makes up to 100 random rolls over the components, keeping the first whose
 * probability passes Util.IsValid. It spawns that one with the yaw of this object plus the attach
 * point and shifts it so its startConnectPos lands on attachPoint. If no roll passes, nothing
 * spawns and the object stays marked as attached.
 */
using UnityEngine;

public class RandomComponentAttach : MonoBehaviour
{
	[Header("Configuration")]

	public RoomComponent[] possibleComponents;
	public Transform attachPoint;

	private bool _attached = false;

	[ContextMenu("Attach")]
	public void AttachRandomComponent()
	{
		if(_attached)
			 return;

		_attached = true;

		RoomComponent tryChosen = null;
		for (int i = 0; i < 100; i++) 
		{
			int roll = Random.Range(0, possibleComponents.Length);
			if(Util.IsValid(possibleComponents[roll].probability))
				tryChosen = possibleComponents[roll];
			
			if (tryChosen != null)
				break;
		}

		if(tryChosen == null)
			return;

		RoomComponent spawnedComponent = Instantiate(tryChosen.gameObject, transform, true).GetComponent<RoomComponent>();
		spawnedComponent.transform.rotation = Quaternion.Euler(0f, transform.localEulerAngles.y+attachPoint.localEulerAngles.y, 0f);



		spawnedComponent.transform.position = attachPoint.transform.position - (spawnedComponent.startConnectPos.transform.position - spawnedComponent.transform.position);
	}
}

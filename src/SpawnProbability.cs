/*
 * Destroys its object at start unless Util.IsValid(probabilityToStay) passes.
 */
using UnityEngine;

public class SpawnProbability : MonoBehaviour
{
	[Range(0,1)]
	public float probabilityToStay;

	void Start()
	{
		if(!Util.IsValid(probabilityToStay))
			Destroy(gameObject);
	}
}

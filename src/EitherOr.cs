/*
 * Activates the first object and deactivates the second when Util.IsValid(probabilityForFirst)
 * passes, otherwise does the reverse; null slots are skipped.
 */
using UnityEngine;

public class EitherOr : MonoBehaviour
{
	public GameObject obj1;
	public GameObject obj2;

	[Range(0,1)]
	public float probabilityForFirst = 0.5f;

	public void DecideEitherOr()
	{
		if(Util.IsValid(probabilityForFirst))
		{
			if(obj1 != null)
				obj1.SetActive(true);

			if(obj2 != null)
				obj2.SetActive(false);
		}
		else 
		{
			if(obj1 != null)
				obj1.SetActive(false);
			
			if(obj2 != null)
				obj2.SetActive(true);
		}
	}
}

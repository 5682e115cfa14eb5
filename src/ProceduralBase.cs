using UnityEngine;

/// <summary>
/// Base for items that randomize themselves once in Awake, so the rolled parts are in place before
/// any Start runs.
/// </summary>
public abstract class ProceduralBase : MonoBehaviour
{
	public float dropTableImportance = 1.0f; // A value between 0 and 1 with 1 = 100%.

	private void Awake()
	{
		RollItem();
	}

	public abstract void RollItem();

	[System.Serializable]
	public abstract class ProceduralEntry
	{
		public string identifier;
		[Range(0.0f, 1.0f)] public float probability;
	}

	/// <summary>
	/// Picks uniformly at random, keeps the pick if its probability test passes and rerolls
	/// otherwise; returns null for a null or empty list, or one where no probability is above 0.
	/// </summary>
	protected ProceduralEntry RollWeightedEntry(ProceduralEntry[] _list)
	{
		if (_list == null)
		{
			return null;
		}

		if (_list.Length == 0 || !System.Array.Exists(_list, e => e.probability > 0))
		{
			return null;
		}

		int randomIndex = Random.Range(0, _list.Length);
		if (Util.IsValid(_list[randomIndex].probability))
		{
			return _list[randomIndex];
		}

		// Recurses until some entry passes; the check above leaves at least one entry that can.
		return RollWeightedEntry(_list);
	}
}

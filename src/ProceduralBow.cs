/*
 * Runs once, when the base class's Awake calls RollItem. It rolls an arc, a string, a curse and an
 * effect from the inspector lists and applies them to the BowBase on the same GameObject. The
 * string is redrawn until its tier is close enough to the arc's. The arc and the string each then
 * scale arrowDamage, and the arc also swaps the meshes and names the bow.
 */
using UnityEngine;

public class ProceduralBow : ProceduralBase
{
	[System.Serializable]
	public class ProceduralArc : ProceduralBase.ProceduralEntry
	{
		public Mesh arcMesh;
		public int tier;
		public MODIFICATION modification;
		public float damageMultiplier = 1.0f;
	}

	[System.Serializable]
	public class ProceduralString : ProceduralBase.ProceduralEntry
	{
		public int tier;
		public Color stringColor = Color.white;
		public float damageMultiplier = 1.0f;
	}

	[System.Serializable]
	public class ProceduralCurse : ProceduralBase.ProceduralEntry
	{
		public CURSE curse;
	}

	[System.Serializable]
	public class ProceduralEffect : ProceduralBase.ProceduralEntry
	{
		public EFFECT effect;
		[Range(0.0f, 1.0f)] public float effectTriggerProbability;
		public int effectDamage;
		public float effectDuration;
	}

	/// <summary>
	/// Limits only how far a string's tier may fall below the arc's tier; a string of higher tier
	/// is always accepted.
	/// </summary>
	[Header("Procedural Configuration")]
	public int maxTierDifference = 3;

	[Header("General Configuration")]
	public MeshFilter arcTopMeshFilter;
	public MeshCollider arcTopMeshCollider;
	public MeshFilter arcBottomMeshFilter;
	public MeshCollider arcBottomMeshCollider;
	public MeshRenderer stringTopRenderer;
	public MeshRenderer stringBottomRenderer;
	public ProceduralArc[] proceduralArcs;
	public ProceduralString[] proceduralStrings;
	public ProceduralCurse[] proceduralCurses;
	public ProceduralEffect[] proceduralEffects;

	public override void RollItem()
	{
		var obj = GetComponent<BowBase>();

		// Select a random arc, then a random string. If the difference is larger than maxTierDifference, repeat
		var arcData = (ProceduralArc)RollWeightedEntry(proceduralArcs);
		var stringData = (ProceduralString)RollWeightedEntry(proceduralStrings);
		var curseData = (ProceduralCurse)RollWeightedEntry(proceduralCurses);
		var effectData = (ProceduralEffect)RollWeightedEntry(proceduralEffects);

		string name = "";
		// With no arc rolled, any string tier is accepted.
		int minTier = arcData != null ? arcData.tier - maxTierDifference : int.MinValue;

		// Example: an arc of tier 5 with maxTierDifference 3 gives a minimum of 2, so a tier 1
		// string is redrawn while tier 2 or tier 9 is kept. After 100 draws the last string is
		// kept whatever its tier.
		for (int i = 0; i < 100; i++)
		{
			if (stringData == null || stringData.tier >= minTier) break;
			stringData = (ProceduralString)RollWeightedEntry(proceduralStrings);
		}

		if (arcData != null)
		{
			name = arcData.identifier + " ";
			// The same arc mesh goes on the top and bottom halves, for both rendering and
			// collision.
			arcTopMeshFilter.sharedMesh
				= arcTopMeshCollider.sharedMesh
					= arcBottomMeshCollider.sharedMesh
						= arcBottomMeshFilter.sharedMesh
							= arcData.arcMesh;

			// The arc and the string round separately. An arrowDamage of 3 with both multipliers
			// at 1.2 gives 4 and then 5, while a single product of 1.44 would give 4.
			obj.arrowDamage = Mathf.RoundToInt(obj.arrowDamage * arcData.damageMultiplier);

			if (arcData.modification != MODIFICATION.NONE)
			{
				obj.modification = arcData.modification;
			}
		}

		if (stringData != null)
		{
			// Reading material gives each renderer its own material instance, so the colour change
			// stays on this bow.
			stringTopRenderer.material.color = stringBottomRenderer.material.color = stringData.stringColor;
			stringTopRenderer.material.SetColor("_EmissionColor", Color.black);

			obj.arrowDamage = Mathf.RoundToInt(obj.arrowDamage * stringData.damageMultiplier);
		}

		if (curseData != null && curseData.curse != CURSE.NONE)
		{
			obj.curse = curseData.curse;
		}

		if (effectData != null)
		{
			obj.effect = effectData.effect;
			obj.effectChance = effectData.effectTriggerProbability;
			obj.effectDamage = effectData.effectDamage;
		}

		// When no arc was rolled, name is empty and the display name is unchanged.
		obj.displayName = name + obj.displayName;
	}
}

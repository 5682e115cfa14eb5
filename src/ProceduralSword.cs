/*
 * Runs once, when the base class's Awake calls RollItem. It rolls a blade, a handle, a curse and
 * an effect and applies them to the SwordBase on the same GameObject. The handle is redrawn until
 * its tier is not too far below the blade's. The blade then scales damage, shifts the pitch range
 * and adds mass, and the handle swaps its mesh, may set a modification and scales damage again.
 */
using UnityEngine;

public class ProceduralSword : ProceduralBase
{
	[System.Serializable]
	public class ProceduralHandle : ProceduralBase.ProceduralEntry
	{
		public Mesh handleMesh;
		public int tier;
		public MODIFICATION modification;
		public float damageMultiplier = 1.0f;
	}

	[System.Serializable]
	public class ProceduralBlade : ProceduralBase.ProceduralEntry
	{
		public Mesh bladeMesh;
		/// <summary>
		/// Unlike the handle's multiplier, this one has no initializer, so an entry left at 0
		/// rounds the sword's damage to 0.
		/// </summary>
		public float damageMultiplier;
		[Range(-1.0f, 1.0f)] public float pitchChange;
		public float massChange;
		public int tier;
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

	[Header("Procedural Configuration")]
	public int maxTierDifference = 3;

	[Header("General Configuration")]
	public MeshFilter handleMeshFilter;
	public MeshCollider handleMeshCollider;
	public MeshFilter bladeMeshFilter;
	public MeshCollider bladeMeshCollider;
	public ProceduralHandle[] proceduralHandles;
	public ProceduralBlade[] proceduralBlades;
	public ProceduralCurse[] proceduralCurses;
	public ProceduralEffect[] proceduralEffects;

	public override void RollItem()
	{
		var obj = GetComponent<SwordBase>();

		// Select a random blade, then a random handle. If the difference is larger than maxTierDifference, repeat
		var bladeData = (ProceduralBlade)RollWeightedEntry(proceduralBlades);
		var handleData = (ProceduralHandle)RollWeightedEntry(proceduralHandles);
		var curseData = (ProceduralCurse)RollWeightedEntry(proceduralCurses);
		var effectData = (ProceduralEffect)RollWeightedEntry(proceduralEffects);

		string name = "";
		// With no blade rolled, any handle tier is accepted.
		int minTier = bladeData != null ? bladeData.tier - maxTierDifference : int.MinValue;

		// A blade of tier 4 with maxTierDifference 3 sets a minimum of 1. A tier 0 handle is
		// redrawn, up to 100 times, while any tier of 1 or higher passes.
		for (int i = 0; i < 100; i++)
		{
			if (handleData == null || handleData.tier >= minTier) break;
			handleData = (ProceduralHandle)RollWeightedEntry(proceduralHandles);
		}

		if (bladeData != null)
		{
			name = bladeData.identifier + " ";
			bladeMeshFilter.sharedMesh = bladeMeshCollider.sharedMesh = bladeData.bladeMesh;

			obj.damage = Mathf.RoundToInt(obj.damage * bladeData.damageMultiplier);
			// Adding the same pitchChange to both bounds shifts the pitch range without changing
			// its width.
			obj.minPitch += bladeData.pitchChange;
			obj.maxPitch += bladeData.pitchChange;
			// This needs a Rigidbody on the SwordBase's GameObject. massChange is added, so a
			// negative value makes the sword lighter.
			obj.GetComponent<Rigidbody>().mass += bladeData.massChange;
		}

		if (handleData != null)
		{
			handleMeshFilter.sharedMesh = handleMeshCollider.sharedMesh = handleData.handleMesh;

			// NONE keeps whatever modification the SwordBase already had.
			if (handleData.modification != MODIFICATION.NONE)
			{
				obj.modification = handleData.modification;
			}

			obj.damage = Mathf.RoundToInt(obj.damage * handleData.damageMultiplier);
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

		obj.displayName = name + obj.displayName;
	}
}

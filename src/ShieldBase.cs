/*
 * A shield that leaves its parent when grabbed and makes its first child's collider solid when
 * released. Its hit effect briefly slows time and flashes emission.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ShieldBase : BaseInteract
{
	Color colorEmission = new Color(0.3f, 0.35f, 0.05f);

	[Header("General Info")]
	public int damage;
	public float knockbackStrength;
	public MeshRenderer meshRenderer;

	[Header("Hit Detection Information")]
	public float minHandleVelocity = 1; //how fast should the handle be moving to deal damage
	public float minTipVelocity = 1; //how fast should the tip be moving to deal damage

	[Header("Velocity Information")]
	public Velocity handleVelocity;
	public Velocity tipVelocity;

	Collider shieldCol;
	AudioSource audioSource;
	PlayerLiving pl;
	public override void OnEnable()
	{
		base.OnEnable();
		shieldCol = transform.GetChild(0).GetComponent<Collider>();
		audioSource = GetComponent<AudioSource>();
		pl = GameHandler.instance.playerLiving;
		// The handlers are removed in OnDisable, so enabling the shield again adds them once
		// rather than twice.
		vrtkObj.InteractableObjectGrabbed += VrtkObj_InteractableObjectGrabbed;
		vrtkObj.InteractableObjectUngrabbed += VrtkObj_InteractableObjectUngrabbed;
	}

	public override void OnDisable()
	{
		base.OnDisable();
		vrtkObj.InteractableObjectGrabbed -= VrtkObj_InteractableObjectGrabbed;
		vrtkObj.InteractableObjectUngrabbed -= VrtkObj_InteractableObjectUngrabbed;
	}
	private void VrtkObj_InteractableObjectUngrabbed(object sender, VRTK.InteractableObjectEventArgs e)
	{
		shieldCol.isTrigger = false;
	}

	private void VrtkObj_InteractableObjectGrabbed(object sender, VRTK.InteractableObjectEventArgs e)
	{
		transform.SetParent(null);
	}

	IEnumerator HitWorldEffect()
	{
		// WaitForSeconds counts scaled time, so at a scale of 0.75 the 0.05 s wait lasts about
		// 0.067 s of real time. The scale is then set back to 1, not to whatever it was before.
		Time.timeScale = 0.75f;
		meshRenderer.material.EnableKeyword("_EMISSION");
		meshRenderer.material.SetColor("_EmissionColor", colorEmission);
		yield return new WaitForSeconds(0.05f);
		meshRenderer.material.SetColor("_EmissionColor", Color.black);
		Time.timeScale = 1;
	}
}

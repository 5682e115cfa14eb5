/*
 * A staff that deals melee damage through trigger hits while held and fires bullets on a cooldown
 * while used. OnUse starts the cooldown. Update counts it down, ramps a red glow and haptic ticks,
 * and fires a shot at zero, which restarts the cooldown. OnUnUse stops firing and clears the glow.
 * Melee damage grows with the handle's speed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StaffBase : BaseInteract
{
	Color colorEmission = new Color(0.3f, 0.35f, 0.05f);

	[Header("General Damage Information")]
	public int meeleDamage;
	public float knockbackStrength;

	//Add this to the range damage
	public int extraRangeDamage;

	[Range(0f, 5f)]
	public float bulletSpeedMultiplicator = 1f;

	[Range(0f, 5f)]
	public float bulletDistanceMultiplicator = 1f;

	[Range(0f, 5f)]
	public float shootCooldownMultiplicator = 1f;

	[Header("Shooting Information")]
	public BulletBase bulletToShoot;

	[Header("Hit Detection Information")]
	public float minHandleVelocity = 1; //how fast should the handle be moving to deal damage
	public float minTipVelocity = 1; //how fast should the tip be moving to deal damage
	public float trailMinTipVelocity = 4; //how fast should the tip be moving to show the trail
	public float trailMinHandleVelocity = 2; //how fast should the handle be moving to show the trail

	[Header("Velocity Information")]
	public Velocity handleVelocity;
	public Velocity tipVelocity;

	[Header("Trail Information")]
	public ParticleSystem trail;

	[Header("Misc")]
	public MeshRenderer meshRenderer;

	BoxCollider staffBoxCol;
	float cooldownTimer;
	bool isUsing;
	/// <summary>
	/// This handle to the trail's emission is set only when a trail is assigned; Update switches
	/// the trail on and off through it.
	/// </summary>
	ParticleSystem.EmissionModule emissionModule;
	PlayerLiving pl;

	public override void OnEnable()
	{
		base.OnEnable();
		staffBoxCol = transform.GetChild(0).GetComponent<BoxCollider>();

		pl = GameHandler.instance.playerLiving;
		vrtkObj.InteractableObjectGrabbed += VrtkObj_InteractableObjectGrabbed;
		vrtkObj.InteractableObjectUngrabbed += VrtkObj_InteractableObjectUngrabbed;

		if (trail != null)
		{
			emissionModule = trail.emission;
		}
	}

	public override void OnUnUse()
	{
		base.OnUnUse();

		// The reset on release means the next press also waits a full cooldown before its first
		// shot.
		cooldownTimer = pl.shootCooldown * shootCooldownMultiplicator;
		meshRenderer.material.SetColor("_EmissionColor", Color.black);
		isUsing = false;
	}
	public override void OnUse()
	{
		base.OnUse();

		isUsing = true;

		cooldownTimer = pl.shootCooldown * shootCooldownMultiplicator;
	}

	void ShootBullet()
	{
		cooldownTimer = pl.shootCooldown * shootCooldownMultiplicator;
		meshRenderer.material.SetColor("_EmissionColor", Color.black);

		var bullet = Instantiate(bulletToShoot.gameObject, tipVelocity.transform.position, Quaternion.identity);
		bullet.GetComponent<Rigidbody>().velocity = transform.up * pl.bulletSpeed * bulletSpeedMultiplicator;

		var bb = bullet.GetComponent<BulletBase>();

		bb.distanceTillDestroy = pl.bulletDistance * bulletDistanceMultiplicator;

		bb.bulletDamage = GameHandler.instance.playerLiving.rangeDamage + extraRangeDamage;
		bb.shotFromPlayer = true;

		// Stops the new bullet from hitting the staff's own box collider as it spawns at the tip.
		Physics.IgnoreCollision(staffBoxCol, bullet.GetComponent<Collider>());

		DoHapticPulse();
	}
	void Update()
	{
		if (trail)
		{
			emissionModule.enabled = tipVelocity.velocity.magnitude > trailMinTipVelocity && handleVelocity.velocity.magnitude > trailMinHandleVelocity;
		}
		// The timer keeps falling while the staff is not in use; OnUse resets it before it is
		// read.
		cooldownTimer -= Time.deltaTime;
		if (isUsing)
		{
			if (cooldownTimer > 0)
			{
				// Haptic strength is the remaining time over shootCooldown, times 0.2: with a 1 s
				// cooldown and a multiplier of 2 it starts at 0.4 and falls to 0. The red value is
				// 1 minus the remaining time, so it only rises during the last second.
				DoHapticPulseTick(cooldownTimer / pl.shootCooldown * 0.2f);
				meshRenderer.material.SetColor("_EmissionColor", new Color(Mathf.Clamp(1f - cooldownTimer, 0f, 1f), 0, 0));
			}
			else
			{
				DoHapticPulse();
				// ShootBullet restarts the timer, so at most one shot fires per frame; with a
				// cooldown of 0 a shot fires every frame.
				ShootBullet();
			}
		}
	}

	public override void OnDisable()
	{
		base.OnDisable();
		vrtkObj.InteractableObjectGrabbed -= VrtkObj_InteractableObjectGrabbed;
		vrtkObj.InteractableObjectUngrabbed -= VrtkObj_InteractableObjectUngrabbed;
	}

	private void VrtkObj_InteractableObjectUngrabbed(object sender, VRTK.InteractableObjectEventArgs e)
	{
		staffBoxCol.isTrigger = false;
	}

	private void VrtkObj_InteractableObjectGrabbed(object sender, VRTK.InteractableObjectEventArgs e)
	{
		// While the staff is held, its collider is a trigger, so contacts reach OnTriggerEnter
		// instead of pushing things.
		staffBoxCol.isTrigger = true;
	}
	public void StartEquipBackInHandAfterInventoryClose(GameObject lastController)
	{
		StartCoroutine(EquipBackInHandAfterInventoryClose(lastController));
	}
	/// <summary>
	/// Waits a frame, moves the staff to the controller and takes the grab script from the
	/// controller's second child. It waits another frame before it tries the grab.
	/// </summary>
	public IEnumerator EquipBackInHandAfterInventoryClose(GameObject lastController)
	{
		yield return null;
		transform.position = lastController.transform.position;
		var interact = lastController.transform.GetChild(1).GetComponent<VRTK.VRTK_InteractGrab>();
		yield return null;
		interact.AttemptGrab();
		yield return null;
	}
	private void OnTriggerEnter(Collider other)
	{
		if (other.tag != "Enemy" && other.tag != "DestroyProp" && other.tag != "Bullet")
			return;

		// LivingBase is looked up on the hit collider's attached Rigidbody, so the collider can
		// sit on a child object.
		var livingBase = other.attachedRigidbody.GetComponent<LivingBase>();
		if (!livingBase)
			return;

		if (livingBase.invincible)
			return;

		if (handleVelocity.speed < minHandleVelocity || tipVelocity.speed < minTipVelocity)
			return;

		// A handle speed of 3 with a minimum of 1 gives 0.3. With a player cap of 0.25 and a
		// player melee damage of 10, damage is (int)(10 × 1.25) = 12. Knockback and damage use the
		// player's values.
		float damageVariation = (handleVelocity.speed / minHandleVelocity / 10);

		if (damageVariation >= pl.damageVariation)
		{
			damageVariation = pl.damageVariation;
		}

		if (livingBase is EnemyBase eb)
		{
			eb.Knockback(transform.position, pl.knockbackStrength);
		}

		if (livingBase.DoHit(tipVelocity.gameObject, (int)(pl.meeleDamage * (1 + damageVariation))) > 0)
		{
			StartCoroutine(HitWorldEffect());
		}

		DoHapticPulse();
	}

	IEnumerator HitWorldEffect()
	{
		Time.timeScale = 0.75f;
		meshRenderer.material.EnableKeyword("_EMISSION");
		meshRenderer.material.SetColor("_EmissionColor", colorEmission);
		yield return new WaitForSeconds(0.05f);
		meshRenderer.material.SetColor("_EmissionColor", Color.black);
		Time.timeScale = 1;
	}
}

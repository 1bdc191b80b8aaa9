using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickCannon : ClickerWeapon
{
	// Parameters
	public Gradient colorGradient;
	public Transform firespot;
	AudioSource audioSource;
	public GameObject flakProjectilePrefab;

	/// <summary>
	/// maximumCharge is rewritten every Update before it is used as a divisor. chargeProgress is
	/// fractional because it decays continuously.
	/// </summary>
	float maximumCharge = 0;
	float chargeProgress = 0;
	float progressColor = 0;
	float startDechargingTime = 0;

	Material material;

	WeaponAugment clickCannonMaxProjectilesWeaponAugment;
	WeaponAugment clickCannonFireConeWeaponAugment;

	private int hitboxMask = (1 << 11) | (1 << 9);

	private float maxDist = 100;

	protected override string WeaponName() { return "Cannon"; }
	protected override HeroWeapons.WeaponType TargetWeaponType() { return HeroWeapons.WeaponType.ParticleBall; }
	protected override WeaponAugment.WeaponAugmentType IdleSpeedWeaponAugment() { return WeaponAugment.WeaponAugmentType.ClickCannonIdleSpeed; }
	protected override WeaponAugment.WeaponAugmentType AutoFireWeaponAugment() { return WeaponAugment.WeaponAugmentType.ClickCannonAutoFire; }


	protected override void Awake()
	{
		base.Awake();

		// Load Objects
		audioSource = GetComponent<AudioSource>();
		// Reading Renderer.material gives this renderer its own material instance, so the colour
		// changes affect only this weapon.
		material = animator.GetComponent<Renderer>().material;
		material.color = colorGradient.Evaluate(0);
		// The cannon stays hidden until Show runs after the unlock delay.
		animator.gameObject.SetActive(false);

		// Weapon props
		isUnlocked = false;

		// Weapon Augments
		clickCannonMaxProjectilesWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickCannonMaxProjectiles);
		clickCannonFireConeWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickCannonFireCone);
	}

	protected override void Start()
	{
		base.Start();

		heroes.onTargetChanged.AddListener(OnTargetChanged);

		WeaponAugment clickCannonUnlockWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickCannonUnlock);
		// Already unlocked from a save, so no unlock listener is registered.
		if (clickCannonUnlockWeaponAugment.IsMaxUpgraded())
		{
			// Unlocked from loaded save
			StartCoroutine(DelayedShow());
		}
		else
		{
			// Listen for promotion to this click weapon type
			clickCannonUnlockWeaponAugment.onWeaponAugmentChanged.AddListener(this.OnClickCannonUnlockChanged);
		}

	}
	void OnClickCannonUnlockChanged()
	{
		WeaponAugment clickCannonUnlockWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickCannonUnlock);
		if (clickCannonUnlockWeaponAugment.IsMaxUpgraded())
		{
			// Unlocked from promotion
			StartCoroutine(DelayedShow());
			// The listener is removed once unlocked, so later augment changes do not start another
			// DelayedShow.
			clickCannonUnlockWeaponAugment.onWeaponAugmentChanged.RemoveListener(this.OnClickCannonUnlockChanged);
		}
	}
	IEnumerator DelayedShow()
	{
		yield return new WaitForSeconds(1.5f);
		Show();
	}

	protected override void Shoot()
	{
		if (!weaponIsActive || !isUnlocked) return;

		base.Shoot();

		// Handle Charging
		chargeProgress++;
		// Each shot adds one charge, capped at the current maximum.
		if (chargeProgress > maximumCharge) chargeProgress = maximumCharge;
		// Decay is held off until 1 second after the most recent shot.
		startDechargingTime = Time.time + 1;

		// Play Animations
		animator.SetTrigger("Shoot");
		audioSource.Play();

		// Spawn Flak
		SpawnFlak();
	}

	void SpawnFlak()
	{
		// Find the target position by calculating a ray from the heading position
		Vector3 targetPoint;
		Ray ray = Camera.main.ScreenPointToRay(crosshairPosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, maxDist, hitboxMask))
			targetPoint = hit.point;        // Point of collision for a ray from center of screen
		else
			targetPoint = ray.origin + (ray.direction * maxDist);   // Far clipping plane miss

		// Get the proejctile DPS
		double damage = Skills.GetClickDamage(false) * (float)(WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickCannonDamagePerShot).GetModValue() * .01);

		// Get the normalized cone angle
		float cone = (float)clickCannonFireConeWeaponAugment.GetModValue() / 360f;

		// Spawn the projectiles
		int chargesToSpawn = Mathf.FloorToInt(chargeProgress);
		// Charge is added before this runs, so a shot from zero charge spawns one projectile. A
		// charge of 2.7 spawns 2.
		for (int i = 0; i < chargesToSpawn; i++)
		{
			// Spawn a single flak projectile
			GameObject flakProjectile = Instantiate(flakProjectilePrefab);
			// Set spawn position to match gun
			flakProjectile.transform.position = firespot.position;
			// Aim at the target postion
			flakProjectile.transform.LookAt(targetPoint);
			// Set cone
			flakProjectile.transform.rotation = Quaternion.Slerp(flakProjectile.transform.rotation, Random.rotation, cone);
			// Apply damage
			ProjectileDamager projectileDamager = flakProjectile.GetComponent<ProjectileDamager>();
			projectileDamager.damage = damage;
		}
	}

	protected override void Update()
	{
		// Safety
		if (!weaponIsActive || !isUnlocked) return;

		base.Update();

		// Handle Maximum Limit
		maximumCharge = 5;
		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.SpreadShots))
		{
			maximumCharge = (int)clickCannonMaxProjectilesWeaponAugment.GetModValue();
		}

		// Handle Decharging
		if (Time.time > startDechargingTime)
		{
			// Decays at 10 charges per second, so a full charge of 5 empties in 0.5 s.
			chargeProgress -= Time.deltaTime * 10f;
			if (chargeProgress < 0) chargeProgress = 0;
		}

		// Handle Updating Color
		float p = chargeProgress / maximumCharge;
		// The colour moves at most 4 units per second, so a full 0-to-1 sweep takes 0.25 s.
		progressColor = Mathf.MoveTowards(progressColor, p, Time.deltaTime * 4f);
		material.color = colorGradient.Evaluate(progressColor);
	}
}

/*
 * A ClickerWeapon that counts clicks and fires rockets once enough have built up, tinting its
 * model along a gradient as the count fills. It starts locked with its model hidden. If the unlock
 * augment is already maxed from a save, Start shows it after a one-second delay; otherwise it
 * waits on that augment's change event. Each Shoot adds a click, and on reaching clicksRequired it
 * plays the animation and sound, spawns rockets toward the crosshair and resets the count.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ClickLauncher : ClickerWeapon
{
	// Parameters
	public Color colorNoCharge;
	public Color colorFullyCharged;
	public Gradient colorGradient;
	public Transform firespot;
	AudioSource audioSource;
	public GameObject rocketPrefab;
	public UIAlerts uiAlerts;

	WeaponAugment clickLauncherRocketsWeaponAugment;
	WeaponAugment clickLauncherClicksWeaponAugment;

	int clicksProgress;
	float progressColor = 0;

	Material material;

	private int hitboxMask = (1 << 11) | (1 << 9);

	private float maxDist = 100;

	protected override string WeaponName() { return "Rocket"; }
	protected override HeroWeapons.WeaponType TargetWeaponType() { return HeroWeapons.WeaponType.RocketLauncher; }
	protected override WeaponAugment.WeaponAugmentType IdleSpeedWeaponAugment() { return WeaponAugment.WeaponAugmentType.ClickLauncherIdleSpeed; }
	protected override WeaponAugment.WeaponAugmentType AutoFireWeaponAugment() { return WeaponAugment.WeaponAugmentType.ClickLauncherAutoFire; }

	/// <summary>
	/// Read from the augment on every access, so an upgrade applies from the next click.
	/// </summary>
	int clicksRequired { get { return (int)clickLauncherClicksWeaponAugment.GetModValue(); } }

	protected override void Awake()
	{
		base.Awake();

		// Load Objects
		audioSource =GetComponent<AudioSource>();
		// Renderer.material yields this renderer's own material instance, so recoloring it leaves
		// other objects sharing the asset unchanged.
		material = animator.GetComponent<Renderer>().material;
		material.color = colorNoCharge;
		animator.gameObject.SetActive(false);

		// Weapon props
		isUnlocked = false;

		// Weapon Augments
		clickLauncherRocketsWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherRockets);
		clickLauncherClicksWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherClicks);
	}

	protected override void Start()
	{
		base.Start();

		heroes.onTargetChanged.AddListener(OnTargetChanged);

		WeaponAugment clickLauncherUnlockWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherUnlock);
		if (clickLauncherUnlockWeaponAugment.IsMaxUpgraded())
		{
			// Unlocked from loaded save
			StartCoroutine(DelayedShow());
		}
		else
		{
			// Listen for promotion to this click weapon type
			clickLauncherUnlockWeaponAugment.onWeaponAugmentChanged.AddListener(this.OnClickLauncherUnlockChanged);
		}
	}
	void OnClickLauncherUnlockChanged()
	{
		WeaponAugment clickLauncherUnlockWeaponAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherUnlock);
		if (clickLauncherUnlockWeaponAugment.IsMaxUpgraded())
		{
			// Unlocked from promotion
			StartCoroutine(DelayedShow());
			// Unsubscribing once maxed keeps later augment changes from starting another
			// DelayedShow.
			clickLauncherUnlockWeaponAugment.onWeaponAugmentChanged.RemoveListener(this.OnClickLauncherUnlockChanged);
		}
	}
	IEnumerator DelayedShow()
	{
		yield return new WaitForSeconds(1);
		Show();
	}

	protected override void Shoot()
	{
		if (!weaponIsActive || !isUnlocked) return;

		base.Shoot();

		clicksProgress++;

		// Using >= means a lowered requirement fires on the next click even if the count already
		// exceeds it.
		if (clicksProgress >= clicksRequired)
		{
			animator.SetTrigger("Shoot");
			audioSource.Play();
			SpawnRocket();
			clicksProgress = 0;
		}
	}

	void SpawnRocket()
	{
		// Find the target position by calculating a ray from the heading position
		Vector3 targetPoint;
		Ray ray = Camera.main.ScreenPointToRay(crosshairPosition);
		RaycastHit hit;
		// Aim at the first layer 9 or 11 collider under the crosshair; on a miss, aim at the point
		// maxDist along the ray.
		if (Physics.Raycast(ray, out hit, maxDist, hitboxMask))
			targetPoint = hit.point;        // Point of collision for a ray from center of screen
		else
			targetPoint = ray.origin + (ray.direction * maxDist);   // Far clipping plane miss

		// Spawn a rocket for each
		int rocketsToLaunch = 1;
		// SpreadShots replaces the single rocket with the augment value truncated to int.
		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.SpreadShots))
		{
			rocketsToLaunch = (int)clickLauncherRocketsWeaponAugment.GetModValue();
		}
		for (int i = 0; i < rocketsToLaunch; i++)
		{
			// Spawn a single rocket
			GameObject rocket = Instantiate(rocketPrefab);
			// Set spawn position to match gun
			rocket.transform.position = firespot.position;
			// Aim at the target postion
			rocket.transform.LookAt(targetPoint);
			// Apply damage
			double damage = Skills.GetClickDamage(false) * 10d;
			// Ten times non-critical click damage, set on every ProjectileDamager in the rocket's
			// hierarchy.
			ProjectileDamager[] projectileDamagers = rocket.GetComponentsInChildren<ProjectileDamager>();
			foreach (ProjectileDamager projectileDamager in projectileDamagers)
			{
				projectileDamager.damage = damage;
			}
			Rocket rocketScript = rocket.GetComponent<Rocket>();
			// Each rocket learns its index and the volley size, e.g. indices 0, 1 and 2 of 3.
			rocketScript.SetRocketIndex(i, rocketsToLaunch);
		}

	}

	protected override void Update()
	{
		// Safety
		if (!weaponIsActive || !isUnlocked) return;

		// Handle all clicker weapon logic
		base.Update();

		// Update visual meter
		float percent = (float)clicksProgress / (float)(clicksRequired - 1);
		// The divisor is clicksRequired - 1 because Shoot resets the count on reaching
		// clicksRequired, so the highest lasting count is one less. With 5 required, counts 0 to 4
		// give 0, 0.25 and so on up to 1.0. The color then eases toward that value at 4 units per
		// second.
		progressColor = Mathf.MoveTowards(progressColor, percent, Time.deltaTime * 4);
		material.color = colorGradient.Evaluate(progressColor);
	}
}

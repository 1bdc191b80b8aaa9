/*
 * The clicker weapon that is unlocked from Awake onward and fires hitscan bullets at the
 * crosshair. Each Shoot rolls a critical and computes click damage once. It then spawns a center
 * bullet, plus bullets fanned out to the sides under SpreadShots, and plays effects and updates
 * click statistics. SpawnBullet raycasts layers 9 and 11 and draws a tracer; ProcessHit damages
 * living BoxEnemy hits and may drop gold from time or weapon cubes.
 */
using UnityEngine;
using UnityEngine.Events;

public class ClickerPistol : ClickerWeapon
{
	// Events
	public class ClickerPistolEvent : UnityEvent { }
	/// <summary>
	/// Static and replaced with a fresh event in Awake, so listeners must subscribe after this
	/// Awake has run.
	/// </summary>
	public static ClickerPistolEvent onCriticalHit = null;

	// Parameters
	public Tracer tracerPrafab;
	public Transform firespot;
	public RectTransform validShootArea;
	public TweenColor pistolCriticalTween;
	public Animator pistolAnimator;
	AudioSource audioSource;
	public Stats stats;

	Stats.Stat totalClicks;
	Stats.Stat totalCriticalStrikes;

	float maxDist = 100;
	WeaponAugment spawnGoldChance;
	WeaponAugment spawnGoldValue;

	Vector2 lastTouchPosition = Vector2.zero;

	private int hitboxMask = (1 << 11) | (1 << 9);

	protected override string WeaponName() { return "Pistol"; }
	protected override HeroWeapons.WeaponType TargetWeaponType() { return HeroWeapons.WeaponType.Pistol; }
	protected override WeaponAugment.WeaponAugmentType IdleSpeedWeaponAugment() { return WeaponAugment.WeaponAugmentType.ClickPistolIdleSpeed; }
	protected override WeaponAugment.WeaponAugmentType AutoFireWeaponAugment() { return WeaponAugment.WeaponAugmentType.ClickPistolAutoFire; }

	protected override void Awake()
	{
		base.Awake();

		// Weapon Upgrades
		spawnGoldChance = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickPistolGoldSpawnChance);
		spawnGoldValue = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickPistolGoldSpawnValue);

		// Set properties
		isUnlocked = true;

		// Crit Event
		onCriticalHit = new ClickerPistolEvent();

		// Load stats
		totalClicks = stats.GetStat("Total Clicks");
		totalCriticalStrikes = stats.GetStat("Total Critical Strikes");

		// Load cache
		audioSource = GetComponent<AudioSource>();
	}

	// Use this for initialization
	void Start()
	{
		// Parent Class
		base.Start();

		// Unlock immediately after loading
		UnlockWeapon();

		heroes.onTargetChanged.AddListener(OnTargetChanged);
	}

	protected override void Update()
	{
		// Update base
		base.Update();

		// Trigger the webpage keyboard hack
		if (Application.platform == RuntimePlatform.WebGLPlayer && Input.GetMouseButtonDown(0))
		{
			// On WebGL, each left click focuses the page element with id saveCode through
			// ExternalEval.
			Application.ExternalEval("document.getElementById('saveCode').focus();");
		}
	}

	protected override void Shoot()
	{
		if (!weaponIsActive || !isUnlocked) return;

		// Handle all clicker weapon logic
		base.Shoot();

		audioSource.Play();

		// Get crit
		bool isCritical = Skills.GetIsCritical();

		// Get damage
		double damage = Skills.GetClickDamage(isCritical);

		// Spawn Bullet
		Ray ray = Camera.main.ScreenPointToRay(crosshairPosition);
		SpawnBullet(ray, isCritical, damage);

		// Handle Spread Shots
		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.SpreadShots))
		{
			Ray nextRay = ray;
			// The center bullet is already spawned, so only GetSpreadShotsProjectiles() - 1 extras
			// follow, all sharing the center ray's origin.
			for (int i = 0; i < Artifacts.GetSpreadShotsProjectiles() - 1; i++)
			{
				// Angles alternate sides and widen with every pair around the vertical axis: i =
				// 0, 1, 2, 3 gives -3, 3, -6, 6 degrees.
				int angle = (i / 2 + 1) * 3;
				angle *= (i % 2 == 0) ? -1 : 1;
				nextRay.direction = Quaternion.AngleAxis(angle, Vector3.up) * ray.direction;

				// Spawn extra bullets
				SpawnBullet(nextRay, isCritical, damage);
			}
		}

		// Play crit effect
		if (isCritical)
		{
			// Listener relay
			onCriticalHit.Invoke();

			// Visual pop
			pistolCriticalTween.Play();

			// Statistic tracking
			totalCriticalStrikes.value++;
		}

		// Play clicker animation
		pistolAnimator.SetTrigger("Shoot");

		// Statistic tracking
		totalClicks.value++;
	}

	void SpawnBullet(Ray ray, bool isCritical, double damage)
	{
		Tracer tracer = Instantiate(tracerPrafab);
		Vector3 targetPosition = Vector3.zero;

		// PunchThrough processes every collider on the ray and draws the tracer to full range;
		// otherwise only the nearest hit counts and the tracer stops at it.
		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.PunchThrough))
		{
			RaycastHit[] hits = Physics.RaycastAll(ray, maxDist, hitboxMask);
			foreach (RaycastHit hit in hits)
			{
				ProcessHit(hit, isCritical, damage, tracer);
			}
			targetPosition = ray.origin + (ray.direction * maxDist);
		}
		else
		{
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit, maxDist, hitboxMask))
			{
				targetPosition = ProcessHit(hit, isCritical, damage, tracer);
			}
			else
			{
				targetPosition = ray.origin + (ray.direction * maxDist);
			}
		}

		// Spawn tracer
		if (isCritical)
			tracer.SetCriticalTracer();
		tracer.Shoot(firespot.position, targetPosition);
	}

	Vector3 ProcessHit(RaycastHit hit, bool isCritical, double damage, Tracer tracer)
	{
		BoxEnemy boxEnemy = hit.collider.GetComponent<BoxEnemy>();
		if (boxEnemy != null && boxEnemy.IsAlive())
		{
			VirtualPS.Sparks(hit.point, HeroWeapons.WeaponType.Pistol, VirtualPS.SparkType.small, 0);

			boxEnemy.ApplyClickDamage(damage, HeroWeapons.WeaponType.Pistol);

			if (boxEnemy.enemyType == BoxEnemy.EnemyType.TimeCube || boxEnemy.enemyType == BoxEnemy.EnemyType.WeaponCube)
			{
				// Both augment values are percentages: a mod value of 25 becomes 0.25, so
				// Random.value falls below it 25% of the time; level 0 skips the roll entirely.
				if (spawnGoldChance.GetLevel() > 0 && Random.value < spawnGoldChance.GetModValue() * .01)
					boxEnemy.SpawnHitGold(spawnGoldValue.GetModValue() * 0.01);
			}
		}
		else if (hit.collider.gameObject.name == "RainbowBall")
			hit.collider.transform.parent.GetComponent<RainbowBall>().OnRainbowBallClicked();

		// Returned even when the collider was neither an enemy nor a RainbowBall, so the tracer
		// still ends on whatever was hit.
		return hit.point;
	}
}

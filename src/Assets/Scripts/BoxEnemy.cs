/*
 * A destructible enemy cube that scales incoming damage by artifact bonuses, tracks its health,
 * and on death pays out gold, time cubes or weapon cubes depending on its type. SetMaxHP sets
 * health, colour and shader for the type; until it runs, the cube has 100 health. ApplyClickDamage
 * applies targeting and colour factors, then hands off to ApplyDamage, which handles death,
 * effects and destruction. Weapons mark the cube as targeted through a bitmask.
 */
using UnityEngine;

public class BoxEnemy : MonoBehaviour
{
	public Color[] enemyColors;
	public GameObject goldPrefab;
	public GameObject timeCubePrefab;
	public GameObject weaponCubePrefab;
	public Shader rainbowShader;
	public Shader timeCubeShader;
	public EnemyType enemyType;
	public Texture2D weaponCubeTex;
	
	GeometryHealth geometryHealth;
	double maxHealth = 100;
	double health = 100;
	public OnDeathHandler OnDeath;
	public int targetCount;
	/// <summary>
	/// One bit per HeroWeapons.WeaponType, set while that weapon targets this cube.
	/// </summary>
	private int targetMask;
	TweenColor tweenColor;
	private float nextAllowdFlashTime;
	public int timeCubeCount;
	public int weaponCubeCount;

	public enum EnemyType
	{
		Red,
		White,
		Yellow,
		Rainbow,
		TimeCube,
		WeaponCube
	}
	
	public delegate void OnDeathHandler(BoxEnemy target);
	
	void Awake()
	{
		geometryHealth = GetComponent<GeometryHealth>();
		tweenColor = GetComponent<TweenColor>();
	}

	void Start ()
	{
		Refresh();
	}

	public void AddTargedted(HeroWeapons.WeaponType weponType)
	{
		targetMask |= (1 << (int)weponType);
	}

	public void RemoveTargedted(HeroWeapons.WeaponType weponType)
	{
		targetMask &= ~(1 << (int)weponType);
	}

	public bool IsAlive()
	{
		return health > 0;
	}

	public void ApplyClickDamage(double damage, HeroWeapons.WeaponType weaponType)
	{
		if (!IsAlive())
			return;

		// The general targeted bonus applies if any weapon targets the cube. Each per-weapon bonus
		// applies only when it exceeds 1 and that weapon's bit is set. With a targeted factor of
		// 1.5 and a pistol factor of 2, 10 damage on a pistol-targeted cube becomes 30 before the
		// colour factor.
		if (targetMask > 0)
			damage *= Artifacts.GetTargetedMultiplier();
		if (Artifacts.GetTargetedMultiplierPistol() > 1f && (targetMask & (1 << (int)HeroWeapons.WeaponType.Pistol)) > 0)
			damage *= Artifacts.GetTargetedMultiplierPistol();
		if (Artifacts.GetTargetedMultiplierFlak() > 1f && (targetMask & (1 << (int)HeroWeapons.WeaponType.FlakCannon)) > 0)
			damage *= Artifacts.GetTargetedMultiplierFlak();
		if (Artifacts.GetTargetedMultiplierSpread() > 1f && (targetMask & (1 << (int)HeroWeapons.WeaponType.SpreadRifle)) > 0)
			damage *= Artifacts.GetTargetedMultiplierSpread();
		if (Artifacts.GetTargetedMultiplierRocket() > 1f && (targetMask & (1 << (int)HeroWeapons.WeaponType.RocketLauncher)) > 0)
			damage *= Artifacts.GetTargetedMultiplierRocket();
		if (Artifacts.GetTargetedMultiplierParticle() > 1f && (targetMask & (1 << (int)HeroWeapons.WeaponType.ParticleBall)) > 0)
			damage *= Artifacts.GetTargetedMultiplierParticle();

		// Rainbow cubes share the red click factor; TimeCube and WeaponCube get no colour factor.
		switch (enemyType)
		{
			case EnemyType.Red:
			case EnemyType.Rainbow:
				damage *= Artifacts.GetClickMultiplierRed();
				break;
			case EnemyType.White:
				damage *= Artifacts.GetClickMultiplierWhite();
				break;
			case EnemyType.Yellow:
				damage *= Artifacts.GetClickMultiplierYellow();
				break;
		}

		ApplyDamage(damage, weaponType);
	}

	public void ApplyDamage(double damage, HeroWeapons.WeaponType weaponType)
	{
		if (!IsAlive())
			return;
		
		health -= damage;

		if (health <= 0)
		{
			// Listeners run before Destroy, while the cube still exists. Health is already at or
			// below zero, so IsAlive is false and any later hit is ignored.
			if (OnDeath != null)
				OnDeath.Invoke(this);

			SpawnGold();
			VirtualPS.SmallExplosion(transform.position);
			// The overkill ratio sizes the sparks: a 100-health cube left at -50 gives a scale of
			// 0.5.
			float sparkScale = -1 * (float)(health / maxHealth);
			VirtualPS.Sparks(transform.position, weaponType, VirtualPS.SparkType.large, sparkScale);
			Destroy(gameObject);
		}
		else
		{
			Refresh();
		}
	}

	/// <summary>
	/// The base payout is a fifteenth of max health, scaled by GoldRush while it is active and by
	/// the hero, global and per-type gold find factors. For example, 300 max health gives 20 before
	/// scaling.
	/// </summary>
	void SpawnGold()
	{
		// calculate total gold per kill
		double totalGold = (maxHealth / 15d);

		// if GoldRush ability is active, apply increase in gold
		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.GoldRush))
			totalGold *= Artifacts.GetGoldRushMultiplier();
		
		totalGold *= Heroes.GetGoldFindMultiplier();
		totalGold *= Artifacts.GetGoldFindMultiplier();
		totalGold *= Artifacts.GetGoldFindMultiplier(enemyType);

		// Yellow cubes drop ten pieces, each worth ten times the total, so a total of 20 pays 10 ×
		// 200 = 2000.
		if (enemyType == EnemyType.Yellow)
		{
			//10 golds!
			for (int i = 0; i < 10; ++i)
			{
				GameObject go = (GameObject)Instantiate(goldPrefab, transform.position, transform.rotation);
				go.transform.rotation = Quaternion.LookRotation(Random.onUnitSphere);
				Gold gold = go.GetComponent<Gold>();
				gold.goldValue = System.Math.Ceiling(totalGold * 10);
			}
		}
		else if (enemyType == EnemyType.TimeCube)
		{
			//times up to many cubes for diamond enemys
			for (int i = 0; i < timeCubeCount; ++i)
			{
				// Cube drops ignore the gold total. Each cube is worth 1 and is aimed at the
				// camera, then turned 10% toward a random direction.
				GameObject go = (GameObject)Instantiate(timeCubePrefab, transform.position, transform.rotation);
				go.transform.LookAt(Camera.main.transform);
				go.transform.rotation = Quaternion.Slerp(go.transform.rotation, Quaternion.LookRotation(Random.onUnitSphere), 0.1f);
				TimeCube timeCube = go.GetComponent<TimeCube>();
				timeCube.timeCubeValue = 1;
			}
		}
		else if (enemyType == EnemyType.WeaponCube)
		{
			for (int i = 0; i < weaponCubeCount; ++i)
			{
				GameObject go = (GameObject)Instantiate(weaponCubePrefab, transform.position, transform.rotation);
				go.transform.LookAt(Camera.main.transform);
				go.transform.rotation = Quaternion.Slerp(go.transform.rotation, Quaternion.LookRotation(Random.onUnitSphere), 0.1f);
				WeaponCube weaponCube = go.GetComponent<WeaponCube>();
				weaponCube.weaponCubeValue = 1;
			}
		}
		else
		{
			GameObject go = (GameObject)Instantiate(goldPrefab, transform.position, transform.rotation);
			go.transform.rotation = Quaternion.LookRotation(Random.onUnitSphere);
			Gold gold = go.GetComponent<Gold>();
			gold.goldValue = System.Math.Ceiling(totalGold);
		}
	}

	/// <summary>
	/// Pays gold for a hit rather than a kill: percentOfHealth scales the kill formula, so 0.3 of a
	/// 100-health cube gives 2 before multipliers, rounded up after them. The piece spawns half a
	/// unit to the cube's left and heads left with a 5% random turn.
	/// </summary>
	public void SpawnHitGold(double percentOfHealth)
	{
		// calculate total gold per kill
		double totalGold = (maxHealth / 15d) * percentOfHealth;

		// if GoldRush ability is active, apply increase in gold
		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.GoldRush))
			totalGold *= Artifacts.GetGoldRushMultiplier();
		
		totalGold *= Heroes.GetGoldFindMultiplier();
		totalGold *= Artifacts.GetGoldFindMultiplier();
		totalGold *= Artifacts.GetGoldFindMultiplier(enemyType);

		GameObject go = (GameObject)Instantiate(goldPrefab, transform.position - transform.right * 0.5f, transform.rotation);
		go.transform.LookAt(transform.position - transform.right);
		go.transform.rotation = Quaternion.Slerp(go.transform.rotation, Random.rotation, 0.05f);
		Gold gold = go.GetComponent<Gold>();
		gold.goldValue = System.Math.Ceiling(totalGold);
		gold.SetTimeBeforeCollection(0.5f);
		gold.SetFloatAwaySpeed(4f);
	}

	void Refresh()
	{
		geometryHealth.SetHealthNormalized((float)(health / maxHealth));
	}

	/// <summary>
	/// Resets health to full at the new maximum. The type indexes enemyColors, so the array needs
	/// an entry for each type used. Reading Renderer.material gives this cube its own material copy
	/// before the shader swap.
	/// </summary>
	public void SetMaxHP(double enemyHP, EnemyType enemyType)
	{
		maxHealth = enemyHP;
		health = enemyHP;
		this.enemyType = enemyType;
		geometryHealth.bodyColor = enemyColors[(int)enemyType];
		geometryHealth.SetupBodyColor();
		if (enemyType == EnemyType.Rainbow)
		{
			GetComponent<Renderer>().material.shader = rainbowShader;
		}
		else if (enemyType == EnemyType.TimeCube)
		{
			GetComponent<Renderer>().material.shader = timeCubeShader;
		}
		else if (enemyType == EnemyType.WeaponCube)
		{
			GetComponent<Renderer>().material.shader = timeCubeShader;
			GetComponent<Renderer>().material.mainTexture = weaponCubeTex;
		}
	}

	public double GetHP()
	{
		return health;
	}

	public void Outline(Color c)
	{
		tweenColor.startColor = c;
		tweenColor.endColor = c;
		tweenColor.duration = 0;
		tweenColor.Play();
	}

	public void FlashOutline(Color c)
	{
		// Flashes are limited to one per 0.2 seconds. Only startColor changes, so endColor keeps
		// the value last set by Outline.
		if (nextAllowdFlashTime > Time.time)
			return;

		nextAllowdFlashTime = Time.time + 0.2f;

		tweenColor.startColor = c;
		tweenColor.duration = 0.2f;
		tweenColor.Play();
	}
}

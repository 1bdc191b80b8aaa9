/*
 * Keeps one Artifact per ArtifactType, indexed by the enum value, and turns their mod values into
 * cached multipliers, chances and counts that the rest of the game reads through static getters.
 * Awake builds the array, starts each artifact, subscribes to its change event, and then calls
 * Recalculate so every getter is valid before any save is loaded. An artifact change, a respec or
 * a JSON load runs Recalculate again. On a change, the static onArtifactChanged event fires
 * afterwards, so listeners read the new values. The static getters all go through the instance set
 * in Awake and need it to have run first.
 */
using UnityEngine;

public class Artifacts : MonoBehaviour 
{
	private Artifact[] artifacts;

	// hold the enemy gold multipliers for easy access
	private double[] enemyGoldFindMultiplier = new double[4];

	/// <summary>
	/// Filled from artifact mod values by Recalculate. Percentage mods are stored as factors or
	/// fractions, e.g. a gold find mod of 25 becomes 1.25.
	/// </summary>
	private double goldFindMultiplier;
	private int rainbowBallGoldMinutes;
	private int startWave;
	private float timeCubeChance;
	private float timeCubeMultiplier;
	private float bossTime;
	private int enemyKillsNeededToAdvance;
	private int convertYellowToWhite;
	private int convertWhiteToRed;
	private int convertRedToRainbow;
	private int convertWhiteToRainbow;
	private int convertYellowToRainbow;
	private double targetedMultiplier;
	private double targetedMultiplierPistol;
	private double targetedMultiplierFlak;
	private double targetedMultiplierSpread;
	private double targetedMultiplierRocket;
	private double targetedMultiplierParticle;
	private double clickMultiplierRed;
	private double clickMultiplierWhite;
	private double clickMultiplierYellow;
	private float criticalStrikeChance;
	private double additionalCriticalMultiplier;
	private int abilityDurationAddSeconds;
	private float abilityRechargeMod;
	private int spreadShotsProjectiles;
	private float rapidFireDelay;
	private double teamWorkDPSMultiplier;
	private double additionalOverchargedMultiplier;
	private float additionalAugmentedAim;
	private double explosiveShotsMultiplier;
	private double dimensionShiftMultiplier;
	private double goldRushMultiplier;
	private double teamDPSMultiplier;
	private double pistolMultiplier;
	private double flakMultiplier;
	private double spreadMultiplier;
	private double rocketMultiplier;
	private double particleMultiplier;
	private float rocketSplashDistance;
	private bool flakNeverMisses;
	private bool spreadNeverMisses;
	private double particleColliderMultiplier;
	private float rainbowEnemyChance;
	private double startingGold;
	private int rapidFireBulletsPerSecond;
	private double clickDamageMultiplier;

	//need an artifact changed event
	public static ArtifactsEvent onArtifactChanged;

	/// <summary>
	/// Set by Awake; the last Artifacts component to wake replaces any earlier one.
	/// </summary>
	private static Artifacts instance = null;

	private void Awake()
	{
		instance = this;

        // Total must be the last ArtifactType value so the array has one slot per type and the
        // casts in GetArtifact and Recalculate stay in range.
        artifacts = new Artifact[(int)Artifact.ArtifactType.Total];
        for (int i = 0; i < artifacts.Length; ++i)
        {
            artifacts[i] = new Artifact((Artifact.ArtifactType)(i));
        }

        for (int i = 0; i < artifacts.Length; ++i)
        {
            artifacts[i].Start();
            artifacts[i].onArtifactChanged.AddListener(OnArtifactChanged);
        }

		// The static event is recreated on each Awake, so listeners have to subscribe after this
		// component wakes.
		onArtifactChanged = new ArtifactsEvent();
		
		// Fills the cached values from the artifacts' initial state so getters return usable
		// numbers before FromJson runs.
		Recalculate();
	}

	public static Artifact GetArtifact(Artifact.ArtifactType artifactType)
	{
		return instance.artifacts[(int)artifactType];
	}

	public static double GetGoldFindMultiplier()
	{
		return instance.goldFindMultiplier;
	}

	public static double GetGoldFindMultiplier(BoxEnemy.EnemyType enemyType)
	{
		// TimeCube and WeaponCube come after the four slots (Red, White, Yellow, Rainbow), so
		// their gold is left unscaled by returning 1.
		if ((int)enemyType >= instance.enemyGoldFindMultiplier.Length)
			return 1;

		return instance.enemyGoldFindMultiplier[(int)enemyType];
	}

	public static int GetRainbowBallGoldMinutes()
	{
		return instance.rainbowBallGoldMinutes;
	}

	public static int GetStartWave()
	{
		return instance.startWave;
	}

	public static float GetTimeCubeChance()
	{
		return instance.timeCubeChance;
	}

	public static float GetTimeCubeMultiplier()
	{
		return instance.timeCubeMultiplier;
	}

	public static float GetBossTime()
	{
		return instance.bossTime;
	}

	public static int GetEnemyKillsNeededToAdvance()
	{
		return instance.enemyKillsNeededToAdvance;
	}

	public static int GetConvertYellowToWhite()
	{
		return instance.convertYellowToWhite;
	}

	public static int GetConvertWhiteToRed()
	{
		return instance.convertWhiteToRed;
	}

	public static int GetCovertRedToRainbow()
	{
		return instance.convertRedToRainbow;
	}

	public static int GetCovertWhiteToRainbow()
	{
		return instance.convertWhiteToRainbow;
	}

	public static int GetCovertYellowToRainbow()
	{
		return instance.convertYellowToRainbow;
	}

	public static double GetTargetedMultiplier()
	{
		return instance.targetedMultiplier;
	}

	public static double GetTargetedMultiplierPistol()
	{
		return instance.targetedMultiplierPistol;
	}

	public static double GetTargetedMultiplierFlak()
	{
		return instance.targetedMultiplierFlak;
	}

	public static double GetTargetedMultiplierSpread()
	{
		return instance.targetedMultiplierSpread;
	}

	public static double GetTargetedMultiplierRocket()
	{
		return instance.targetedMultiplierRocket;
	}

	public static double GetTargetedMultiplierParticle()
	{
		return instance.targetedMultiplierParticle;
	}

	public static double GetClickMultiplierRed()
	{
		return instance.clickMultiplierRed;
	}

	public static double GetClickMultiplierWhite()
	{
		return instance.clickMultiplierWhite;
	}

	public static double GetClickMultiplierYellow()
	{
		return instance.clickMultiplierYellow;
	}

	public static float GetAdditionalCriticalChance()
	{
		return instance.criticalStrikeChance;
	}

	public static double GetAdditionalCriticalMultiplier()
	{
		return instance.additionalCriticalMultiplier;
	}

	public static int GetAbilityDurationAddSeconds()
	{
		return instance.abilityDurationAddSeconds;
	}

	public static float GetAbilityRechargeMod()
	{
		return instance.abilityRechargeMod;
	}

	public static int GetSpreadShotsProjectiles()
	{
		return instance.spreadShotsProjectiles;
	}

	public static float GetRapidFireDelay()
	{
		return instance.rapidFireDelay;
	}

	public static int GetRapidFireBulletsPerSecond()
	{
		return instance.rapidFireBulletsPerSecond;
	}
	
	public static double GetTeamWorkDPSMultiplier()
	{
		return instance.teamWorkDPSMultiplier;
	}
	
	public static double GetAdditionalOverchargedMultiplier()
	{
		return instance.additionalOverchargedMultiplier;
	}
	
	public static float GetAdditionalAugmentedAim()
	{
		return instance.additionalAugmentedAim;
	}
	
	public static double GetExplosiveShotsMultiplier()
	{
		return instance.explosiveShotsMultiplier;
	}
	
	public static double GetDimensionShiftMultiplier()
	{
		return instance.dimensionShiftMultiplier;
	}
	
	public static double GetGoldRushMultiplier()
	{
		return instance.goldRushMultiplier;
	}

	public static double GetTeamDPSMultiplier()
	{
		return instance.teamDPSMultiplier;
	}

	public static double GetPistolMultiplier()
	{
		return instance.pistolMultiplier;
	}
	
	public static double GetFlakMultiplier()
	{
		return instance.flakMultiplier;
	}
	
	public static double GetSpreadMultiplier()
	{
		return instance.spreadMultiplier;
	}
	
	public static double GetRocketMultiplier()
	{
		return instance.rocketMultiplier;
	}
	
	public static double GetParticleMultiplier()
	{
		return instance.particleMultiplier;
	}

	public static float GetRocketSpashDistance()
	{
		return instance.rocketSplashDistance;
	}

	public static bool FlakNeverMisses()
	{
		return instance.flakNeverMisses;
	}

	public static bool SpreadNeverMisses()
	{
		return instance.spreadNeverMisses;
	}

	public static double GetParticleColliderMultiplier()
	{
		return instance.particleColliderMultiplier;
	}

	/// <summary>
	/// Returns seconds until the next rainbow ball: a random delay of 5 to 10 minutes whose upper
	/// bound shrinks with the RainbowBallChance mod. A mod of 40 gives a range of 5 to 8 minutes,
	/// so 300 to 480 seconds. A mod of 100 or more puts the upper bound at or below 5, and the Max
	/// below then keeps the result at 300 seconds.
	/// </summary>
	public static float GetTimeUntilNextRainbowBall()
	{
		float percentIncrease = (float)instance.artifacts[(int)Artifact.ArtifactType.RainbowBallChance].GetModValue() / 100;

		float delayMinutes = UnityEngine.Random.Range(5, 10 - (5 * percentIncrease));

		//minimum of 5 minutes no matter what
		delayMinutes = Mathf.Max(delayMinutes, 5);

		return 60 * delayMinutes;
	}

	public static float GetRainbowEnemyChance()
	{
		return instance.rainbowEnemyChance;
	}

	public static double GetStartingGold()
	{
		return instance.startingGold;
	}

	public static double GetClickDamageMultiplier()
	{
		return instance.clickDamageMultiplier;
	}

	/// <summary>
	/// Resets every artifact, recalculates the cached values once all are reset, and then passes
	/// the respec on to NewGamePlus.
	/// </summary>
	public static void Respec()
	{
		foreach (Artifact a in instance.artifacts)
			a.Respec();

		instance.Recalculate();
		NewGamePlus.Respec();
	}

	/// <summary>
	/// Recalculate runs before the event fires so listeners see the updated multipliers.
	/// </summary>
	private void OnArtifactChanged()
	{
		Recalculate();

		onArtifactChanged.Invoke();
	}

	/// <summary>
	/// Reads every artifact's mod value and converts it to the form its getter returns. Percentage
	/// bonuses become factors as (100 + mod) / 100, chances become fractions as mod / 100, and the
	/// remaining values are stored as given or cast to int.
	/// </summary>
	private void Recalculate()
	{
		goldFindMultiplier = (100 + artifacts[(int)Artifact.ArtifactType.GoldFind].GetModValue()) / 100;
		// Per-enemy gold mods are stored as given, not offset by 100, so they act as direct
		// factors in BoxEnemy gold payouts.
		enemyGoldFindMultiplier[(int)BoxEnemy.EnemyType.Red] = artifacts[(int)Artifact.ArtifactType.GoldFindRed].GetModValue();
		enemyGoldFindMultiplier[(int)BoxEnemy.EnemyType.White] = artifacts[(int)Artifact.ArtifactType.GoldFindWhite].GetModValue();
		enemyGoldFindMultiplier[(int)BoxEnemy.EnemyType.Yellow] = artifacts[(int)Artifact.ArtifactType.GoldFindYellow].GetModValue();
		enemyGoldFindMultiplier[(int)BoxEnemy.EnemyType.Rainbow] = artifacts[(int)Artifact.ArtifactType.GoldFindRainbowBlock].GetModValue();
		rainbowBallGoldMinutes = (int)artifacts[(int)Artifact.ArtifactType.RainbowBallGoldMinutes].GetModValue();
		startWave = (int)artifacts[(int)Artifact.ArtifactType.StartWave].GetModValue();
		timeCubeChance = (float)artifacts[(int)Artifact.ArtifactType.TimeCubeChance].GetModValue() / 100;
		// A time cube find mod of 50 gives a factor of 1.5.
		timeCubeMultiplier = (100 + (float)artifacts[(int)Artifact.ArtifactType.TimeCubeFind].GetModValue()) / 100;
		bossTime = (float)artifacts[(int)Artifact.ArtifactType.BossTimer].GetModValue();
		enemyKillsNeededToAdvance = (int)artifacts[(int)Artifact.ArtifactType.EnemiesToAdvance].GetModValue();
		convertYellowToWhite = (int)artifacts[(int)Artifact.ArtifactType.ConvertYellowToWhite].GetModValue();
		convertWhiteToRed = (int)artifacts[(int)Artifact.ArtifactType.ConvertWhiteToRed].GetModValue();
		convertRedToRainbow = (int)artifacts[(int)Artifact.ArtifactType.RainbowConvertRed].GetModValue();
		convertWhiteToRainbow = (int)artifacts[(int)Artifact.ArtifactType.RainbowConvertWhite].GetModValue();
		convertYellowToRainbow = (int)artifacts[(int)Artifact.ArtifactType.RainbowConvertYellow].GetModValue();
		// Only the overall targeted bonus is a percentage. The per-weapon values below are raw
		// factors, which BoxEnemy applies only when they are above 1.
		targetedMultiplier = (100 + artifacts[(int)Artifact.ArtifactType.DamageTargeted].GetModValue()) / 100;
		targetedMultiplierPistol = artifacts[(int)Artifact.ArtifactType.DamageTargetedPulsePistol].GetModValue();
		targetedMultiplierFlak = artifacts[(int)Artifact.ArtifactType.DamageTargetedFlakCannon].GetModValue();
		targetedMultiplierSpread = artifacts[(int)Artifact.ArtifactType.DamageTargetedSpreadRifle].GetModValue();
		targetedMultiplierRocket = artifacts[(int)Artifact.ArtifactType.DamageTargetedRocketLauncher].GetModValue();
		targetedMultiplierParticle = artifacts[(int)Artifact.ArtifactType.DamageTargetedParticleBall].GetModValue();
		clickMultiplierRed = artifacts[(int)Artifact.ArtifactType.ClickDamageRed].GetModValue();
		clickMultiplierWhite = artifacts[(int)Artifact.ArtifactType.ClickDamageWhite].GetModValue();
		clickMultiplierYellow = artifacts[(int)Artifact.ArtifactType.ClickDamageYellow].GetModValue();
		criticalStrikeChance = (float)artifacts[(int)Artifact.ArtifactType.CriticalStrikeChance].GetModValue() / 100;
		// Stored as the amount added to the base critical multiplier: a mod of 3 gives 2.
		additionalCriticalMultiplier = artifacts[(int)Artifact.ArtifactType.CriticalStrikeMultiplier].GetModValue() - 1;
		// The two duration artifacts add up, in seconds.
		abilityDurationAddSeconds = (int)artifacts[(int)Artifact.ArtifactType.AbilityDuration_1].GetModValue() + (int)artifacts[(int)Artifact.ArtifactType.AbilityDuration_2].GetModValue();
		// Both cooldown mods are subtracted as percentages from 100: mods of 10 and 15 give a
		// recharge factor of 0.75.
		abilityRechargeMod = (float)(100 - artifacts[(int)Artifact.ArtifactType.AbilityCooldown_1].GetModValue() - artifacts[(int)Artifact.ArtifactType.AbilityCooldown_2].GetModValue()) / 100;
		spreadShotsProjectiles = (int)artifacts[(int)Artifact.ArtifactType.SpreadShots].GetModValue();
		// The rapid fire mod is a rate in bullets per second, and the delay is its inverse: a mod
		// of 4 gives 0.25 seconds between shots. The same mod is also kept as an int below.
		rapidFireDelay = 1 / (float)artifacts[(int)Artifact.ArtifactType.RapidFire].GetModValue();
		rapidFireBulletsPerSecond = (int)artifacts[(int)Artifact.ArtifactType.RapidFire].GetModValue();
		teamWorkDPSMultiplier = artifacts[(int)Artifact.ArtifactType.TeamWork].GetModValue();
		additionalOverchargedMultiplier = artifacts[(int)Artifact.ArtifactType.Overcharge].GetModValue();
		additionalAugmentedAim = (float)artifacts[(int)Artifact.ArtifactType.AugmentedAim].GetModValue();
		explosiveShotsMultiplier = artifacts[(int)Artifact.ArtifactType.ExplosiveShot].GetModValue();
		dimensionShiftMultiplier = (100 + artifacts[(int)Artifact.ArtifactType.DimensionShift].GetModValue()) / 100;
		goldRushMultiplier = artifacts[(int)Artifact.ArtifactType.GoldRush].GetModValue();
		teamDPSMultiplier = artifacts[(int)Artifact.ArtifactType.TeamDPS].GetModValue();
		pistolMultiplier = artifacts[(int)Artifact.ArtifactType.PulsePistolDPS].GetModValue();
		flakMultiplier = artifacts[(int)Artifact.ArtifactType.FlakCannonDPS].GetModValue();
		spreadMultiplier = artifacts[(int)Artifact.ArtifactType.SpreadRifleDPS].GetModValue();
		rocketMultiplier = artifacts[(int)Artifact.ArtifactType.RocketLauncherDPS].GetModValue();
		particleMultiplier = artifacts[(int)Artifact.ArtifactType.ParticleBallDPS].GetModValue();
		// Any non-zero mod widens the splash distance from 1.1 to 3.
		rocketSplashDistance = artifacts[(int)Artifact.ArtifactType.RocketSplashDiagonal].GetModValue() == 0 ? 1.1f : 3f;
		// The never-miss artifacts act as flags: any non-zero mod turns them on.
		flakNeverMisses = artifacts[(int)Artifact.ArtifactType.NeverMissFlak].GetModValue() != 0;
		spreadNeverMisses = artifacts[(int)Artifact.ArtifactType.NeverMissSpread].GetModValue() != 0;
		particleColliderMultiplier = artifacts[(int)Artifact.ArtifactType.ParticleCollider].GetModValue();
		rainbowEnemyChance = (float)artifacts[(int)Artifact.ArtifactType.RainbowEnemyChance].GetModValue() / 100;
		startingGold = artifacts[(int)Artifact.ArtifactType.StartingGold].GetModValue();
		clickDamageMultiplier = artifacts[(int)Artifact.ArtifactType.ClickDamage].GetModValue();
	}

	/// <summary>
	/// Sums the cost of every upgrade already bought, level by level, across all artifacts. Each
	/// level is capped at the artifact's max level, so levels above it add nothing. For an artifact
	/// at level 3, this adds GetNewUpgradeCost(0), (1) and (2).
	/// </summary>
	public static ulong GetTotalSpentTimeCubes()
	{
		ulong total = 0;
		
		foreach (Artifact a in instance.artifacts)
		{
			for (uint i = 0; i < a.GetLevel() && i < a.GetMaxLevel(); ++i)
				total += a.GetNewUpgradeCost(i);
		}

		return total;
	}
	
	/// <summary>
	/// Saves the artifacts as an array under the key "Artifacts", in ArtifactType order, which
	/// FromJson relies on.
	/// </summary>
	public JSONObject ToJson()
	{
		JSONObject obj = new JSONObject();
		JSONObject arts = new JSONObject(JSONObject.Type.ARRAY);
		obj.AddField("Artifacts", arts);

		for (int i = 0; i < artifacts.Length; ++i)
        {
            arts.Add(artifacts[i].ToJson());
        }

		return obj;
	}
	
	/// <summary>
	/// Restores artifacts by array position, so entry i must belong to ArtifactType i; without the
	/// key, nothing changes. If fewer entries are saved than artifacts exist, the rest keep their
	/// current state. Recalculate runs afterwards because the cached values would otherwise be
	/// stale.
	/// </summary>
	public void FromJson(JSONObject json)
	{
		if (!json.HasField("Artifacts"))
			return;

        JSONObject arts = json["Artifacts"];
        for (int i = 0; i < arts.Count; ++i)
        {
            artifacts[i].FromJson(arts[i]);
        }

		Recalculate();
    }

	/// <summary>
	/// Parameterless event raised after the cached values are recalculated for an artifact change.
	/// </summary>
	public class ArtifactsEvent : UnityEngine.Events.UnityEvent { }
}

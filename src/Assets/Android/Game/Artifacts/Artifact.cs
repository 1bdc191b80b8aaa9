/*
 * Holds one artifact's upgrade state, its level and whether it is still locked, while a static
 * table filled once by the static constructor and indexed by ArtifactType supplies each type's
 * cost curve, effect value, level cap and prerequisites. Start must run once every artifact it
 * requires can be fetched from Artifacts, since it subscribes to their onArtifactChanged events. A
 * prerequisite's change re-checks this artifact's lock, and unlocking or buying raises this
 * artifact's own event, so unlocks cascade down prerequisite chains. Purchases are priced by
 * GetNewUpgradeCost and paid in time cubes through NewGamePlus; ToJson and FromJson persist only
 * the type and level.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;

public class Artifact
{
	/// <summary>
	/// Each member's integer is both its slot in dataList and the number written by ToJson, so
	/// inserting or reordering members shifts table entries and changes what saved data loads as;
	/// Total must stay last because it sizes the table.
	/// </summary>
	public enum ArtifactType
	{
		Unknown,
		GoldFind,
		GoldFindRed,
		GoldFindWhite,
		GoldFindYellow,
		StartWave,
		TimeCubeChance,
		TimeCubeFind,
		BossTimer,
		EnemiesToAdvance,
		GoldFindRainbowBlock,
		RainbowBallGoldMinutes,
		RainbowBallChance,
		RainbowConvertRed,
		RainbowEnemyChance,
		RainbowConvertWhite,
		RainbowConvertYellow,
		DamageTargeted,
		DamageTargetedParticleBall,
		DamageTargetedRocketLauncher,
		DamageTargetedSpreadRifle,
		DamageTargetedFlakCannon,
		DamageTargetedPulsePistol,
		ClickDamageRed,
		ClickDamageWhite,
		ClickDamageYellow,
		ClickDamage,
		CriticalStrikeChance,
		CriticalStrikeMultiplier,
		AbilityDuration_1,
		AbilityDuration_2,
		AbilityCooldown_1,
		AbilityCooldown_2,
		SpreadShots,
		RapidFire,
		TeamWork,
		Overcharge,
		AugmentedAim,
		ExplosiveShot,
		DimensionShift,
		GoldRush,
		TeamDPS,
		PulsePistolDPS,
		FlakCannonDPS,
		SpreadRifleDPS,
		RocketLauncherDPS,
		ParticleBallDPS,
		RocketSplashDiagonal,
		NeverMissFlak,
		NeverMissSpread,
		ConvertWhiteToRed,
		ConvertYellowToWhite,
		ParticleCollider,
		StartingGold,
		Total,
	}
	ArtifactType artifactType;

	/// <summary>
	/// Both use the anti-cheat library's obscured types and are cast to plain values where read. An
	/// artifact starts locked at level 0.
	/// </summary>
	ObscuredUInt level = 0u;
	ObscuredBool isLocked = true;

	public class ArtifactEvent : UnityEvent { }
	/// <summary>
	/// Raised after a purchase, a removal, a load and on the call that unlocks this artifact;
	/// artifacts listing this one in requires subscribe to it in their Start.
	/// </summary>
	public ArtifactEvent onArtifactChanged = new ArtifactEvent();

	public Artifact(ArtifactType artifactType)
	{
		this.artifactType = artifactType;
	}

	/// <summary>
	/// Tuning for one artifact type: the cost curve (baseCost, multiplier, exponent, scale and
	/// optional bend), the cap, the linear effect value, prerequisite types and optional delegates
	/// that replace the value or its display.
	/// </summary>
	public class Data
	{
		public uint bendStartLevel;
		public ulong bendEndCost;
		public double baseCost;
		public double upgradeMultiplier;
		public double upgradeExponent;
		public double upgradeExponentScale;
		public uint maxLevel;
		public double baseValue;
		public double incValue;
		public ArtifactType[] requires;

		public delegate double CustomModValue(Data data, uint level);
		public CustomModValue customModValue;

		public delegate string CustomEffectString(double value);
		public CustomEffectString customEffectString;

		public Data(double baseCost, uint maxLevel, double baseValue, double incValue, ArtifactType[] requires)
		{
			this.baseCost = baseCost;
			this.maxLevel = maxLevel;
			this.baseValue = baseValue;
			this.incValue = incValue;
			this.requires = requires;

			customModValue = null;
			customEffectString = null;

			// With upgradeExponent 0 the cost grows geometrically by upgradeMultiplier per level;
			// entries that want the power curve set the exponent afterwards.
			upgradeMultiplier = 5;
			upgradeExponent = 0;
			upgradeExponentScale = 1;

			// A bendStartLevel of 0 turns the bend off, so bendEndCost only matters after SetBend.
			bendStartLevel = 0;
			bendEndCost = 100000;
		}
		/// <summary>
		/// Above bendStartLevel, GetNewUpgradeCost leaves the normal curve and rises linearly to
		/// bendEndCost.
		/// </summary>
		public void SetBend(uint bendStartLevel, ulong bendEndCost)
		{
			this.bendStartLevel = bendStartLevel;
			this.bendEndCost = bendEndCost;
		}
	}

	/// <summary>
	/// Shared by all Artifact instances and indexed by (int)ArtifactType; instances hold only their
	/// type, level and lock state.
	/// </summary>
	static Data[] dataList = new Data[(int)ArtifactType.Total];
	#region Artifact Data
	/// <summary>
	/// Builds each type's entry. The requires arrays form prerequisite chains, and an artifact
	/// unlocks once every type in its array has at least one level.
	/// </summary>
	static Artifact()
	{
		dataList[(int) ArtifactType.Unknown] = new Data(
			1, 1, 1, 1,
			new ArtifactType[]
		{
		}
		);

		dataList[(int) ArtifactType.StartWave] = new Data(
			1, 200, 1, 10,
			new ArtifactType[]
		{
		}
		);
		dataList[(int) ArtifactType.StartWave].upgradeExponent = 3;
		dataList[(int) ArtifactType.StartWave].upgradeExponentScale = 1.5;
		dataList[(int) ArtifactType.StartWave].upgradeMultiplier = 1;
		// Power curve with bend, traced: at level 62 the cost is ceil(((62 + 1) / 1.5)^3) × 1 =
		// 42^3 = 74,088; from level 63 it is interpolated towards 300,000, which it reaches at
		// level 199, the last level one can buy from under the cap of 200.
		dataList[(int) ArtifactType.StartWave].SetBend(62, 300000);

		dataList[(int) ArtifactType.TimeCubeChance] = new Data(
			2, 75, 25, 1,
			new ArtifactType[]
		{
			ArtifactType.StartWave
		}
		);
		// Geometric curve: level 10 costs ceil(1.125^10 × 2) = ceil(6.49) = 7 time cubes, while
		// the effect value is 25 + 1 × level.
		dataList[(int) ArtifactType.TimeCubeChance].upgradeMultiplier = 1.125;

		dataList[(int) ArtifactType.TimeCubeFind] = new Data(
			10, 10, 0, 10,
			new ArtifactType[]
		{
			ArtifactType.TimeCubeChance
		}
		);
		dataList[(int) ArtifactType.TimeCubeFind].upgradeMultiplier = 3;

		dataList[(int) ArtifactType.BossTimer] = new Data(
			1, 30, 30, 1,
			new ArtifactType[]
		{
			ArtifactType.StartWave
		}
		);
		dataList[(int) ArtifactType.BossTimer].upgradeMultiplier = 1.3;

		// A negative incValue makes the value fall with level: 10 at level 0, 5 at the cap of 5.
		dataList[(int) ArtifactType.EnemiesToAdvance] = new Data(
			10, 5, 10, -1,
			new ArtifactType[]
		{
			ArtifactType.BossTimer
		}
		);

		// Power curve with a fractional baseCost: level 9 costs floor(ceil(9.25^3) × 1.08) =
		// floor(792 × 1.08) = 855, and level 0 costs floor(1 × 1.08) = 1.
		dataList[(int) ArtifactType.GoldFind] = new Data(
			0.25, 100, 0, 3,
			new ArtifactType[]
		{
		}
		);
		dataList[(int) ArtifactType.GoldFind].upgradeExponent = 3;
		dataList[(int) ArtifactType.GoldFind].upgradeMultiplier = 1.08;

		dataList[(int) ArtifactType.GoldFindRed] = new Data(
			0.25, 100, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.GoldFind
		}
		);
		dataList[(int) ArtifactType.GoldFindRed].upgradeExponent = 3;
		dataList[(int) ArtifactType.GoldFindRed].upgradeMultiplier = 1;
		dataList[(int) ArtifactType.GoldFindRed].SetBend(41, 400000);

		dataList[(int) ArtifactType.GoldFindWhite] = new Data(
			0.25, 100, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.GoldFindRed
		}
		);
		dataList[(int) ArtifactType.GoldFindWhite].upgradeExponent = 3;
		dataList[(int) ArtifactType.GoldFindWhite].upgradeMultiplier = 10;
		dataList[(int) ArtifactType.GoldFindWhite].SetBend(19, 500000);

		dataList[(int) ArtifactType.GoldFindYellow] = new Data(
			0.25, 100, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.GoldFindWhite
		}
		);
		dataList[(int) ArtifactType.GoldFindYellow].upgradeExponent = 3;
		dataList[(int) ArtifactType.GoldFindYellow].upgradeMultiplier = 25;
		dataList[(int) ArtifactType.GoldFindYellow].SetBend(14, 1000000);

		dataList[(int) ArtifactType.GoldFindRainbowBlock] = new Data(
			0.25, 100, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.GoldFindYellow
		}
		);
		dataList[(int) ArtifactType.GoldFindRainbowBlock].upgradeExponent = 3;
		dataList[(int) ArtifactType.GoldFindRainbowBlock].upgradeMultiplier = 30;
		dataList[(int) ArtifactType.GoldFindRainbowBlock].SetBend(13, 1000000);

		dataList[(int) ArtifactType.RainbowBallGoldMinutes] = new Data(
			15, 10, 5, 1,
			new ArtifactType[]
		{
			ArtifactType.GoldFindRainbowBlock
		}
		);
		dataList[(int) ArtifactType.RainbowBallGoldMinutes].SetBend(7, 4000000);

		dataList[(int) ArtifactType.StartingGold] = new Data(
			1, 200, 1000, 10,
			new ArtifactType[]
		{
			ArtifactType.GoldFind
		}
		);
		dataList[(int) ArtifactType.StartingGold].upgradeExponent = 3;
		dataList[(int) ArtifactType.StartingGold].upgradeExponentScale = 1.5;
		dataList[(int) ArtifactType.StartingGold].upgradeMultiplier = 1;
		dataList[(int) ArtifactType.StartingGold].SetBend(62, 350000);

		dataList[(int) ArtifactType.RainbowBallChance] = new Data(
			10, 5, 0, 10,
			new ArtifactType[]
		{
			ArtifactType.StartingGold
		}
		);

		dataList[(int) ArtifactType.RainbowConvertRed] = new Data(
			15, 20, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.RainbowBallChance
		}
		);
		dataList[(int) ArtifactType.RainbowConvertRed].SetBend(5, 2600000);

		dataList[(int) ArtifactType.RainbowEnemyChance] = new Data(
			20, 5, 5, 1,
			new ArtifactType[]
		{
			ArtifactType.RainbowConvertRed
		}
		);

		dataList[(int) ArtifactType.RainbowConvertWhite] = new Data(
			25, 20, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.RainbowEnemyChance
		}
		);
		dataList[(int) ArtifactType.RainbowConvertWhite].SetBend(4, 3750000);

		// Needs both listed artifacts. With the default multiplier and exponent 0, its single
		// level costs ceil(5^0 × 10000) = 10,000.
		dataList[(int) ArtifactType.RainbowConvertYellow] = new Data(
			10000, 1, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.RainbowBallGoldMinutes, ArtifactType.RainbowConvertWhite
		}
		);

		dataList[(int) ArtifactType.DamageTargeted] = new Data(
			1, 10, 0, 10,
			new ArtifactType[]
		{
		}
		);

		dataList[(int) ArtifactType.ClickDamageRed] = new Data(
			3, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.DamageTargeted
		}
		);

		dataList[(int) ArtifactType.ClickDamageWhite] = new Data(
			6, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.ClickDamageRed
		}
		);

		dataList[(int) ArtifactType.CriticalStrikeChance] = new Data(
			9, 5, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.ClickDamageWhite
		}
		);

		dataList[(int) ArtifactType.CriticalStrikeMultiplier] = new Data(
			12, 5, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.CriticalStrikeChance
		}
		);

		dataList[(int) ArtifactType.ClickDamageYellow] = new Data(
			15, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.CriticalStrikeMultiplier
		}
		);

		dataList[(int) ArtifactType.DamageTargetedFlakCannon] = new Data(
			2, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.DamageTargeted
		}
		);

		dataList[(int) ArtifactType.DamageTargetedParticleBall] = new Data(
			4, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.DamageTargetedFlakCannon
		}
		);

		dataList[(int) ArtifactType.DamageTargetedRocketLauncher] = new Data(
			6, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.DamageTargetedParticleBall
		}
		);

		dataList[(int) ArtifactType.DamageTargetedSpreadRifle] = new Data(
			8, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.DamageTargetedRocketLauncher
		}
		);

		dataList[(int) ArtifactType.DamageTargetedPulsePistol] = new Data(
			10, 10, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.DamageTargetedSpreadRifle
		}
		);

		dataList[(int) ArtifactType.ClickDamage] = new Data(
			10000, 1, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.ClickDamageYellow, ArtifactType.DamageTargetedPulsePistol
		}
		);

		// The scale of 10 flattens the curve: level 49 costs ceil((50 / 10)^3) = 125, while the
		// value climbs by 0.2 per level from 1.
		dataList[(int) ArtifactType.TeamDPS] = new Data(
			1, 495, 1, 0.2,
			new ArtifactType[]
		{
		}
		);
		dataList[(int) ArtifactType.TeamDPS].upgradeExponent = 3;
		dataList[(int) ArtifactType.TeamDPS].upgradeExponentScale = 10;
		dataList[(int) ArtifactType.TeamDPS].upgradeMultiplier = 1;

		dataList[(int) ArtifactType.ParticleBallDPS] = new Data(
			1, 499, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.TeamDPS
		}
		);
		dataList[(int) ArtifactType.ParticleBallDPS].upgradeExponent = 3;
		dataList[(int) ArtifactType.ParticleBallDPS].upgradeExponentScale = 10;
		dataList[(int) ArtifactType.ParticleBallDPS].upgradeMultiplier = 1;

		dataList[(int) ArtifactType.RocketLauncherDPS] = new Data(
			1, 499, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.ParticleBallDPS
		}
		);
		dataList[(int) ArtifactType.RocketLauncherDPS].upgradeExponent = 3;
		dataList[(int) ArtifactType.RocketLauncherDPS].upgradeExponentScale = 10;
		dataList[(int) ArtifactType.RocketLauncherDPS].upgradeMultiplier = 1;

		dataList[(int) ArtifactType.SpreadRifleDPS] = new Data(
			1, 499, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.RocketLauncherDPS
		}
		);
		dataList[(int) ArtifactType.SpreadRifleDPS].upgradeExponent = 3;
		dataList[(int) ArtifactType.SpreadRifleDPS].upgradeExponentScale = 10;
		dataList[(int) ArtifactType.SpreadRifleDPS].upgradeMultiplier = 1;

		dataList[(int) ArtifactType.FlakCannonDPS] = new Data(
			1, 499, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.SpreadRifleDPS
		}
		);
		dataList[(int) ArtifactType.FlakCannonDPS].upgradeExponent = 3;
		dataList[(int) ArtifactType.FlakCannonDPS].upgradeExponentScale = 10;
		dataList[(int) ArtifactType.FlakCannonDPS].upgradeMultiplier = 1;

		dataList[(int) ArtifactType.PulsePistolDPS] = new Data(
			1, 499, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.FlakCannonDPS
		}
		);
		dataList[(int) ArtifactType.PulsePistolDPS].upgradeExponent = 3;
		dataList[(int) ArtifactType.PulsePistolDPS].upgradeExponentScale = 10;
		dataList[(int) ArtifactType.PulsePistolDPS].upgradeMultiplier = 1;

		dataList[(int) ArtifactType.RocketSplashDiagonal] = new Data(
			5, 1, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.TeamDPS
		}
		);

		dataList[(int) ArtifactType.NeverMissFlak] = new Data(
			10, 1, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.RocketSplashDiagonal
		}
		);

		dataList[(int) ArtifactType.ConvertWhiteToRed] = new Data(
			15, 5, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.NeverMissFlak
		}
		);

		dataList[(int) ArtifactType.ParticleCollider] = new Data(
			20, 1, 1, 1,
			new ArtifactType[]
		{
			ArtifactType.ConvertWhiteToRed
		}
		);

		dataList[(int) ArtifactType.NeverMissSpread] = new Data(
			25, 1, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.ParticleCollider
		}
		);

		dataList[(int) ArtifactType.ConvertYellowToWhite] = new Data(
			10000, 1, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.ParticleBallDPS, ArtifactType.NeverMissSpread
		}
		);

		dataList[(int) ArtifactType.AbilityDuration_1] = new Data(
			1, 15, 0, 1,
			new ArtifactType[]
		{
		}
		);
		dataList[(int) ArtifactType.AbilityDuration_1].SetBend(7, 2250000);

		dataList[(int) ArtifactType.SpreadShots] = new Data(
			2, 7, 3, 1,
			new ArtifactType[]
		{
			ArtifactType.AbilityDuration_1
		}
		);

		dataList[(int) ArtifactType.AbilityCooldown_1] = new Data(
			4, 25, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.SpreadShots
		}
		);
		dataList[(int) ArtifactType.AbilityCooldown_1].SetBend(6, 2000000);

		dataList[(int) ArtifactType.Overcharge] = new Data(
			6, 5, 5, 1,
			new ArtifactType[]
		{
			ArtifactType.AbilityCooldown_1
		}
		);

		dataList[(int) ArtifactType.ExplosiveShot] = new Data(
			8, 5, 3, 1,
			new ArtifactType[]
		{
			ArtifactType.Overcharge
		}
		);

		dataList[(int) ArtifactType.AbilityDuration_2] = new Data(
			10, 15, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.ExplosiveShot
		}
		);
		dataList[(int) ArtifactType.AbilityDuration_2].SetBend(6, 4000000);

		dataList[(int) ArtifactType.RapidFire] = new Data(
			2, 10, 10, 1,
			new ArtifactType[]
		{
			ArtifactType.AbilityDuration_1
		}
		);

		dataList[(int) ArtifactType.GoldRush] = new Data(
			4, 2, 2, 1,
			new ArtifactType[]
		{
			ArtifactType.RapidFire
		}
		);

		dataList[(int) ArtifactType.AugmentedAim] = new Data(
			6, 5, 1.5, 0.1,
			new ArtifactType[]
		{
			ArtifactType.GoldRush
		}
		);

		dataList[(int) ArtifactType.AbilityCooldown_2] = new Data(
			8, 25, 0, 1,
			new ArtifactType[]
		{
			ArtifactType.AugmentedAim
		}
		);
		dataList[(int) ArtifactType.AbilityCooldown_2].SetBend(5, 2000000);

		dataList[(int) ArtifactType.TeamWork] = new Data(
			10, 4, 2, 1,
			new ArtifactType[]
		{
			ArtifactType.AbilityCooldown_2
		}
		);

		// No multiplier is set, so the default 5 applies: level 0 costs 1,000 and level 4 costs
		// 5^4 × 1000 = 625,000.
		dataList[(int) ArtifactType.DimensionShift] = new Data(
			1000, 5, 5, 1,
			new ArtifactType[]
		{
			ArtifactType.TeamWork, ArtifactType.AbilityDuration_2
		}
		);

		// Replaces the linear value: level n maps to arena n × 10 + 1 and yields ten fifteenths of
		// that arena's HP, so level 2 uses arena 21; level 0 gives 0 without calling Arena.
		dataList[(int) ArtifactType.StartingGold].customModValue =
			delegate(Data data, uint level)
		{
			if (level == 0) return 0;

			ulong arenaLevel = level * 10u + 1;
			double enemyHp = Arena.GetArenaHP((int)arenaLevel);

			return (enemyHp / 15d) * 10d;
		};

		// The chained assignment gives these six types one shared formatting delegate.
		dataList[(int) ArtifactType.PulsePistolDPS].customEffectString = dataList[(int) ArtifactType.FlakCannonDPS].customEffectString = dataList[(int) ArtifactType.SpreadRifleDPS].customEffectString = dataList[(int) ArtifactType.RocketLauncherDPS].customEffectString = dataList[(int) ArtifactType.ParticleBallDPS].customEffectString = dataList[(int) ArtifactType.StartingGold].customEffectString =
			delegate(double value)
		{
			return ClickerUtils.FormatValue(value);
		};

		// Small values keep one decimal, since this value moves in steps of 0.2.
		dataList[(int) ArtifactType.TeamDPS].customEffectString =
			delegate(double value)
		{
			if (value < 100) return value.ToString("0.0");
			return ClickerUtils.FormatValue(value);
		};

		// The value moves in steps of 0.1 from 1.5, which the default whole-number format would
		// hide.
		dataList[(int) ArtifactType.AugmentedAim].customEffectString =
			delegate(double value)
		{
			return value.ToString("0.0");
		};
	}
	#endregion Artifact Data

	/// <summary>
	/// Computes the initial lock, then listens to each prerequisite so a later first purchase of
	/// any of them re-checks the lock.
	/// </summary>
	public void Start()
	{
		RecalculateIsLocked();

		for (int i = 0; i < dataList[(int) artifactType].requires.Length; ++i)
		{
			ArtifactType type = dataList[(int) artifactType].requires[i];
			Artifacts.GetArtifact(type).onArtifactChanged.AddListener(OnRequiredArtifactChanged);
		}
	}

	void OnRequiredArtifactChanged()
	{
		RecalculateIsLocked();
	}

	ulong GetOldUpgradeCost()
	{
		return GetOldUpgradeCost((uint) level);
	}
	/// <summary>
	/// Price of going from checkLevel to checkLevel + 1 without the bend: with a nonzero exponent,
	/// floor(ceil(((checkLevel + baseCost) / scale)^exponent) × multiplier); otherwise
	/// ceil(multiplier^checkLevel × baseCost). The casts to ulong truncate.
	/// </summary>
	public ulong GetOldUpgradeCost(uint checkLevel)
	{
		Data artifactData = dataList[(int) artifactType];

		if (artifactData.upgradeExponent != 0)
		{
			return (ulong) Math.Floor(Math.Ceiling(Math.Pow(((double) checkLevel + artifactData.baseCost) / artifactData.upgradeExponentScale, artifactData.upgradeExponent)) * artifactData.upgradeMultiplier);
		}
		else
		{
			return (ulong) Math.Ceiling(Math.Pow(artifactData.upgradeMultiplier, checkLevel) * artifactData.baseCost);
		}
	}

	public ulong GetNewUpgradeCost()
	{
		return GetNewUpgradeCost((uint) level);
	}
	/// <summary>
	/// Uses the unbent curve up to and including bendStartLevel; above it, interpolates from the
	/// unbent price at bendStartLevel to bendEndCost.
	/// </summary>
	public ulong GetNewUpgradeCost(uint checkLevel)
	{
		Data artifactData = dataList[(int) artifactType];

		if (artifactData.bendStartLevel == 0 || checkLevel <= artifactData.bendStartLevel) return GetOldUpgradeCost(checkLevel);

		double oldUpgradeCost = GetOldUpgradeCost(artifactData.bendStartLevel);
		// The weight is 0 at bendStartLevel and 1 at maxLevel − 1. StartWave at level 130: (130 −
		// 62) / (200 − 62 − 1) = 68 / 137 ≈ 0.496, giving about 74,088 + 0.496 × 225,912 ≈
		// 186,200. The interpolation is done in float before the cast to ulong.
		float weight = ((float) checkLevel - (float) artifactData.bendStartLevel) / ((float) (artifactData.maxLevel - artifactData.bendStartLevel) - 1);
		return (ulong) (Mathf.Lerp((float)oldUpgradeCost, (float) artifactData.bendEndCost, weight));
	}

	public double GetModValue()
	{
		return GetModValue((uint) level);
	}

	/// <summary>
	/// Uses the type's customModValue when set; otherwise baseValue + incValue × checkLevel, so
	/// GoldFindRed at level 4 gives 1 + 1 × 4 = 5.
	/// </summary>
	public double GetModValue(uint checkLevel)
	{
		if (dataList[(int) artifactType].customModValue != null)
		{
			return dataList[(int) artifactType].customModValue(dataList[(int) artifactType], checkLevel);
		}
		else
		{
			return dataList[(int) artifactType].baseValue + dataList[(int) artifactType].incValue * checkLevel;
		}
	}

	public uint GetLevel()
	{
		return (uint) level;
	}

	public uint GetMaxLevel()
	{
		return dataList[(int) artifactType].maxLevel;
	}

	public bool IsLocked()
	{
		return isLocked;
	}
	/// <summary>
	/// Unlocks when the type has no prerequisites or each one has a level above 0. Unlocking is
	/// one-way: once unlocked, later calls return at once, so Respec or a prerequisite's
	/// RemoveUpgrade never relocks it.
	/// </summary>
	void RecalculateIsLocked()
	{
		if (isLocked == false) return;

		{
			if (dataList[(int) artifactType].requires.Length == 0)
			{
				isLocked = false;
			}
			else
			{
				int unlockCount = 0;
				for (int i = 0; i < dataList[(int) artifactType].requires.Length; ++i)
				{
					ArtifactType type = dataList[(int) artifactType].requires[i];
					if (Artifacts.GetArtifact(type).GetLevel() > 0)
					{
						++unlockCount;
					}
				}

				isLocked = unlockCount < dataList[(int) artifactType].requires.Length;
			}
		}

		// Reached only on the call that unlocks it, so dependents get one notification and
		// re-check their own locks.
		if (isLocked == false)
		{
			onArtifactChanged.Invoke();
		}
	}

	/// <summary>
	/// A maxLevel of 0 is treated as uncapped; otherwise the artifact counts as maxed only at
	/// exactly maxLevel.
	/// </summary>
	public bool IsMaxUpgraded()
	{
		if (GetMaxLevel() == 0)
		{
			return false;
		}
		else
		{
			return level == GetMaxLevel();
		}
	}

	public Data GetData()
	{
		return dataList[(int) artifactType];
	}

	/// <summary>
	/// Does nothing while locked, at the cap, or when the time cubes cannot cover the bent price
	/// for the current level; otherwise raises the level, spends the cubes and notifies listeners.
	/// </summary>
	public void BuyUpgrade()
	{
		if (isLocked) return;
		if (IsMaxUpgraded()) return;

		ulong upgradeCost = GetNewUpgradeCost();
		if (NewGamePlus.CanAfford(upgradeCost) == false) return;

		level++;
		NewGamePlus.RemoveTimeCubes(upgradeCost);

		VirtualPS.ArtifactBuy();

		// Listeners include artifacts that require this one; the first purchase is what lets them
		// unlock.
		onArtifactChanged.Invoke();
	}

	/// <summary>
	/// Lowers the level by one and notifies listeners; it spends or returns no time cubes.
	/// </summary>
	public void RemoveUpgrade()
	{
		level--;
		onArtifactChanged.Invoke();
	}

	/// <summary>
	/// Zeroes the level without raising onArtifactChanged and leaves the lock state unchanged.
	/// </summary>
	public void Respec()
	{
		level = 0;
	}

	public string GetEffectString()
	{
		return GetEffectString((uint) level);
	}
	/// <summary>
	/// The parameter hides the level field, so this formats the value at the given level. Without a
	/// custom formatter the value is rounded to a whole number with group separators, so 1234.6
	/// shows as "1,235".
	/// </summary>
	public string GetEffectString(uint level)
	{
		if (dataList[(int) artifactType].customEffectString != null)
		{
			return dataList[(int) artifactType].customEffectString.Invoke(GetModValue(level));
		}
		else
		{
			return (GetModValue(level)).ToString("#,##0");
		}
	}

	/// <summary>
	/// Only the type and level are saved; the lock state is not.
	/// </summary>
	public JSONObject ToJson()
	{
		JSONObject data = new JSONObject();
		data.AddField("artifactType", (int) artifactType);
		// JSONObject numbers are floats, which hold every integer level up to the largest cap of
		// 499 exactly.
		data.AddField("level", (float) (uint) level);
		return data;
	}

	/// <summary>
	/// Overwrites both the type and the level, then notifies listeners so dependents can re-check
	/// their locks.
	/// </summary>
	public void FromJson(JSONObject json)
	{
		artifactType = (ArtifactType) ((int) json["artifactType"].n);
		level = (uint) json["level"].n;

		onArtifactChanged.Invoke();

	}
}

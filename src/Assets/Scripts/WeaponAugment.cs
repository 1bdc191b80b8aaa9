/*
 * Models one upgrade bought with weapon cubes. A static table, filled once and indexed by enum
 * value, holds each type's cost curve, level cap, value formula and prerequisites, while each
 * instance tracks its own level and lock state. WeaponAugments must construct every instance
 * before calling Start on any, because Start subscribes to the change events of required augments.
 * Every level change refreshes the cached value and fires onWeaponAugmentChanged, which is how
 * dependents unlock.
 */
using UnityEngine;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class WeaponAugment {
	public class WeaponAugmentEvent : UnityEvent {}

	/// <summary>
	/// Values index dataList and are saved as ints, so their order must stay stable; Total only
	/// sizes arrays.
	/// </summary>
	public enum WeaponAugmentType {
		Unknown,

		ClickLauncherUnlock,
		ClickLauncherClicks,
		ClickLauncherRockets,
		ClickLauncherIdleSpeed,
		ClickLauncherAutoFire,
		ClickPistolIdleSpeed,
		ClickPistolAutoFire,

		WeaponCubeChance,
		WeaponCubeFind,

		ClickCannonUnlock,
		ClickCannonMaxProjectiles,
		ClickCannonFireCone,
		ClickCannonIdleSpeed,
		ClickCannonAutoFire,

		WeaponCubeStartWave,

		ClickLauncherRocketSpeed,
		ClickCannonDamagePerShot,

		ClickPistolGoldSpawnChance,
		ClickPistolGoldSpawnValue,

		Total
	}

	/// <summary>
	/// Cost is ceil(curveMultiplier^level × startingCost) up to bendStartLevel, then a straight
	/// line to bendEndCost; bendStartLevel 0 disables the bend, and maxLevel 1 makes startingCost a
	/// flat price. The value is baseValue + incValue × level unless customModValue is set.
	/// </summary>
	public class Data {
		public delegate double CustomModValue(Data data, uint level);
		public delegate string CustomEffectString(double value);

		public ulong startingCost;
		public double curveMultiplier;
		public uint bendStartLevel;
		public ulong bendEndCost;

		public uint maxLevel;
		public double baseValue;
		public double incValue;
		public WeaponAugmentType[] requires;
		public CustomModValue customModValue;
		public CustomEffectString customEffectString;
		/// <summary>
		/// Defaults describe a single-level augment with no prerequisites and no bend; bendEndCost
		/// keeps its field default of 0.
		/// </summary>
		public Data() {
			maxLevel = 1;
			baseValue = 0;
			incValue = 1;
			requires = new WeaponAugmentType[]{};
			customModValue = null;
			customEffectString = null;
			startingCost = 0;
			bendStartLevel = 0;
			curveMultiplier = 5;
		}
	}
	private static Data[] dataList = new Data[(int)WeaponAugmentType.Total];

	private static ulong totalTotal = 0;

	/// <summary>
	/// Every enum value below Total needs an entry here, since a missing one stays null and throws
	/// on its first lookup.
	/// </summary>
	static WeaponAugment() {
		// Unknown

		dataList[(int)WeaponAugmentType.Unknown] = new Data {
			maxLevel = 1,

		};

		// ClickLauncherUnlock

		dataList[(int)WeaponAugmentType.ClickLauncherUnlock] = new Data {
			startingCost = 1,
			maxLevel = 1,
		};

		// ClickLauncherClicks

		dataList[(int)WeaponAugmentType.ClickLauncherClicks] = new Data {
			maxLevel = 5,
			baseValue = 10,
			incValue = -1,
			startingCost = 5,
			curveMultiplier = 10,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickLauncherUnlock,
			},
		};

		// ClickLauncherRockets

		dataList[(int)WeaponAugmentType.ClickLauncherRockets] = new Data {
			maxLevel = 4,
			baseValue = 1,
			incValue = 1,
			startingCost = 100,
			curveMultiplier = 10,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickLauncherUnlock,
			},
		};

		// ClickLauncherRocketSpeed

		dataList[(int)WeaponAugmentType.ClickLauncherRocketSpeed] = new Data {
			maxLevel = 15,
			baseValue = 100,
			incValue = 10,
			startingCost = 10,
			curveMultiplier = 1.9,
			bendStartLevel = 11,
			bendEndCost = 30000,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickLauncherUnlock,
			},
		};

		// ClickLauncherIdleSpeed

		dataList[(int)WeaponAugmentType.ClickLauncherIdleSpeed] = new Data {
			maxLevel = 40,
			baseValue = 1,
			incValue = 0.1,
			startingCost = 2,
			curveMultiplier = 1.324,
			bendStartLevel = 25,
			bendEndCost = 12000,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickLauncherUnlock,
			},
			customEffectString = value => value.ToString("0.0"),
		};


		// ClickLauncherAutoFire

		dataList[(int)WeaponAugmentType.ClickLauncherAutoFire] = new Data {
			maxLevel = 200,
			incValue = 1,
			startingCost = 2,
			curveMultiplier = 1.06,
			bendStartLevel = 68,
			bendEndCost = 1400,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickLauncherUnlock,
			},
		};

		// ClickPistolGoldSpawnChance

		dataList[(int)WeaponAugmentType.ClickPistolGoldSpawnChance] = new Data {
			maxLevel = 81,
			baseValue = 19,
			incValue = 1,
			startingCost = 100,
			curveMultiplier = 1.13,
			bendStartLevel = 40,
			bendEndCost = 80000,
			customEffectString = value => value == 19 ? "0" : value.ToString(),
		};

		// ClickPistolGoldSpawnValue

		dataList[(int)WeaponAugmentType.ClickPistolGoldSpawnValue] = new Data {
			maxLevel = 90,
			baseValue = 1,
			incValue = 0.1,
			startingCost = 100,
			curveMultiplier = 1.122,
			bendStartLevel = 41,
			bendEndCost = 70000,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickPistolGoldSpawnChance,
			},
			customEffectString = value => value.ToString("0.0"),
		};


		// ClickPistolIdleSpeed

		dataList[(int)WeaponAugmentType.ClickPistolIdleSpeed] = new Data {
			maxLevel = 40,
			baseValue = 1,
			incValue = 0.1,
			startingCost = 5,
			curveMultiplier = 1.463,
			bendStartLevel = 20,
			bendEndCost = 90000,
			customEffectString = value => value.ToString("0.0"),
		};

		// ClickPistolAutoFire

		dataList[(int)WeaponAugmentType.ClickPistolAutoFire] = new Data {
			maxLevel = 200,
			incValue = 2,
			startingCost = 5,
			curveMultiplier = 1.08,
			bendStartLevel = 76,
			bendEndCost = 20000,
		};

		// WeaponCubeChance

		dataList[(int)WeaponAugmentType.WeaponCubeChance] = new Data {
			maxLevel = 150,
			baseValue = 25,
			incValue = 0.5f,
			startingCost = 2,
			curveMultiplier = 1.114,
			bendStartLevel = 67,
			bendEndCost = 45000,
			customEffectString = value => value.ToString("0.0"),
		};

		// WeaponCubeFind

		dataList[(int)WeaponAugmentType.WeaponCubeFind] = new Data {
			maxLevel = 200,
			incValue = 0.5f,
			startingCost = 2,
			curveMultiplier = 1.08,
			bendStartLevel = 97,
			bendEndCost = 35000,
			customEffectString = value => value.ToString("0.0"),
		};

		// WeaponCubeStartWave

		dataList[(int)WeaponAugmentType.WeaponCubeStartWave] = new Data {
			maxLevel = 180,
			baseValue = 1000,
			incValue = -5,
			startingCost = 2,
			curveMultiplier = 1.1229,
			bendStartLevel = 60,
			bendEndCost = 32000,
		};

		// ClickCannonUnlock

		dataList[(int)WeaponAugmentType.ClickCannonUnlock] = new Data {
			startingCost = 50000,
			maxLevel = 1,
			incValue = 1,
		};

		// ClickCannonMaxProjectiles

		dataList[(int)WeaponAugmentType.ClickCannonMaxProjectiles] = new Data {
			maxLevel = 15,
			baseValue = 5,
			incValue = 1,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickCannonUnlock,
			},
			startingCost = 500,
			curveMultiplier = 4,
			bendStartLevel = 3,
			bendEndCost = 500000,
		};

		// ClickCannonFireCone

		dataList[(int)WeaponAugmentType.ClickCannonFireCone] = new Data {
			maxLevel = 60,
			baseValue = 35,
			incValue = -0.5f,
			startingCost = 100,
			curveMultiplier = 1.51,
			bendStartLevel = 10,
			bendEndCost = 120000,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickCannonUnlock,
			},
			customEffectString = value => value.ToString("0.0"),
		};

		// ClickCannonDamagePerShot

		dataList[(int)WeaponAugmentType.ClickCannonDamagePerShot] = new Data {
			maxLevel = 75,
			baseValue = 25,
			incValue = 1,
			startingCost = 50,
			curveMultiplier = 1.229,
			bendStartLevel = 26,
			bendEndCost = 110000,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickCannonUnlock,
			},
		};

		// ClickCannonIdleSpeed

		dataList[(int)WeaponAugmentType.ClickCannonIdleSpeed] = new Data {
			maxLevel = 40,
			baseValue = 1,
			incValue = 0.1,
			startingCost = 50,
			curveMultiplier = 1.611,
			bendStartLevel = 12,
			bendEndCost = 200000,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickCannonUnlock,
			},
			customEffectString = value => value.ToString("0.0"),
		};

		// ClickCannonAutoFire

		dataList[(int)WeaponAugmentType.ClickCannonAutoFire] = new Data {
			maxLevel = 200,
			incValue = 1,
			startingCost = 50,
			curveMultiplier = 1.07,
			bendStartLevel = 66,
			bendEndCost = 40000,
			requires = new WeaponAugmentType[]{
				WeaponAugmentType.ClickCannonUnlock,
			},
		};
	}

	private WeaponAugmentType weaponAugmentType;

	private ObscuredUInt level = 0;
	/// <summary>
	/// Only RecalculateIsLocked changes this, and only from locked to unlocked, so an augment never
	/// relocks, even if RemoveUpgrade later drops a prerequisite to level 0.
	/// </summary>
	private ObscuredBool isLocked = true;
	private ObscuredDouble cachedModValue = 0;

	public WeaponAugmentEvent onWeaponAugmentChanged = new WeaponAugmentEvent();

	public WeaponAugment(WeaponAugmentType weaponAugmentType) {
		this.weaponAugmentType = weaponAugmentType;
	}

	/// <summary>
	/// When called from WeaponAugments all levels are still 0, so augments with prerequisites stay
	/// locked until a prerequisite's change event, from BuyUpgrade or FromJson, triggers a recheck.
	/// </summary>
	public void Start() {
		RecalculateIsLocked();
		for (int i = 0; i < dataList[(int)weaponAugmentType].requires.Length; ++i) {
			WeaponAugmentType requiredWeaponAugmentType = dataList[(int)weaponAugmentType].requires[i];
			WeaponAugment requiredWeaponAugment = WeaponAugments.GetWeaponAugment(requiredWeaponAugmentType);
			requiredWeaponAugment.onWeaponAugmentChanged.AddListener(OnRequiredWeaponAugmentChanged);
		}
		cachedModValue = GetModValue(level);
	}

	private void OnRequiredWeaponAugmentChanged() {
		RecalculateIsLocked();
	}

	public ulong GetUpgradeCost() {
		return GetUpgradeCost(level);
	}

	/// <summary>
	/// Price of going from checkLevel to checkLevel + 1. For ClickLauncherRocketSpeed (start 10,
	/// ×1.9, bend at 11 toward 30000, max 15), level 11 gives ceil(1.9^11 × 10) = 11650, rounded to
	/// 11600; level 12 lerps from 11650 toward 30000 by 1/3, giving 17766, rounded to 17700.
	/// </summary>
	public ulong GetUpgradeCost(uint checkLevel) {
		Data data = dataList[(int)weaponAugmentType];
		if (data.maxLevel == 1) {
			return data.startingCost;
		}

		if (data.bendStartLevel == 0 || checkLevel <= data.bendStartLevel) {
			ulong cost = GetMultiplierCost(data, checkLevel);
			return GetRoundULong(cost);
		} else {
			double value = GetMultiplierCost(data, data.bendStartLevel);
			// The divisor maxLevel − bendStartLevel − 1 makes the factor reach 1, and the price
			// reach bendEndCost, at checkLevel maxLevel − 1, the last purchase.
			float factor = (checkLevel - data.bendStartLevel) / ((float)(data.maxLevel - data.bendStartLevel) - 1.0f);
			ulong cost = (ulong)Mathf.Lerp((float)value, data.bendEndCost, factor);
			return GetRoundULong(cost);
		}
	}

	/// <summary>
	/// Level 0 yields exactly startingCost, since the power is 1.
	/// </summary>
	private ulong GetMultiplierCost(Data data, uint checkLevel) {
		return (ulong)System.Math.Ceiling(System.Math.Pow(data.curveMultiplier, checkLevel) * data.startingCost);
	}

	/// <summary>
	/// Digits are taken as ceil(log10(value)): 3 or 4 digits round down to a multiple of 10, 5 or
	/// more to a multiple of 100, e.g. 1234 → 1230. An exact power of ten counts one digit fewer,
	/// so 100 stays 100.
	/// </summary>
	private ulong GetRoundULong(ulong value) {
		int numDigits = (int)System.Math.Ceiling(System.Math.Log10(value));

		if (numDigits == 3 || numDigits == 4) {
			return (value / 10) * 10;
		} else if (numDigits > 4) {
			return (value / 100) * 100;
		}
		return value;
	}

	public double GetModValue() {
		return cachedModValue;
	}

	/// <summary>
	/// ClickLauncherClicks at level 3 gives 10 + (−1 × 3) = 7.
	/// </summary>
	public double GetModValue(uint checkLevel) {
		if (dataList[(int)weaponAugmentType].customModValue != null) {
			return dataList[(int)weaponAugmentType].customModValue(dataList[(int)weaponAugmentType], checkLevel);
		}
		return dataList[(int)weaponAugmentType].baseValue + dataList[(int)weaponAugmentType].incValue * checkLevel;
	}

	public uint GetLevel() {
		return level;
	}

	public uint GetMaxLevel() {
		return dataList[(int)weaponAugmentType].maxLevel;
	}

	/// <summary>
	/// A maxLevel of 0 counts as uncapped, so it is never max upgraded.
	/// </summary>
	public bool IsMaxUpgraded() {
		if (GetMaxLevel() == 0) {
			return false;
		} else {
			return level == GetMaxLevel();
		}
	}

	public Data GetData() {
		return dataList[(int)weaponAugmentType];
	}

	/// <summary>
	/// The cache is refreshed before the event fires so listeners read the new value.
	/// </summary>
	public void BuyUpgrade() {
		if (isLocked) {
			return;
		}

		if (IsMaxUpgraded()) {
			return;
		}

		ulong cost = GetUpgradeCost();
		if (!WeaponCubeBank.CanAfford(cost)) {
			return;
		}

		level++;
		cachedModValue = GetModValue(level);
		WeaponCubeBank.RemoveWeaponCubes(cost);
		VirtualPS.ArtifactBuy();
		onWeaponAugmentChanged.Invoke();
	}

	/// <summary>
	/// Drops one level without refunding cubes; WeaponCubeBank.FromJson uses it to trim levels that
	/// earnings cannot cover.
	/// </summary>
	public void RemoveUpgrade() {
		level--;
		cachedModValue = GetModValue(level);
		onWeaponAugmentChanged.Invoke();
	}

	public string GetEffectString() {
		return GetEffectString(level);
	}

	/// <summary>
	/// ClickPistolGoldSpawnChance's formatter shows its base 19 as 0, so level 0 reads 0 and level
	/// 1 reads 20.
	/// </summary>
	public string GetEffectString(uint level) {
		if (dataList[(int)weaponAugmentType].customEffectString != null) {
			return dataList[(int)weaponAugmentType].customEffectString(GetModValue(level));
		}
		return GetModValue(level).ToString("#,##0");
	}

	public bool IsLocked() {
		return isLocked;
	}

	/// <summary>
	/// Unlocks when every required augment has at least one level; the event fires only on the call
	/// that unlocks.
	/// </summary>
	private void RecalculateIsLocked() {
		if (!isLocked) {
			return;
		}

		Data data = dataList[(int)weaponAugmentType];
		if (data.requires.Length == 0) {
			isLocked = false;
		} else {
			int requiredMet = 0;
			for (int i = 0; i < data.requires.Length; ++i) {
				WeaponAugmentType requiredType = data.requires[i];
				WeaponAugment requiredAugment = WeaponAugments.GetWeaponAugment(requiredType);
				if (requiredAugment.GetLevel() > 0) {
					requiredMet++;
				}
			}
			isLocked = requiredMet < data.requires.Length;
		}

		if (!isLocked) {
			onWeaponAugmentChanged.Invoke();
		}
	}


	#region Save

	public JSONObject ToJson() {
		JSONObject obj = new JSONObject();
		obj.AddField("weaponAugmentType", (int)weaponAugmentType);
		obj.AddField("level", (float)level);
		return obj;
	}

	/// <summary>
	/// The event lets augments requiring this one unlock after a load.
	/// </summary>
	public void FromJson(JSONObject json) {
		weaponAugmentType = (WeaponAugmentType)((int)json["weaponAugmentType"].n);
		level = (uint)json["level"].n;
		cachedModValue = GetModValue(level);
		onWeaponAugmentChanged.Invoke();
	}

	#endregion
}

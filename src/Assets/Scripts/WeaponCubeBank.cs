/*
 * Holds the weapon cube balance behind static methods backed by a single instance set in Awake,
 * mirroring earnings into lifetime, timeline and timeline-maximum stats. On load the balance is
 * rebuilt as lifetime earnings minus the price of all owned augment levels. When earnings fall
 * short, the costliest last-bought levels are removed first.
 */
using UnityEngine;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class WeaponCubeBank : MonoBehaviour {
	public static UnityEvent onWeaponCubesChanged = null;
	public Stats stats;

	private ObscuredULong totalWeaponCubes = 0;

	private Stats.Stat statTotalWeaponCubes;
	private Stats.Stat statTimelineWeaponCubes;
	private Stats.Stat statTimelineMaxWeaponCubes;

	private static WeaponCubeBank instance;

	private void Awake() {
		instance = this;
		onWeaponCubesChanged = new UnityEvent();

		statTotalWeaponCubes = stats.GetStat("Total Weapon Cubes");
		statTimelineWeaponCubes = stats.GetStat("Timeline Weapon Cubes");
		statTimelineMaxWeaponCubes = stats.GetStat("Timeline Max Weapon Cubes");
	}

	public static bool CanAfford(ulong weaponCubeCost) {
		return instance.totalWeaponCubes >= weaponCubeCost;
	}

	public static ulong GetTotalWeaponCubes() {
		return instance.totalWeaponCubes;
	}

	/// <summary>
	/// Credits the balance and stats; the timeline maximum only ever rises.
	/// </summary>
	public static void AddWeaponCubes(ulong weaponCubeCount) {
		instance.totalWeaponCubes += weaponCubeCount;

		instance.statTotalWeaponCubes.value += weaponCubeCount;
		instance.statTimelineWeaponCubes.value += weaponCubeCount;
		if (instance.statTimelineMaxWeaponCubes.value < instance.statTimelineWeaponCubes.value) {
			instance.statTimelineMaxWeaponCubes.value = instance.statTimelineWeaponCubes.value;
		}

		onWeaponCubesChanged.Invoke();
	}

	public static void RemoveWeaponCubes(ulong weaponCubeCount) {
		// Clamps at zero instead of wrapping the unsigned balance.
		if (weaponCubeCount >= instance.totalWeaponCubes) {
			instance.totalWeaponCubes = 0;
		} else {
			instance.totalWeaponCubes -= weaponCubeCount;
		}
		onWeaponCubesChanged.Invoke();
	}

	/// <summary>
	/// Resets only the timeline stat; balance, lifetime total and timeline maximum stay.
	/// </summary>
	public static void DoTimeWarp() {
		instance.statTimelineWeaponCubes.value = 0;
	}

	#region Save

	public JSONObject ToJson() {
		JSONObject obj = new JSONObject();
		obj.AddField("totalWeaponCubes", totalWeaponCubes.ToString());
		return obj;
	}

	/// <summary>
	/// The json argument is not read, so the lifetime stat and augment levels must already hold
	/// loaded values. Example: earned 120 against ClickLauncherUnlock 1 (1), ClickLauncherClicks 2
	/// (55) and ClickLauncherRockets 1 (100), 156 spent; Rockets' last level costs most, so it is
	/// removed, leaving 56 spent and a balance of 64.
	/// </summary>
	public void FromJson(JSONObject json) {
		totalWeaponCubes = (ulong)statTotalWeaponCubes.value;

		while (totalWeaponCubes < WeaponAugments.GetTotalSpentWeaponCubes()) {
			WeaponAugment highestUpgradedWeaponAugment = null;
			ulong highestUpgradedWeaponAugmentValue = 0;
			// Starts after Unknown; ties keep the earlier type, as only a strictly higher cost
			// replaces the pick.
			for (WeaponAugment.WeaponAugmentType weaponAugmentType = WeaponAugment.WeaponAugmentType.ClickLauncherUnlock; weaponAugmentType < WeaponAugment.WeaponAugmentType.Total; ++weaponAugmentType) {
				WeaponAugment weaponAugment = WeaponAugments.GetWeaponAugment(weaponAugmentType);
				if (weaponAugment.GetLevel() == 0) {
					continue;
				}

				ulong cost = weaponAugment.GetUpgradeCost(weaponAugment.GetLevel() - 1);
				if (highestUpgradedWeaponAugment == null) {
					highestUpgradedWeaponAugment = weaponAugment;
					highestUpgradedWeaponAugmentValue = cost;
				} else {
					if (cost > highestUpgradedWeaponAugmentValue) {
						highestUpgradedWeaponAugment = weaponAugment;
						highestUpgradedWeaponAugmentValue = cost;
					}
				}
			}

			if (highestUpgradedWeaponAugment == null) {
				break;
			}

			highestUpgradedWeaponAugment.RemoveUpgrade();
		}


		if (totalWeaponCubes < WeaponAugments.GetTotalSpentWeaponCubes()) {
			totalWeaponCubes = 0;
		} else {
			totalWeaponCubes -= WeaponAugments.GetTotalSpentWeaponCubes();
		}
	}

	#endregion
}

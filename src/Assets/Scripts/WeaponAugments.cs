/*
 * Owns one WeaponAugment per enum value, reached through a static instance set in Awake. Awake
 * builds all augments before calling Start on any, since Start looks up prerequisites by type. It
 * also totals cube spending and saves or restores every augment.
 */
using UnityEngine;

public class WeaponAugments : MonoBehaviour {
	private WeaponAugment[] weaponAugments;

	private static WeaponAugments instance;

	private void Awake() {
		instance = this;

		weaponAugments = new WeaponAugment[(int)WeaponAugment.WeaponAugmentType.Total];

		for (int i = 0; i < weaponAugments.Length; ++i) {
			weaponAugments[i] = new WeaponAugment((WeaponAugment.WeaponAugmentType)i);
		}

		for (int i = 0; i < weaponAugments.Length; ++i) {
			weaponAugments[i].Start();
		}
	}

	public static WeaponAugment GetWeaponAugment(WeaponAugment.WeaponAugmentType augmentType) {
		return instance.weaponAugments[(int)augmentType];
	}

	public static ulong GetTotalSpentWeaponCubes() {
		ulong total = 0;


		foreach (WeaponAugment weaponAugment in instance.weaponAugments) {
			// Sums cost(0) through cost(level − 1), capped at maxLevel; ClickLauncherClicks at
			// level 2 adds 5 + 50 = 55.
			for (uint checkLevel = 0; checkLevel < weaponAugment.GetLevel() && checkLevel < weaponAugment.GetMaxLevel(); checkLevel++) {
				total += weaponAugment.GetUpgradeCost(checkLevel);
			}
		}

		return total;
	}

	#region Save

	public JSONObject ToJson() {
		JSONObject obj = new JSONObject();

		JSONObject weaponAugmentsJson = new JSONObject(JSONObject.Type.ARRAY);
		obj.AddField("WeaponAugments", weaponAugmentsJson);
		for (int i = 0; i < weaponAugments.Length; ++i) {
			weaponAugmentsJson.Add(weaponAugments[i].ToJson());
		}

		return obj;
	}

	public void FromJson(JSONObject json) {
		if (!json.HasField("WeaponAugments")) {
			return;
		}

		JSONObject weaponAugmentsJson = json["WeaponAugments"];
		// Restores by position in enum order; surplus entries are ignored and augments past the
		// saved count keep their level.
		for (int i = 0; i < weaponAugmentsJson.Count && i < weaponAugments.Length; ++i) {
			weaponAugments[i].FromJson(weaponAugmentsJson[i]);
		}
	}

	#endregion
}

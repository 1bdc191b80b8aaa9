/*
 * Owns the game's single skill, the Click Pistol, which Awake builds with its six Fire Power
 * upgrades and exposes through a static instance. The static methods combine that skill's damage
 * with hero, achievement, artifact and active-ability bonuses into per-click damage, critical
 * chance and critical multiplier. They assume an Awake has already run.
 */
using UnityEngine;

public class Skills : MonoBehaviour
{
	public Sprite spriteFirePower;
	public Skill[] skills;

	private static Skills instance;

	/// <summary>
	/// The critical multiplier applies to skill damage plus the achievement bonus, and
	/// ExplosiveShots then multiplies on top of that.
	/// </summary>
	public static double GetClickDamage(bool isCritical)
	{
		double dmg = instance.skills[0].GetDamage();

		dmg += Achievements.GetAdditionalClickDamage();

		if (isCritical)
		{
			dmg *= GetCriticalMultiplier();
		}

		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.ExplosiveShots))
		{
			dmg *= Artifacts.GetExplosiveShotsMultiplier();
		}

		return dmg;
	}

	public static double GetCriticalMultiplier()
	{
		double criticalMultiplier = Heroes.GetCriticalMultiplier();

		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.Overcharged))
		{
			criticalMultiplier += Artifacts.GetAdditionalOverchargedMultiplier();
		}

		criticalMultiplier += Artifacts.GetAdditionalCriticalMultiplier();

		return criticalMultiplier;
	}

	public static bool GetIsCritical()
	{
		// Random.value lies in [0, 1], so a chance of 0.15 crits on about 15% of clicks and a
		// chance above 1 always crits.
		float threshold = GetCriticalChance();

		return (Random.value < threshold);
	}

	/// <summary>
	/// The bonuses are added first and AugmentedAim then scales the sum. E.g. 0.10 + 0.02 + 0.03 =
	/// 0.15, doubled to 0.30 by a factor of 2.
	/// </summary>
	public static float GetCriticalChance()
	{
		float threshold = Heroes.GetCriticalChance();

		threshold += (float)Achievements.GetAdditionalCriticalChance();

		threshold += Artifacts.GetAdditionalCriticalChance();

		if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.AugmentedAim))
		{
			threshold *= Artifacts.GetAdditionalAugmentedAim();
		}

		return threshold;
	}

	void Awake()
	{
		instance = this;

		// Setup Skill 1 (Click Pistol)
		skills = new Skill[1];
		skills[0] = new Skill();
		skills[0].name = "Click Pistol";
		skills[0].baseDamage = 1;
		skills[0].baseCost = 5;
		Skill skill = skills[0];
		// Ordered by required level, because Skill walks upgrades by index and compares each one's
		// levelRequired with the current level.
		Upgrade[] upgrades = new Upgrade[]
		{
			new Upgrade(10, "Fire Power", "2x Click Pistol Damage", spriteFirePower, new Upgrade.Mods{{Upgrade.Mod.ClickDamage, 2}}),
			new Upgrade(25, "Fire Power", "2x Click Pistol Damage", spriteFirePower, new Upgrade.Mods{{Upgrade.Mod.ClickDamage, 2}}),
			new Upgrade(50, "Fire Power", "2x Click Pistol Damage", spriteFirePower, new Upgrade.Mods{{Upgrade.Mod.ClickDamage, 2}}),
			new Upgrade(75, "Fire Power", "2x Click Pistol Damage", spriteFirePower, new Upgrade.Mods{{Upgrade.Mod.ClickDamage, 2}}),
			new Upgrade(100, "Fire Power", "3x Click Pistol Damage", spriteFirePower, new Upgrade.Mods{{Upgrade.Mod.ClickDamage, 3}}),
			new Upgrade(125, "Fire Power", "3x Click Pistol Damage", spriteFirePower, new Upgrade.Mods{{Upgrade.Mod.ClickDamage, 3}}),
		};

		skill.SetUpgrades(upgrades);
	}

	public static Skill GetClickPistolSkill()
	{
		return instance.skills[0];
	}

	public static void DoTimeWarp()
	{
		instance.skills[0].DoTimeWarp();
	}

	public JSONObject ToJson()
	{
		JSONObject json = new JSONObject();

		JSONObject jsonSkills = new JSONObject(JSONObject.Type.ARRAY);
		json.AddField("Skills", jsonSkills);
		foreach (Skill skill in skills)
		{
			jsonSkills.Add(skill.ToJson());
		}

		return json;
	}

	/// <summary>
	/// Entries are matched by position, in the order ToJson wrote them. An object without a
	/// "Skills" field leaves every skill as it was.
	/// </summary>
	public void FromJson(JSONObject json)
	{
		if (!json.HasField("Skills"))
		{
			return;
		}

		JSONObject jsonSkills = json["Skills"];

		for (int i = 0; i < skills.Length; i++)
		{
			skills[i].FromJson(jsonSkills[i]);
		}
	}
}

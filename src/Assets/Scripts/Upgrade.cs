/*
 * Describes one purchasable upgrade: its level requirement, cost, id and a dictionary of effect
 * mods, plus a three-step state whose changes fire UnityEvents. Purchase and
 * MakeAvailableForPurchase set the state and fire their event on every call, whatever the current
 * state. Upgrades that carry Promotion, Training or SpecOps mods count as rank increases, which
 * InfiniteUpgrades uses to count ranks.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class Upgrade
{
	public enum Mod
	{
		FireRate,
		HeroDPS,
		ClickDamage,
		Promotion,
		Training,
		SpecOps,
		Projectiles,
		CriticalDamage,
		CriticalChance,
		GoldFind,
		UnitedFront,
		Splash,
		Collider
	}

	/// <summary>
	/// Maps each mod to its amount. IncreasesRank looks only at which keys are present.
	/// </summary>
	public class Mods : Dictionary<Mod, double> { }

	public enum State
	{
		Unavailable,
		AvailableForPurchase,
		Purchased
	}

	public class UpgradeChangedEvent : UnityEvent { }

	public string shortName;
	public string description;
	public Func<string> descriptionDelegate;
	public Sprite sprite;
	public double cost;
	public int levelRequired;
	public Mods mods = new Mods();
	/// <summary>
	/// InfiniteUpgrades sets this to a 1-based running index across all cycles.
	/// </summary>
	public int upgradeId;

	public UpgradeChangedEvent onPurchased = new UpgradeChangedEvent();
	public UpgradeChangedEvent onAvailableForPurchase = new UpgradeChangedEvent();

	private State state = State.Unavailable;

	public Upgrade()
	{
	}

	public Upgrade(int levelRequired, string shortName, string description, Sprite sprite, Mods mods)
	{
		this.levelRequired = levelRequired;
		this.shortName = shortName;
		this.description = description;
		this.sprite = sprite;
		this.mods = mods;
	}

	public State GetState()
	{
		return state;
	}

	public bool IsPurchased()
	{
		return state == State.Purchased;
	}

	public void Purchase()
	{
		state = State.Purchased;
		onPurchased.Invoke();
	}

	public void MakeAvailableForPurchase()
	{
		state = State.AvailableForPurchase;
		onAvailableForPurchase.Invoke();
	}

	public bool IncreasesRank()
	{
		return mods.ContainsKey(Mod.Promotion) || mods.ContainsKey(Mod.Training) || mods.ContainsKey(Mod.SpecOps);
	}

	public bool UpgradeHasNegativeEffects()
	{
		// promotion, training and spec ops reduce fire rate (and projectiles, splash, critical burst)
		return IncreasesRank();
	}
}

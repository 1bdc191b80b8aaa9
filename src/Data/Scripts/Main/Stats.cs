/*
 * Keeps a fixed table of 25 named double counters, each of which raises onStatChanged when its
 * value actually changes. Counters are looked up by key, and every counter round-trips through
 * JSON as an invariant-culture string.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

public class Stats : MonoBehaviour
{
	public class Stat
	{
		public string key;
		public string name;
		private double _value;
		public StatEvent onStatChanged = new StatEvent();

		public Stat(string key, string displayName)
		{
			this.key = key;
			this.name = displayName;
		}

		public double value
		{
			get
			{
				return _value;
			}

			// Values at or above MAX_STAT_VALUE (1e301) are silently ignored and the old value is
			// kept; setting an equal value raises no event.
			set
			{
				if (value >= MAX_STAT_VALUE)
				{
					return;
				}

				if (_value != value)
				{
					_value = value;
					onStatChanged.Invoke(this);
				}
			}
		}

		public class StatEvent : UnityEvent<Stat> { }
	}

	static double MAX_STAT_VALUE = Math.Pow(10, 301);

	private Stat[] _stats;
	/// <summary>
	/// Built on first access, so the table is ready even before Awake. Keys are what callers and
	/// the save file use; names are display text.
	/// </summary>
	private Stat[] stats
	{
		get
		{
			if (_stats == null)
			{
				_stats = new Stat[]
				{
					new Stat("Total Time Warps", "Total Time Warps"),
					new Stat("Total Time Cubes", "Total Time Cubes"),
					new Stat("Max Arena", "Highest Wave Reached"),
					new Stat("Total Gold", "Total Gold Collected"),
					new Stat("Hoard Gold", "Max Gold Hoarded"),
					new Stat("Total Clicks", "Total Click Pistol Shots"),
					new Stat("Total Critical Strikes", "Total Critical Strikes"),
					new Stat("Total Kills", "Total Blocks Destroyed"),
					new Stat("Total Red Kills", "Total Red Blocks Destroyed"),
					new Stat("Total White Kills", "Total White Blocks Destroyed"),
					new Stat("Total Gold Kills", "Total Yellow Blocks Destroyed"),
					new Stat("Total Rainbow Kills", "Total Rainbow Blocks Destroyed"),
					new Stat("Total Rainbow Ball Kills", "Total Rainbow Balls Destroyed"),
					new Stat("Total Promotions", "Total Team Promotions"),
					new Stat("Total Upgrades", "Total Team Upgrades"),
					new Stat("Total Dimension Shifts", "Total Dimension Shifts"),
					new Stat("Max Team DPS", "Max Team DPS"),
					new Stat("Total Redos", "Total Redos"),
					new Stat("Timeline Time Cubes", "Time Cubes This Timeline"),
					new Stat("Timeline Max Time Cubes", "Max Time Cube Run"),
					new Stat("Timeline Max Wave", "Max Wave This Timeline"),
					new Stat("Max Spec Ops", "Highest Spec Ops Level"),
					new Stat("Total Weapon Cubes", "Total Weapon Cubes"),
					new Stat("Timeline Weapon Cubes", "Weapon Cubes This Timeline"),
					new Stat("Timeline Max Weapon Cubes", "Max Weapon Cube Run"),
				};
			}
			return _stats;
		}
	}

	public void SetStat(string statKey, double value)
	{
		// Linear search by key; an unknown key changes nothing.
		foreach (Stat stat in stats)
		{
			if (stat.key == statKey)
			{
				stat.value = value;
				break;
			}
		}
	}

	public Stat GetStat(string statKey)
	{
		foreach (Stat stat in stats)
		{
			if (stat.key == statKey)
			{
				return stat;
			}
		}

		// An unknown key returns null.
		return null;
	}

	public Stat[] GetStats()
	{
		return stats;
	}

	public JSONObject ToJson()
	{
		JSONObject json = new JSONObject();

		foreach (Stat stat in stats)
		{
			// "R" formatting round-trips the double exactly, and the invariant culture keeps the
			// decimal point independent of the device locale.
			json.AddField(stat.key, stat.value.ToString("R", CultureInfo.InvariantCulture));
		}

		return json;
	}

	public void FromJson(JSONObject json)
	{
		foreach (Stat stat in stats)
		{
			if (json.HasField(stat.key))
			{
				// A missing key keeps its counter's current value. Loaded values are made
				// non-negative by Math.Abs and parsed with the same invariant culture as ToJson.
				stat.value = Math.Abs(double.Parse(json[stat.key].str, CultureInfo.InvariantCulture));
			}
		}
	}
}

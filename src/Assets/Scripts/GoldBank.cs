/*
 * Keeps the player's gold behind static methods that act on the one instance set in Awake. The
 * total is stored as an ObscuredDouble, and the methods update stats, raise events and save to or
 * load from JSON. AddGold raises onGoldEarned on every call but groups onGoldChanged: it fires at
 * once, then again after 0.25 seconds only if the total changed in the meantime. The static
 * methods and events need Awake to have run first.
 */
using UnityEngine;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using System.Globalization;

public class GoldBank : MonoBehaviour
{
    #region EVENT SYSTEM
    public class GoldChangedEvent : UnityEvent { }
    public class GoldEarnedEvent : UnityEvent<double> { }
    public static GoldChangedEvent onGoldChanged = null;
    public static GoldEarnedEvent onGoldEarned;
    #endregion

    public Stats stats;
    public UIGoldAverage uiGoldAverage;

    ObscuredDouble totalGold = 0.0;
    Stats.Stat statTotalGold;
    Stats.Stat statHoardGold;
    private static GoldBank instance;
    /// <summary>
    /// Best average gold per second for the current timeline. It is loaded from JSON, cleared by a
    /// time warp and halved for offline earnings.
    /// </summary>
    private double timelineGoldPerSec;

    public static void AddGold(double newGold)
    {
        instance.totalGold += newGold;

        // A NaN total would break every comparison after it, so it is reset to zero.
        if (double.IsNaN(instance.totalGold))
        {
            instance.totalGold = 0;
        }

        instance.statTotalGold.value += newGold;
        // The hoard stat keeps the highest total held at any one time, not the amount earned.
        instance.statHoardGold.value = Math.Max(instance.statHoardGold.value, instance.totalGold);

        onGoldEarned.Invoke(newGold);

        // While a broadcast coroutine is pending, later additions don't start another, so a burst
        // of pickups causes at most two onGoldChanged calls.
        if (instance.broadcastGoldChanged == null)
        {
            instance.broadcastGoldChanged = instance.BroadcastGoldChanged();
            instance.StartCoroutine(instance.broadcastGoldChanged);
        }
    }

    System.Collections.IEnumerator broadcastGoldChanged;
    System.Collections.IEnumerator BroadcastGoldChanged()
    {
        onGoldChanged.Invoke();

        double before = totalGold;
        yield return new WaitForSeconds(0.25f);
        if(before != totalGold)
        {
            // Make sure we broadcast these changes at the end of the day
            onGoldChanged.Invoke();
        }

        // Clearing the handle lets the next AddGold start a new broadcast.
        broadcastGoldChanged = null;
    }

    public static bool CanAfford(double cost)
    {
        return instance.totalGold >= cost;
    }

    public static void RemoveGold(double amount)
    {
        // No lower bound is applied here; calling CanAfford first keeps the total from going
        // negative.
        instance.totalGold -= amount;
        onGoldChanged.Invoke();
    }

    public static double TotalGold()
    {
        return instance.totalGold;
    }

    void Awake()
    {
        instance = this;

        onGoldChanged = new GoldChangedEvent();
        onGoldEarned = new GoldEarnedEvent();
        statTotalGold = stats.GetStat("Total Gold");
        statHoardGold = stats.GetStat("Hoard Gold");
    }

    public static void DoTimeWarp()
    {
        // A time warp resets gold to the artifact starting amount and clears the timeline rate.
        instance.totalGold = Artifacts.GetStartingGold();
        instance.timelineGoldPerSec = 0;
        instance.uiGoldAverage.SetHighestAverageGoldPerSec(0);
    }

    public double GetOfflineGoldPerSec()
    {
        // Offline earnings are half of the timeline rate, so 100 per second gives 50.
        return timelineGoldPerSec * 0.5;
    }

    public JSONObject ToJson()
    {
        JSONObject obj = new JSONObject();

        // Gold
        obj.AddField("totalGold", totalGold.ToString("R", CultureInfo.InvariantCulture));

        // Highest gold per sec timeline
        obj.AddField("timelineGoldPerSec", UIGoldAverage.GetHighestAverageGoldPerSec().ToString("R", CultureInfo.InvariantCulture));

        return obj;
    }

    public void FromJson(JSONObject json)
    {
        // Gold
        totalGold = double.Parse(json["totalGold"].str, CultureInfo.InvariantCulture);

        // Highest gold per sec timeline
        if (json.HasField("timelineGoldPerSec"))
        {
            timelineGoldPerSec = double.Parse(json["timelineGoldPerSec"].str, CultureInfo.InvariantCulture);
            uiGoldAverage.SetHighestAverageGoldPerSec(timelineGoldPerSec);
        }
    }
}

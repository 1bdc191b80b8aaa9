/*
 * Holds the player's spendable time cubes and the reward pending for the current timeline. Its
 * static calls all go through the one instance set in Awake, so that Awake must run before any of
 * them. Rewards build up during a timeline. A time warp or a respec moves the reward into the
 * balance, resets the other game systems, saves, and reloads the Arena scene.
 */
using UnityEngine;
using UnityEngine.Events;
using CodeStage.AntiCheat.ObscuredTypes;

public class NewGamePlus : MonoBehaviour
{
    public static UnityEvent onTimeCubesChanged = null;
    public UnityEvent onTimeCubesRewardChanged = new UnityEvent();

    public Stats stats;
    public SaveLoad saveLoad;

    private ObscuredULong timeCubes = 0;
    private ObscuredULong timeCubesReward = 0;

    private Stats.Stat statTotalTimeCubes;
    private Stats.Stat statTotalTimeWarps;
    private Stats.Stat statTimelineTimeCubes;
    private Stats.Stat statTimelineMaxTimeCubes;
    private Stats.Stat statTotalRedos;

    private static NewGamePlus instance;

    void Awake()
    {
        instance = this;
        // A new event is made on each Awake, so listeners added to the previous event are lost
        // once the scene reloads.
        onTimeCubesChanged = new UnityEvent();

        statTotalTimeCubes = stats.GetStat("Total Time Cubes");
        statTotalTimeWarps = stats.GetStat("Total Time Warps");
        statTimelineTimeCubes = stats.GetStat("Timeline Time Cubes");
        statTimelineMaxTimeCubes = stats.GetStat("Timeline Max Time Cubes");
        statTotalRedos = stats.GetStat("Total Redos");
    }

    public static void AddTimeCubesReward(ulong count)
    {
        instance.timeCubesReward += count;

        instance.statTimelineTimeCubes.value += count;
        // The timeline's best is kept as a running maximum: with 40 earned this timeline and a max
        // of 30, the max becomes 40.
        if (instance.statTimelineMaxTimeCubes.value < instance.statTimelineTimeCubes.value)
        {
            instance.statTimelineMaxTimeCubes.value = instance.statTimelineTimeCubes.value;
        }

        instance.onTimeCubesRewardChanged.Invoke();
    }

    public ulong GetTimeCubesReward()
    {
        return timeCubesReward;
    }

    public ulong GetTotalTimeCubes()
    {
        return timeCubes;
    }

    public static bool CanAfford(ulong cost)
    {
        return instance.timeCubes >= cost;
    }

    public static void RemoveTimeCubes(ulong count)
    {
        // Clamps at zero rather than letting the unsigned balance wrap: removing 7 from 5 leaves
        // 0.
        if (count >= instance.timeCubes)
        {
            instance.timeCubes = 0;
        }
        else
        {
            instance.timeCubes -= count;
        }
        onTimeCubesChanged.Invoke();
    }

    public static double GetTimeCubeDPSMultiplier()
    {
        // Each owned cube adds ten percent: 25 cubes give 1 + 0.1 × 25 = 3.5.
        return 1.0 + 0.1 * (ulong)instance.timeCubes;
    }

    public void DoTimeWarp()
    {
        statTotalTimeWarps.value += 1;
        NewTimeline();
    }

    // Pays out this timeline's reward and restarts the timeline at the start wave.
    private void NewTimeline()
    {
        // The reward joins the balance before it is zeroed: a balance of 10 and a reward of 4 give
        // 14.
        timeCubes += timeCubesReward;
        statTotalTimeCubes.value += (ulong)timeCubesReward;
        timeCubesReward = 0;
        statTimelineTimeCubes.value = 0;

        Arena.DoTimeWarp();
        Heroes.DoTimeWarp();
        GoldBank.DoTimeWarp();
        Skills.DoTimeWarp();
        ActiveAbilities.DoTimeWarp();
        WeaponCubeBank.DoTimeWarp();

        onTimeCubesChanged.Invoke();
        // Saving comes after every reset above, so the save holds the new timeline's state before
        // the scene reloads.
        saveLoad.Save();
        Application.LoadLevel("Arena");
    }

    // Called by Artifacts.Respec once every artifact is back at level 0: every cube earned is spendable again,
    // and the new timeline pays out this timeline's reward and restarts at the (now level 0) start wave, wave 1.
    public static void Respec()
    {
        instance.timeCubes = (ulong)instance.statTotalTimeCubes.value;
        instance.statTotalRedos.value += 1;
        instance.NewTimeline();
    }

    public JSONObject ToJson()
    {
        JSONObject obj = new JSONObject();
        obj.AddField("timeCubes", timeCubes.ToString());
        obj.AddField("timeCubesReward", timeCubesReward.ToString());
        return obj;
    }

    public void FromJson(JSONObject json)
    {
        timeCubes = ulong.Parse(json["timeCubes"].str);
        // A save without timeCubesReward leaves the current reward unchanged.
        if (json.HasField("timeCubesReward"))
        {
            timeCubesReward = ulong.Parse(json["timeCubesReward"].str);
        }
    }
}

/*
 * Runs the player's ten timed abilities: each one is unlocked in a fixed order, moves through a
 * ready, active and recharging cycle, and can be fired by key, by group or all at once. Awake
 * builds the abilities and keeps the component in a static instance, which every static method
 * uses. Start hooks arena and artifact events. Update then advances each purchased ability every
 * frame, and boss kills or rainbow bonuses grant free half-length activations. Purchases,
 * dimension shifts and recharge deadlines are saved to JSON as wall-clock ticks and restored from
 * it, and a time warp clears them.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using System.Collections;
using CodeStage.AntiCheat.ObscuredTypes;

public class ActiveAbilities : MonoBehaviour
{
    public Sprite[] abilitySprites;

    private Ability[] abilities;

    public Stats stats;

    /// <summary>
    /// Nothing in this class reads or writes this field.
    /// </summary>
    static int lastAbilityUsed;

    /// <summary>
    /// Number of abilities bought so far. Abilities are bought strictly in array order, so index i
    /// is owned exactly when i is below this count, and every loop over owned abilities stops at
    /// it.
    /// </summary>
    ObscuredInt curPurchasedAbilities = 0;

    /// <summary>
    /// Dimension Shift activations in the current timeline. GetDimensionShiftMultiplier compounds
    /// once per shift, and DoTimeWarp resets it to zero.
    /// </summary>
    ObscuredInt curDimensionShifts = 0;

    public AbilityChangedEvent onAbilityChanged = new AbilityChangedEvent();

    public enum AbilityType 
    {
        /// <summary>
        /// Each value equals the array index that Awake gives the matching ability, so casting an
        /// AbilityType indexes the abilities array directly.
        /// </summary>
        AutomaticFire = 0,
        SpreadShots = 1,
        TeamWork = 2,
        AugmentedAim = 3,
        Overcharged = 4,
        GoldRush = 5,
        DimensionShift = 6,
        ExplosiveShots = 7,
        PunchThrough = 8,
        Cooldown = 9
    }

    public class AbilityChangedEvent : UnityEvent { }

    /// <summary>
    /// One ability's timers. deactivateTime and rechargedTime are absolute Time.time deadlines.
    /// State only changes in UpdateAbility or in the activation and setter methods, and the three
    /// events report each transition.
    /// </summary>
    public class Ability : Upgrade
    {
        public enum State 
        {
            Ready,
            Active,
            Recharging,
        }

        public class AbilityChangedEvent : UnityEvent { }

        public int baseDurationSeconds;
        public int baseRechargeSeconds;
        public int durationSeconds;
        public int rechargeSeconds;
        public string quickKey;

        State state;

        float deactivateTime;
        float rechargedTime;

        public AbilityChangedEvent onActivated = new AbilityChangedEvent();
        public AbilityChangedEvent onRecharging = new AbilityChangedEvent();
        public AbilityChangedEvent onReady = new AbilityChangedEvent();

        public State GetState() 
        {
            return state;
        }

        /// <summary>
        /// Truncates toward zero and never goes negative, so an already expired deadline reports 0
        /// rather than a negative count.
        /// </summary>
        public int GetSecondsUntilRecharged() 
        {
            if (Time.time > rechargedTime) {
                return 0;
            }
            return (int)(rechargedTime - Time.time);
        }

        /// <summary>
        /// Used when loading a save. A zero or negative remainder makes the ability Ready at once.
        /// A positive one sets a fresh deadline from the current Time.time, for example 400 gives
        /// now + 400.
        /// </summary>
        public void SetSecondsUntilRecharged(int seconds)
        {
            if (seconds <= 0) {
                rechargedTime = 0;
                state = State.Ready;
                onReady.Invoke();
            }
            else
            {
                rechargedTime = Time.time + seconds;
                state = State.Recharging;
                onRecharging.Invoke();
            }
        }

        /// <summary>
        /// Fraction of the current phase still left, used as a progress value. For example, 15 s
        /// left of a 30 s duration gives 0.5. Zero-duration abilities report 0 while active.
        /// </summary>
        public float GetNormalizedTimeRemaining() 
        {
            if (state == State.Active && durationSeconds > 0) {
                return (deactivateTime - Time.time) / durationSeconds;
            } else if (state == State.Recharging) {
                return (rechargedTime - Time.time) / rechargeSeconds;
            }
            return 0;
        }

        /// <summary>
        /// Works only from Ready. Recharge starts counting when the active period ends: activated
        /// at t=100 with a 30 s duration and 60 s recharge, it deactivates at 130 and is ready
        /// again at 190.
        /// </summary>
        public void Activate() 
        {
            if (state != State.Ready) {
                return;
            }

            deactivateTime = Time.time + durationSeconds;
            rechargedTime = deactivateTime + rechargeSeconds;

            state = State.Active;

            onActivated.Invoke();
        }

        /// <summary>
        /// Grants half the duration, using integer division, without checking state or touching
        /// rechargedTime. If already active it adds to the current deadline: with 10 s left and a
        /// 30 s duration, 15 more gives 25 s. Otherwise it gives 15 s from now. If the recharge
        /// deadline has already passed, the ability goes Recharging and then Ready on the next two
        /// updates after it ends.
        /// </summary>
        public void ActivateFree() 
        {
            deactivateTime = Mathf.Max(Time.time + (durationSeconds / 2), deactivateTime + (durationSeconds / 2));

            state = State.Active;

            onActivated.Invoke();
        }

        /// <summary>
        /// Called every frame for owned abilities. Each call makes at most one transition, and
        /// Ready is left only by activation.
        /// </summary>
        public void UpdateAbility() 
        {
            switch(state) 
            {
                case State.Active:
                    if (Time.time >= deactivateTime) {
                        state = State.Recharging;
                        onRecharging.Invoke();
                    }
                    break;
                case State.Recharging:
                    if (Time.time >= rechargedTime) {
                        state = State.Ready;
                        onReady.Invoke();
                    }
                    break;
            }
        }

        /// <summary>
        /// Whole seconds left in the current phase. When Ready it returns the full duration, so a
        /// caller can show how long an activation would last.
        /// </summary>
        public int GetRemainingSeconds()
        {
            if (state == State.Active)
            {
                return (int)(deactivateTime - Time.time);
            }
            else if (state == State.Recharging)
            {
                return (int)(rechargedTime - Time.time);
            }
            return durationSeconds;
        }

        /// <summary>
        /// Pulls the recharge deadline earlier. If it drops below Time.time, the next UpdateAbility
        /// makes a recharging ability Ready.
        /// </summary>
        public void ReduceCooldown(int seconds)
        {
            rechargedTime -= seconds;
        }

        public void DoTimeWarp()
        {
            rechargedTime = 0;
        }

        /// <summary>
        /// Applies artifact bonuses. Zero-duration abilities stay zero so they keep acting
        /// instantly. Recharge is floored after scaling: a 600 s base with a 0.75 mod gives 450 s.
        /// </summary>
        public void Recalculate(int durationAddSeconds, float rechargeMod)
        {
            if (baseDurationSeconds > 0)
            {
                durationSeconds = baseDurationSeconds + durationAddSeconds;
            }
            else
            {
                durationSeconds = 0;
            }
            rechargeSeconds = Mathf.FloorToInt((float)baseRechargeSeconds * rechargeMod);
        }

        /// <summary>
        /// Restores an active period after the app resumes. Non-positive times are ignored, and
        /// rechargedTime is left as it was.
        /// </summary>
        public void SetActiveTime(float newTime)
        {
            if (newTime > 0)
            {
                deactivateTime = Time.time + newTime;
                state = State.Active;
                onActivated.Invoke();
            }
        }
    }

    static ActiveAbilities instance = null;

    /// <summary>
    /// Remaining active seconds saved per ability index while the app is paused. The size matches
    /// the ten abilities.
    /// </summary>
    private float[] abilityTimeRemaining = new float[10];

    Stats.Stat statTotalDimensionShifts;
    /// <summary>
    /// Set by either boss kill and consumed by the next enemy spawn, so the free activation happens
    /// when the following wave starts.
    /// </summary>
    bool bossJustDestroyed = false;

    public UIAlerts uiAlerts;

    void Awake() 
    {
        // Static accessors read this reference, so they need Awake to have run first.
        instance = this;

        abilities = new Ability[10];

        int id = 0;

        abilities[id] = new Ability();
        abilities[id].shortName = "Automatic Fire";
        // Descriptions are built when requested, so they show the current artifact bonuses rather
        // than values fixed at startup.
        abilities[id].descriptionDelegate = 
            () => { return string.Format("Automatically fire {0} times per second for {1} seconds", Artifacts.GetRapidFireBulletsPerSecond(), 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 1 * 60;
        // abilitySprites is indexed by id, so the inspector array needs at least ten entries in
        // AbilityType order.
        abilities[id].sprite = abilitySprites[id];
        // Because abilities are bought in order, the cost stored on ability id equals what
        // LevelUpCost charges when id abilities are already owned.
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        // Keys "1" to "9" map to ids 0 to 8. Update compares this string with Input.GetKeyDown,
        // and ActivateAbilityGroup compares it with its groupId.
        abilities[id].quickKey = (id + 1).ToString();

        id = 1;
        abilities[id] = new Ability();
        abilities[id].shortName = "Spread Shots";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("Click Pistol does spread attack for {0} seconds", 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 3 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();

        id = 2;
        abilities[id] = new Ability();
        abilities[id].shortName = "Team Work";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("{0}x Team DPS for {1} seconds", Artifacts.GetTeamWorkDPSMultiplier(), 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 10 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();

        id = 3;
        abilities[id] = new Ability();
        abilities[id].shortName = "Augmented Aim";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("{0}x Critical Strike chance for {1} seconds", Artifacts.GetAdditionalAugmentedAim().ToString("0.0"), 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 30 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();

        id = 4;
        abilities[id] = new Ability();
        abilities[id].shortName = "Overcharged";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("{0}x Critical Strike multiplier for {1} seconds", Artifacts.GetAdditionalOverchargedMultiplier(), 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 30 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();

        id = 5;
        abilities[id] = new Ability();
        abilities[id].shortName = "Gold Rush";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("{0}x Gold dropped for {1} seconds", Artifacts.GetGoldRushMultiplier(), 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 30 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();

        id = 6;
        abilities[id] = new Ability();
        abilities[id].shortName = "Dimension Shift";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("Increase Team DPS by {0}% for the duration of this timeline", ((Artifacts.GetDimensionShiftMultiplier()-1d) * 100).ToString("0")); };
        // Zero duration makes activation instantaneous: Activate sets deactivateTime to now, so
        // the next update moves it into its long recharge. Its effect comes from the onActivated
        // listener.
        abilities[id].baseDurationSeconds = 0;
        abilities[id].baseRechargeSeconds = 8 * 60 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();
        abilities[id].onActivated.AddListener(OnDimensionShiftActivated);

        id = 7;
        abilities[id] = new Ability();
        abilities[id].shortName = "Explosive Shots";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("{0}x Click Pistol damage for {1} seconds", Artifacts.GetExplosiveShotsMultiplier(), 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 60 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();

        id = 8;
        abilities[id] = new Ability();
        abilities[id].shortName = "Punchthrough";
        abilities[id].descriptionDelegate = 
            () => { return string.Format("Click Pistol punches through multiple enemies for {0}s", 30 + Artifacts.GetAbilityDurationAddSeconds()); };
        abilities[id].baseDurationSeconds = 30;
        abilities[id].baseRechargeSeconds = 60 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        abilities[id].quickKey = (id + 1).ToString();

        id = 9;
        abilities[id] = new Ability();
        abilities[id].shortName = "Cooldown";
        abilities[id].descriptionDelegate = 
            () => { return "Reduce all cooldowns by 1 hour"; };
        abilities[id].baseDurationSeconds = 0;
        abilities[id].baseRechargeSeconds = 60 * 60;
        abilities[id].sprite = abilitySprites[id];
        abilities[id].cost = GetCostForLevel(id);
        abilities[id].levelRequired = -1;
        // Cooldown is bound to "0" instead of "10", which is not a single key.
        abilities[id].quickKey = "0";
        // With zero duration, each activation only runs OnCooldownActivated once and then
        // recharges.
        abilities[id].onActivated.AddListener(OnCooldownActivated);

        statTotalDimensionShifts = stats.GetStat("Total Dimension Shifts");
    }

    void Start()
    {
        Arena.onMajorBossDestroyed.AddListener(OnMajorBossDestroyed);
        Arena.onMiniBossDestroyed.AddListener(OnMiniBossDestroyed);
        Arena.onEnemySpawned.AddListener(OnEnemySpawned);
        Artifacts.onArtifactChanged.AddListener(OnArtifactChanged);
        // Runs after every Awake has built the abilities, so artifact modifiers apply before the
        // first Update.
        Recalculate();
    }

    void OnArtifactChanged()
    {
        Recalculate();
    }

    void Recalculate()
    {
        int addTime = Artifacts.GetAbilityDurationAddSeconds();
        float rechargeMod = Artifacts.GetAbilityRechargeMod();
        for(int i=0; i<abilities.Length; i++)
        {
            abilities[i].Recalculate(addTime, rechargeMod);
        }
    }

    void Update()
    {
        // Only owned abilities are ticked or respond to their number keys. Unowned ones keep
        // whatever timers they hold.
        for (int id = 0; id < curPurchasedAbilities; ++id)
        {
            var ability = abilities[id];
            ability.UpdateAbility();
            if (Input.GetKeyDown(ability.quickKey))
            {
                ability.Activate();
            }
        }

        // Space fires every owned ability except Dimension Shift and Cooldown, through
        // ActivateAll.
        if(Input.GetKeyDown(KeyCode.Space))
        {
            ActivateAll();
        }
    }

    /// <summary>
    /// On pause, only active abilities record their remaining whole seconds, and others store 0. On
    /// resume, after a half-second wait, each stored positive value is re-applied through
    /// SetActiveTime and then cleared, so one pause is restored only once.
    /// </summary>
    IEnumerator OnApplicationPause(bool pauseStatus)
    {
        if(pauseStatus)
        {
            int abilityIndex = 0;
            while(abilityIndex < curPurchasedAbilities)
            {
                if (abilities[abilityIndex].GetState() == Ability.State.Active)
                {
                    abilityTimeRemaining[abilityIndex] = abilities[abilityIndex].GetRemainingSeconds();
                }
                else
                {
                    abilityTimeRemaining[abilityIndex] = 0f;
                }
                ++abilityIndex;
            }
        }
        else
        {
            yield return new WaitForSeconds(0.5f);
            int abilityIndex = 0;
            while (abilityIndex < curPurchasedAbilities)
            {
                if(abilityTimeRemaining[abilityIndex] > 0f)
                {
                    abilities[abilityIndex].SetActiveTime(abilityTimeRemaining[abilityIndex]);
                }
                
                abilityTimeRemaining[abilityIndex] = 0f;
                ++abilityIndex;
            }
        }
    }

    /// <summary>
    /// Activates every owned ability whose quickKey equals groupId. Abilities that are not Ready
    /// ignore the call.
    /// </summary>
    public static void ActivateAbilityGroup(string groupId)
    {
        for (int id = 0; id < instance.curPurchasedAbilities; ++id)
        {
            var ability = instance.abilities[id];
            if (ability.quickKey == groupId)
            {
                ability.Activate();
            }
        }
    }

    public static void ActivateAll()
    {
        // should be valid only if they have been purchased
        int[] quickable = new int[] { 0, 1, 2, 3, 4, 5, 7, 8 };
        for(int i = 0; i< quickable.Length; ++i)
        {
            // Ids are owned in order, so comparing with the purchase count is the ownership test.
            if(quickable[i] < instance.curPurchasedAbilities)
            {
                instance.abilities[quickable[i]].Activate();
            }
        }
    }

    void OnMajorBossDestroyed()
    {
        bossJustDestroyed = true;
    }

    void OnMiniBossDestroyed()
    {
        bossJustDestroyed = true;
    }

    void OnEnemySpawned()
    {
        if(bossJustDestroyed)
        {
            bossJustDestroyed = false;
            ActivateAbilitiesForFree();
        }
    }

    void ActivateAbilitiesForFree()
    {
        // With nothing owned there is no reward to give, so the alert is skipped too.
        if (curPurchasedAbilities == 0)
        {
            return;
        }

        uiAlerts.ShowMessage("Boss Defeated Reward", "Maximum Damage");

        // should be valid only if they have been purchased
        int[] quickable = new int[] { 0, 1, 2, 3, 4, 5, 7, 8 };
        for (int i = 0; i < quickable.Length; ++i)
        {
            if (quickable[i] < curPurchasedAbilities)
            {
                // Free activations ignore state and recharge, so they stack onto active abilities
                // as ActivateFree describes.
                abilities[quickable[i]].ActivateFree();
            }
        }
    }

    /// <summary>
    /// Same free half-length activation as the boss reward, but it always shows its alert, even
    /// when nothing is owned.
    /// </summary>
    public static void RainbowMaximumDamage()
    {
        instance.uiAlerts.ShowMessage("Rainbow Bonus", "Maximum Damage");

        // should be valid only if they have been purchased
        int[] quickable = new int[] { 0, 1, 2, 3, 4, 5, 7, 8 };
        for (int i = 0; i < quickable.Length; ++i)
        {
            if (quickable[i] < instance.curPurchasedAbilities)
            {
                instance.abilities[quickable[i]].ActivateFree();
            }
        }
    }

    public static Ability[] GetAbilities()
    {
        return instance.abilities;
    }

    public static bool IsAbilityActive(AbilityType abilityType)
    {
        // Reports state only and does not check ownership. Unowned abilities stay Ready unless a
        // loaded save changed their timers.
        return instance.abilities[(int)abilityType].GetState() == Ability.State.Active;
    }

    public static Ability GetAbility(AbilityType abilityType)
    {
        return instance.abilities[(int)abilityType];
    }

    /// <summary>
    /// Price of the next ability in the purchase order.
    /// </summary>
    public static double LevelUpCost()
    {
        return instance.GetCostForLevel(instance.curPurchasedAbilities);
    }

    /// <summary>
    /// Grows 90-fold per level: 250 for the first ability, 22,500 for the second and 2,025,000 for
    /// the third.
    /// </summary>
    double GetCostForLevel(int level)
    {
        return Math.Floor(250.0 * Math.Pow(90.0, level));
    }

    public static void BuyAbility()
    {
        double cost = LevelUpCost();
        if(GoldBank.CanAfford(cost))
        {
            GoldBank.RemoveGold(cost);
            // The count is raised first, so count - 1 is the newly bought index and count is the
            // next one to offer, if any remain.
            instance.curPurchasedAbilities++;
            instance.abilities[instance.curPurchasedAbilities-1].Purchase();
            if ((int)instance.curPurchasedAbilities < instance.abilities.Length)
            {
                instance.abilities[instance.curPurchasedAbilities].MakeAvailableForPurchase();
            }
            // Listeners are told only after a successful purchase. An unaffordable attempt changes
            // nothing and raises no event.
            instance.onAbilityChanged.Invoke();
        }
    }

    public static int GetPurchasedAbilityTotal()
    {
        return instance.curPurchasedAbilities;
    }

    void OnCooldownActivated()
    {
        // Cuts every other owned ability's recharge deadline by one hour. Cooldown skips itself so
        // its own recharge still runs in full.
        for(int i=0; i<curPurchasedAbilities; ++i)
        {
            if(i == (int)AbilityType.Cooldown)
            {
                continue;
            }
            abilities[i].ReduceCooldown(60 * 60);
        }
    }

    void OnDimensionShiftActivated()
    {
        curDimensionShifts++;
        statTotalDimensionShifts.value++;
        VirtualPS.DimensionShift();
    }

    public static double GetDimensionShiftMultiplier()
    {
        double multiplier = 1;
        // Compounds once per shift: with a per-shift multiplier of 1.5, two shifts give 2.25 and
        // none gives 1.
        for(int i=0; i<instance.curDimensionShifts; ++i)
        {
            multiplier *= Artifacts.GetDimensionShiftMultiplier();
        }
        return multiplier;
    }

    public static int GetDimensionShifts()
    {
        return instance.curDimensionShifts;
    }

    /// <summary>
    /// Resets a timeline: ownership and shift count go to zero and every recharge deadline is
    /// cleared. Ability states are not changed here.
    /// </summary>
    public static void DoTimeWarp()
    {
        instance.curPurchasedAbilities = 0;
        instance.curDimensionShifts = 0;
        for(int i=0; i<instance.abilities.Length; ++i)
        {
            instance.abilities[i].DoTimeWarp();
        }
        instance.Recalculate();
    }

    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject();
        // Obscured counters are cast to plain ints before saving.
        json.AddField("curPurchasedAbilities", (int)curPurchasedAbilities);
        json.AddField("curDimensionShifts", (int)curDimensionShifts);

        JSONObject rechargeTimes = new JSONObject(JSONObject.Type.ARRAY);
        json.AddField("RechargeTimes", rechargeTimes);

        // Saves all ten abilities, owned or not, as absolute DateTime tick strings. A finished
        // recharge is saved as the current time, so it loads as Ready.
        for (int i = 0; i < abilities.Length; ++i)
        {
            var endTime = DateTime.Now.AddSeconds(abilities[i].GetSecondsUntilRecharged()).Ticks;
            rechargeTimes.Add(endTime.ToString());
        }

        return json;
    }

    public void FromJson(JSONObject json)
    {
        // Fields are read in the order ToJson writes them. curDimensionShifts is optional and
        // keeps its current value when the field is missing.
        curPurchasedAbilities = (int)json["curPurchasedAbilities"].n;
        if(json.HasField("curDimensionShifts"))
        {
            curDimensionShifts = (int)json["curDimensionShifts"].n;
        }

        // Re-marks the first N abilities as purchased and offers the next one, repeating what
        // BuyAbility would have done step by step.
        for (int i = 0; i < curPurchasedAbilities; ++i)
        {
            abilities[i].Purchase();
        }

        if ((int)instance.curPurchasedAbilities < instance.abilities.Length)
        {
            abilities[curPurchasedAbilities].MakeAvailableForPurchase();
        }

        if (json.HasField("RechargeTimes"))
        {
            int index = 0;
            // Entries are matched to abilities by position. Each saved wall-clock deadline becomes
            // a remainder from now: 600 s left when saved and loaded 200 s later gives 400. A
            // deadline already passed gives Ready.
            foreach(JSONObject rechargeTime in json["RechargeTimes"])
            {
                var ticks = long.Parse(rechargeTime.str);
                var dif = new TimeSpan(ticks - DateTime.Now.Ticks);
                abilities[index].SetSecondsUntilRecharged((int)dif.TotalSeconds);
                ++index;
            }
        }

        // Modifiers are reapplied after loading, and listeners are then told the purchase state
        // changed.
        Recalculate();
        onAbilityChanged.Invoke();
    }
}

/*
 * Persists the whole game as one encrypted JSON document. Save collects each component's ToJson
 * under a fixed key, encrypts the result and hands it to ProfileManager. Load, run from Awake,
 * decrypts that string and passes each key present to the matching FromJson. Load then measures
 * the time since the stored SaveTicks and credits gold, kill stats and an idle-summary animation
 * for the time away. Import checks a pasted string before storing it and reloading the Arena
 * scene, and ResetAllProgress overwrites the save with only the creation date and timestamp.
 */
using UnityEngine;
using System;

public class SaveLoad : MonoBehaviour
{
		public Arena arena;
    public Heroes heroes;
    public GoldBank goldBank;
    public Skills skills;
    public ActiveAbilities activeAbilities;
    public Stats stats;
    public NewGamePlus newGamePlus;
    public Artifacts artifacts;
    public WeaponCubeBank weaponCubeBank;
    public WeaponAugments weaponAugments;

    /// <summary>
    /// Creation time of the save; it is written back by both Save and ResetAllProgress, so uniqueId
    /// stays the same for one profile.
    /// </summary>
    private DateTime saveFileCreationDate;
    public Animator leftPanelsAnimator;
    /// <summary>
    /// Derived from the creation date's ticks cast to int, which keeps only the low 32 bits, so it
    /// can be negative.
    /// </summary>
    public static int uniqueId = 0;
    /// <summary>
    /// Gold credited for the last offline period by Load; it keeps its previous value when Load
    /// skips the offline calculation.
    /// </summary>
    static double idleGoldEarned;

    public static double GetIdleGoldEarned()
    {
        return idleGoldEarned;
    }
    


    void Awake()
    {
        // Defaults for a fresh game; Load replaces both values when the save carries a creation
        // date.
        saveFileCreationDate = DateTime.Now;
        uniqueId = (int)saveFileCreationDate.Ticks;

        Load();
    }

    public string GetSaveFileStr()
    {
        return ProfileManager.LoadGame();
    }

    /// <summary>
    /// Valid means only that the string decrypts, parses as JSON and has an "Arena" field; any
    /// exception along the way is logged and yields false.
    /// </summary>
    bool IsValidSaveStr(string saveFileStr)
    {
        bool success = false;

        try
        {
            saveFileStr = Decrypt(saveFileStr);

            JSONObject json = new JSONObject(saveFileStr);
            if (json.HasField("Arena"))
            {
                success = true;
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
            success = false;
        }

        return success;
    }

    public bool Import(string saveFileStr)
    {
        if (IsValidSaveStr(saveFileStr))
        {
            // The string is stored still encrypted, exactly as imported, with the forced flag set
            // to true.
            ProfileManager.SaveGame(GetVersion(), saveFileStr, true);
            Application.LoadLevel("Arena");
            return true;
        }

        return false;
    }

    /// <summary>
    /// Tags a save with the player's time-warp count and current arena index.
    /// </summary>
    private Version GetVersion()
    {
        int timeWarps = (int)stats.GetStat("Total Time Warps").value;
        int arenaIndex = Arena.GetCurArenaIndex();
        return new Version(timeWarps, arenaIndex);
    }

    public void Load()
    {
        var savefile = ProfileManager.LoadGame();
        // No stored save, so the fresh creation date and every component's default state are kept.
        if (savefile == string.Empty)
        {
            return;
        }

        try
        {
            savefile = Decrypt(savefile);
        }
        catch (Exception e)
        {
            UnityEngine.Debug.Log(e.ToString());
            return;
        }

        JSONObject json = new JSONObject(savefile);

        if (json.HasField("saveFileCreationDate"))
        {
            saveFileCreationDate = new DateTime(long.Parse(json["saveFileCreationDate"].str));
            uniqueId = (int)saveFileCreationDate.Ticks;
        }
        
        // Artifacts are restored first because Skills.FromJson ends in Skill.RecalculateDamage,
        // which reads Artifacts.GetClickDamageMultiplier, so that read comes after artifacts are
        // loaded. A missing key leaves its component untouched.
        if (json.HasField("Artifacts"))
        {
            artifacts.FromJson(json["Artifacts"]);
        }

        if (json.HasField("Arena"))
        {
            arena.FromJson(json["Arena"]);
        }

        if (json.HasField("Heroes"))
        {
            heroes.FromJson(json["Heroes"]);
        }

        if (json.HasField("GoldBank"))
        {
            goldBank.FromJson(json["GoldBank"]);
        }

        if (json.HasField("Skills"))
        {
            skills.FromJson(json["Skills"]);
        }

        if (json.HasField("ActiveAbilities"))
        {
            activeAbilities.FromJson(json["ActiveAbilities"]);
        }

        if (json.HasField("Stats"))
        {
            stats.FromJson(json["Stats"]);
        }

        if (json.HasField("NewGamePlus"))
        {
            newGamePlus.FromJson(json["NewGamePlus"]);
        }

        if (json.HasField("WeaponAugments"))
        {
            weaponAugments.FromJson(json["WeaponAugments"]);
        }

        if (json.HasField("WeaponCubeBank"))
        {
            weaponCubeBank.FromJson(json["WeaponCubeBank"]);
        }

        // This runs after heroes, the gold bank and stats are restored, since it reads their
        // loaded values.
        if (json.HasField("SaveTicks"))
        {
            long saveTicks = long.Parse(json["SaveTicks"].str);
            TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - saveTicks);

            double offlineSecs = timeSpan.TotalSeconds;
            // A clock set backwards gives negative seconds, which the offlineSecs > 0 check below
            // skips.
            if (timeSpan.TotalDays > 2.0) //Limit idle gold calculations to 48 hours
            {
                offlineSecs = 172800.0;
            }

            if (offlineSecs > 0.0)
            {
                double dpsOffMult = 0.5;
                double idleDamage = Heroes.GetDPS() * offlineSecs * dpsOffMult;
                // Offline gold per second is used first, and gold is derived from idle damage only
                // when that gives zero. E.g. DPS 100 over 3600 s at half rate gives 180000 damage,
                // so 180000 / 15 = 12000 gold before the hero and artifact gold-find multipliers.
                idleGoldEarned = goldBank.GetOfflineGoldPerSec() * offlineSecs;
                if (idleGoldEarned == 0.0)
                {
                    idleGoldEarned = idleDamage;
                    idleGoldEarned /= 15.0;
                    idleGoldEarned *= Heroes.GetGoldFindMultiplier();
                    idleGoldEarned *= Artifacts.GetGoldFindMultiplier();
                }

                double curHP = Arena.GetArenaHP(Arena.GetCurArenaIndex());

                if (idleDamage > 0.0 && curHP > 0.0)
                {
                    // Blocks killed is idle damage over the current arena HP, capped at one block
                    // per four offline seconds. E.g. 180000 damage at 500 HP gives 360 blocks (the
                    // cap is 900), so the under-1000 branch adds 720 red and 360 white kills.
                    long numBlocks = (long)(idleDamage / curHP);
                    numBlocks = Math.Min(numBlocks, (long)(offlineSecs * 0.25));

                    if (curHP < 1000L)
                    {
                        stats.GetStat("Total Red Kills").value += numBlocks * 2L;
                        stats.GetStat("Total White Kills").value += numBlocks * 1L;
                    }
                    else if (curHP < 10000L)
                    {
                        stats.GetStat("Total Red Kills").value += numBlocks * 6L;
                        stats.GetStat("Total White Kills").value += numBlocks * 3L;
                    }
                    else if (curHP < 100000L)
                    {
                        stats.GetStat("Total Red Kills").value += numBlocks * 10L;
                        stats.GetStat("Total White Kills").value += numBlocks * 6L;
                    }
                    else
                    {
                        stats.GetStat("Total Red Kills").value += numBlocks * 22L;
                        stats.GetStat("Total White Kills").value += numBlocks * 18L;
                        stats.GetStat("Total Gold Kills").value += numBlocks * 4L;
                    }

                    // Total Kills is rebuilt as the sum of the four colour counters so it stays
                    // consistent with them. Stat's setter drops any value at or above 1e301.
                    stats.GetStat("Total Kills").value = stats.GetStat("Total Red Kills").value +
                                                         stats.GetStat("Total White Kills").value +
                                                         stats.GetStat("Total Gold Kills").value +
                                                         stats.GetStat("Total Rainbow Kills").value;
                }

                if (idleGoldEarned > 0.0)
                {
                    GoldBank.AddGold(idleGoldEarned);
                    leftPanelsAnimator.SetTrigger("IdleSummary");
                }
            }
        }

        PlayerPrefs.SetString("SaveVersion", GetVersion().ToString());

        ProfileManager.SendVitalStats();
    }

    public void Save()
    {
        Save(false);
    }

    /// <summary>
    /// Every key written here must match the key Load reads back. SaveTicks stamps the save time
    /// that Load later uses to measure the offline period.
    /// </summary>
    public void Save(bool forceCloudSave)
    {
        JSONObject json = new JSONObject();
        json.AddField("saveFileCreationDate", saveFileCreationDate.Ticks.ToString());
        json.AddField("Artifacts", artifacts.ToJson());
        json.AddField("Arena", arena.ToJson());
        json.AddField("Heroes", heroes.ToJson());
        json.AddField("GoldBank", goldBank.ToJson());
        json.AddField("Skills", skills.ToJson());
        json.AddField("ActiveAbilities", activeAbilities.ToJson());
        json.AddField("Stats", stats.ToJson());
        json.AddField("NewGamePlus", newGamePlus.ToJson());
        json.AddField("WeaponCubeBank", weaponCubeBank.ToJson());
        json.AddField("WeaponAugments", weaponAugments.ToJson());
        json.AddField("SaveTicks", DateTime.Now.Ticks.ToString());

        string saveStr = json.ToString();
        saveStr = Encrypt(saveStr);

        ProfileManager.SaveGame(GetVersion(), saveStr, forceCloudSave);
    }

    public void ResetAllProgress()
    {
        // Writes a save with no component data, so a later Load restores only the creation date
        // and timestamp. The save uses version (0, 0) and is forced.
        JSONObject json = new JSONObject();
        json.AddField("saveFileCreationDate", saveFileCreationDate.Ticks.ToString());
        json.AddField("SaveTicks", DateTime.Now.Ticks.ToString());

        string saveStr = json.ToString();
        saveStr = Encrypt(saveStr);

        ProfileManager.SaveGame(new Version(0, 0), saveStr, true);
    }

    string Encrypt(string str)
    {
			return Encryption.EncryptString(str);
    }

    string Decrypt(string str)
    {
			return Encryption.DecryptString(str);
    }
}

/*
 * Runs the wave ("arena") loop: each wave spawns one enemy built from many BoxEnemy blocks, and
 * when every block of it dies the code either spawns another enemy on the same wave or moves on to
 * the next wave. SpawnEnemy picks a voxel model sized to GetArenaHP and lays out red, white and
 * yellow blocks at 1x, 10x and 100x the base HP, and may add rainbow, time-cube or weapon-cube
 * blocks. OnEnemyDeath counts kills and starts a finish coroutine, which waits and then calls
 * StartArena or NextArena. Every fifth wave is a timed boss fight, which Update checks and fails
 * through FailBossArena. A single instance set in Awake backs all static accessors, and
 * ToJson/FromJson save the wave indices and the waves where cubes were already collected.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;

public class Arena : MonoBehaviour
{
    // Configuration
    public GameObject boxEnemyPrefab;
    /// <summary>
    /// Source of the kill counters and wave stats read in Start; SpawnEnemy, ShouldSpawnTimeCube
    /// and ShouldSpawnWeaponCube also read its time-warp count to build random seeds.
    /// </summary>
    public Stats stats;
    public UIAlerts uiAlerts;

    // Properties
    public class ArenaEvent : UnityEvent { }
    /// <summary>
    /// These events stay null until Awake creates them, so listeners must subscribe after that.
    /// </summary>
    public static ArenaEvent onNextArena = null;
    public static ArenaEvent onPrevArena = null;
    public static ArenaEvent onMajorBossDestroyed = null;
    public static ArenaEvent onMiniBossDestroyed = null;
    public static ArenaEvent onMajorBossSpawned = null;
    public static ArenaEvent onMiniBossSpawned = null;
    public static ArenaEvent onEnemySpawned = null;
    public static int availableEnemies = 0;
    /// <summary>
    /// Current wave, starting at 1; the boss checks below test it modulo 5 and 10.
    /// </summary>
    private ObscuredInt arenaIndex = 1;
    /// <summary>
    /// Highest wave reached; NextArena raises it, and RequestNextArena only steps forward while
    /// arenaIndex is below it.
    /// </summary>
    private ObscuredInt maxArenaIndex = 1;
    /// <summary>
    /// Live blocks of the current enemy: filled by SpawnBlock, sorted at the end of SpawnEnemy,
    /// shrunk by OnEnemyDeath and emptied by ClearEnemy.
    /// </summary>
    private List<BoxEnemy> boxEnemies = new List<BoxEnemy>();
    /// <summary>
    /// Waves whose time cube was destroyed; ShouldSpawnTimeCube returns 0 for them until DoTimeWarp
    /// or FromJson clears the list.
    /// </summary>
    private List<int> timeCubesCollectedOnArenas = new List<int>();
    private List<int> weaponCubesCollectedOnArenas = new List<int>();
    private Stats.Stat totalKills, totalRedKills, totalWhiteKills, totalGoldKills, totalRainbowKills, statMaxArena, statTimelineMaxWave;
    private bool firstPlay = true;
    /// <summary>
    /// Number of blocks spawned for the current enemy; the enemy counts as killed once
    /// destroyedBlocks reaches it.
    /// </summary>
    private int maxBlocks;
    private int destroyedBlocks;
    /// <summary>
    /// Sum of the max HP of every block spawned for the current enemy, reported by TotalArenaHP.
    /// </summary>
    private double totalArenaHP;
    /// <summary>
    /// Time.time at which the boss fight fails, set in StartArenaCoroutine from GetBossTimeTotal.
    /// </summary>
    private float bossStopTimer;
    private bool fightingBoss;
    /// <summary>
    /// Value GetBossTimeRemaining reports while no boss fight runs: the time left at a boss win, or
    /// 0 after a failure.
    /// </summary>
    private float bossTimerStoppedAt;
    /// <summary>
    /// Enemies counted as killed on this wave; NextArena and PrevArena reset it to 0.
    /// </summary>
    private int arenaEnemyKills;
    private int garbageCollectionCountdown = 10;
    /// <summary>
    /// Indices 0, 1 and 2 match the tiers of enemiesRequired and rainbowsRequired, and tier i gets
    /// 10 to the power i times the base HP.
    /// </summary>
    private BoxEnemy.EnemyType[] basicEnemyTypes = new BoxEnemy.EnemyType[] {
        BoxEnemy.EnemyType.Red, BoxEnemy.EnemyType.White, BoxEnemy.EnemyType.Yellow
    };

    /// <summary>
    /// Parallel with TIME_CUBE_BOSS_COUNTS: wave TIME_CUBE_BOSS_WAVES[k] grants
    /// TIME_CUBE_BOSS_COUNTS[k] time cubes, e.g. wave 250 grants 50.
    /// </summary>
    private static int[] TIME_CUBE_BOSS_WAVES = new int[] {
        100, 250, 500, 1000, 2000, 3000
    };
    private static int[] TIME_CUBE_BOSS_COUNTS = new int[] {
        10, 50, 200, 500, 1500, 2500
    };
    /// <summary>
    /// Parallel with WEAPON_CUBE_BOSS_COUNTS, in waves counted as if the weapon cube start wave
    /// were 1000; GetWeaponCubeBossWave shifts the real wave before matching.
    /// </summary>
    private static int[] WEAPON_CUBE_BOSS_WAVES = new int[] {
        1000, 1500, 2000, 3000, 4000
    };
    private static int[] WEAPON_CUBE_BOSS_COUNTS = new int[] {
        1, 150, 350, 775, 1250
    };

    /// <summary>
    /// In GetOverpoweredNormalized a DPS-to-HP gap of 7 orders of magnitude maps to 0 and a gap of
    /// 17 maps to 1.
    /// </summary>
    private static readonly double OVERPOWERED_MIN = 7f;
    private static readonly double OVERPOWERED_RANGE = 10;

    /// <summary>
    /// Set in Awake; every static member dereferences it, so they work only once this component has
    /// woken.
    /// </summary>
    private static Arena instance;

    public static List<BoxEnemy> GetBoxEnemies()
    {
        return instance.boxEnemies;
    }

    /// <summary>
    /// Waves 5, 10, 15 and so on are boss waves; the multiples of 10 among them are major bosses
    /// and the rest mini bosses.
    /// </summary>
    public static bool IsBossArena()
    {
        return instance.arenaIndex % 5 == 0;
    }

    public static bool IsMajorBossArena()
    {
        return instance.arenaIndex % 10 == 0;
    }

    public static bool IsFirstArenaAfterMajorBoss()
    {
        // True on waves 1, 11, 21 and so on, and used to delay the first spawn on such a wave.
        return instance.arenaIndex % 10 == 1;
    }

    private static bool IsFirstEnemy()
    {
        return instance.arenaEnemyKills == 0;
    }

    public static int GetCurArenaIndex()
    {
        return instance.arenaIndex;
    }

    public static int GetMaxArenaIndex()
    {
        return instance.maxArenaIndex;
    }

    /// <summary>
    /// During a boss fight this counts down live and stops at 0; otherwise it returns the frozen
    /// value stored by FinishBossArena or FailBossArena.
    /// </summary>
    public static float GetBossTimeRemaining()
    {
        if (!instance.fightingBoss)
        {
            return instance.bossTimerStoppedAt;
        }

        return Mathf.Max(0, instance.bossStopTimer - Time.time);
    }

    public static float GetBossTimeTotal()
    {
        return Artifacts.GetBossTime();
    }

    public static int GetEnemiesRemaining()
    {
        // Clamped so extra kills never give a negative count.
        return Mathf.Max(0, EnemyKillsNeededToAdvance() - instance.arenaEnemyKills);
    }

    private void Awake()
    {
        instance = this;
        onNextArena = new ArenaEvent();
        onPrevArena = new ArenaEvent();
        onMajorBossDestroyed = new ArenaEvent();
        onMajorBossSpawned = new ArenaEvent();
        onMiniBossSpawned = new ArenaEvent();
        onMiniBossDestroyed = new ArenaEvent();
        onEnemySpawned = new ArenaEvent();
    }

    void Start()
    {
        totalKills = stats.GetStat("Total Kills");
        totalRedKills = stats.GetStat("Total Red Kills");
        totalWhiteKills = stats.GetStat("Total White Kills");
        totalGoldKills = stats.GetStat("Total Gold Kills");
        totalRainbowKills = stats.GetStat("Total Rainbow Kills");
        statMaxArena = stats.GetStat("Max Arena");
        statTimelineMaxWave = stats.GetStat("Timeline Max Wave");

        // The stats must be fetched first, because StartArenaCoroutine writes statMaxArena and
        // statTimelineMaxWave on its first step.
        StartArena();
    }

    public static double GetArenaHP()
    {
        return GetArenaHP(instance.arenaIndex);
    }

    /// <summary>
    /// Base HP is 10 times 1.6 to the power (level-1), times 10 on boss waves, plus 10 per level
    /// after the first, rounded up. Level 1 gives 10; level 5 gives 100 times 1.6^4 plus 40, about
    /// 695.4, rounded up to 696.
    /// </summary>
    public static double GetArenaHP(int level)
    {
        bool bossBlock = (level % 5) == 0;
        double hp = 10d;

        // The 1.6 growth stops at level 130; above that each level up to 500 multiplies by 1.25,
        // and each level beyond 500 multiplies by 1.125.
        int low = Mathf.Min(130, level);
        double hpLow = Math.Ceiling(((bossBlock ? 10 : 1) * hp * Math.Pow(1.6, (double)(low - 1)) + (level - 1) * 10));
        int high = Mathf.Min(500, level);

        if (level > 130)
        {
            hpLow *= Math.Pow(1.25, (double)(high - 130));

            if (level > 500)
            {
                hpLow *= Math.Pow(1.125, (double)(level - 500));
            }
        }

        // Two early values are replaced: level 2 gives 10 times 1.6 plus 10 = 26, returned as 30,
        // and level 3 rounds up to 46, returned as 50.
        if (hpLow == 26)
        {
            hpLow = 30;
        }
        else if (hpLow == 46)
        {
            hpLow = 50;
        }

        return hpLow;
    }

    void Update()
    {
        // FailBossArena clears fightingBoss before its first yield, so this starts it only once
        // per timeout.
        if (fightingBoss && Time.time >= bossStopTimer)
        {
            StartCoroutine(FailBossArena());
        }
    }

    IEnumerator startArenaCoroutine = null;
    /// <summary>
    /// A StartArenaCoroutine still waiting is stopped first, so a quick wave change during its
    /// 2-second delay cannot spawn a second enemy on top of the new one.
    /// </summary>
    void StartArena()
    {
        // Stop any start arena coroutine that's running.
        if (startArenaCoroutine != null)
        {
            StopCoroutine(startArenaCoroutine);
            startArenaCoroutine = null;
        }

        startArenaCoroutine = StartArenaCoroutine();
        StartCoroutine(startArenaCoroutine);
    }

    IEnumerator StartArenaCoroutine()
    {
        // Max Arena keeps the highest wave seen, while Timeline Max Wave follows the current wave,
        // even after moving back.
        statMaxArena.value = Mathf.Max((int) statMaxArena.value, arenaIndex);
        statTimelineMaxWave.value = arenaIndex;

        if (firstPlay || (IsFirstArenaAfterMajorBoss() && IsFirstEnemy()))
        {
            // The first time an enemy will spawn at wave 11 and 21, give the major boss or other
            // announcement time to get off the logo before the enemy drops. Don't do this for any other wave.
            firstPlay = false;
            yield return new WaitForSeconds(2f);
        }

        // The boss timer restarts every time a boss wave starts, including the retry after
        // FailBossArena.
        if (IsBossArena())
        {
            if (IsMajorBossArena())
            {
                onMajorBossSpawned.Invoke();
            }
            else
            {
                onMiniBossSpawned.Invoke();
            }

            bossStopTimer = Time.time + GetBossTimeTotal();
            fightingBoss = true;
        }

        SpawnEnemy();

        // Reset after spawning, so deaths of the new enemy's blocks are counted from zero.
        destroyedBlocks = 0;
    }

    bool ShouldSpawnRainbowEnemy()
    {
        if (arenaIndex % 5 == 0)
        {
            // Not on boss waves
            return false;
        }

        if (arenaEnemyKills == 0)
        {
            // Do not spawn rainbow enemies on the first enemy at the start of an arena
            return false;
        }

        return UnityEngine.Random.value < Artifacts.GetRainbowEnemyChance();
    }

    bool IsVeryFirstEnemy()
    {
        return arenaIndex == 1 && IsFirstEnemy();
    }

    void SpawnEnemy()
    {
        // Unload unused assets every 10 enemy spawns
        garbageCollectionCountdown--;
        // Counts down from 10, so every tenth spawn unloads unused assets.
        if (garbageCollectionCountdown <= 0)
        {
            Resources.UnloadUnusedAssets();
            garbageCollectionCountdown = 10;
        }

        double minHP = GetArenaHP();
        totalArenaHP = 0d;
        maxBlocks = 0;

        // Major boss enemies pass 100 and 120 to the model lookup, other enemies 40 and 60.
        int blockMin = (arenaIndex % 10) == 0 ? 100 : 40;

        // Seeding from the time-warp count, SaveLoad.uniqueId and the wave makes the
        // UnityEngine.Random draws that follow repeat for the same player, warp count and wave.
        if ((arenaIndex % 10) == 0)
        {
            // Major boss wave, roll for voxel model for the specific major boss.
            UnityEngine.Random.seed = (int) (stats.GetStat("Total Time Warps").value * 867) + SaveLoad.uniqueId + arenaIndex / 5;
        }

        // Starts at zero and is read afterwards as the red, white and yellow block counts, so
        // GetVoxelModelForHP fills it, along with normalizedHP through ref.
        int[] enemiesRequired = new int[3];
        int[] rainbowsRequired = GetRainbowsRequired();

        double normalizedHP = 0d;
        // A null model sends the spawn to SpawnRandomBlocks instead of a model layout.
        VoxelLibrary.VoxelModel modelData = VoxelLibrary.GetVoxelModelForHP(minHP, enemiesRequired, ref normalizedHP, blockMin, blockMin + 20, arenaIndex);

        // Give the artifacts a chance to convert enemy types
        TransformEnemies(enemiesRequired);

        // The first enemy of wave 1 is a single block at a fixed spot, rainbow only if the
        // red-to-rainbow artifact count is above 0.
        if (IsVeryFirstEnemy())
        {
            // Special case for very first enemy
            Vector3 firstPos = new Vector3(-3.8f, 2.84f, 0.05f);
            if (rainbowsRequired[0] > 0)
            {
                SpawnBlock(firstPos, normalizedHP, BoxEnemy.EnemyType.Rainbow);
            }
            else
            {
                SpawnBlock(firstPos, normalizedHP, BoxEnemy.EnemyType.Red);
            }
        }
        else if (modelData != null && ShouldSpawnRainbowEnemy())
        {
            // Include a full rainbow enemy on top of the regular enemy to make it a little extra tough
            Vector3 offset = modelData.size / 2;
            offset.y = 0; // don't use height for Y
            offset.x -= 0.5f; // adjust by half a unit to align block centers, X for center
            offset.z -= 0.5f; // adjust by half a unit to align block centers, Z for center

            // Every slot of the three tiers becomes a rainbow block with the base HP, so
            // enemiesRequired and rainbowsRequired play no part on this path.
            for (int i = 0; i < 3; i++)
            {
                foreach (Vector3 block in modelData.blocks[i])
                {
                    Vector3 pos = block - offset;
                    pos.z = pos.z * -1f; // flip Z position so it aligns to facing direction
                    SpawnBlock(pos, normalizedHP, BoxEnemy.EnemyType.Rainbow);
                }
            }
        }
        else if (modelData != null)
        {
            // Normal enemies and extra enemies from artifact conversions
            Vector3 offset = modelData.size / 2;
            // With a model X size of 4 the X offset is 1.5, so columns 0 to 3 land at -1.5 to 1.5,
            // centred on the arena.
            offset.y = 0; // don't use height for Y
            offset.x -= 0.5f; // adjust by half a unit to align block centers, X for center
            offset.z -= 0.5f; // adjust by half a unit to align block centers, Z for center

            // Next unused slot in each of the model's four block lists; lists 0 to 2 hold the
            // slots of each tier, and list 3 is used only for overflow in the second pass.
            int[] blockPositions = new int[4];

            int timeCube = ShouldSpawnTimeCube();
            // A time cube takes the first white slot and one white block's place in the count,
            // with 100 times the base HP; its extra OnDeath handler records the wave as collected.
            if (timeCube > 0)
            {
                Vector3 pos = modelData.blocks[1][blockPositions[1]] - offset;
                pos.z = pos.z * -1f; // flip Z position so it aligns to facing direction
                enemiesRequired[1] -= 1;
                blockPositions[1]++;

                double hp = normalizedHP * Math.Pow(10d, 2d);
                BoxEnemy enemy = SpawnBlock(pos, hp, BoxEnemy.EnemyType.TimeCube);
                enemy.timeCubeCount = timeCube;
                enemy.OnDeath += OnTimeCubeDestroyed;
            }

            int weaponCube = ShouldSpawnWeaponCube();
            // The weapon cube does the same with the first yellow slot.
            if (weaponCube > 0)
            {
                Vector3 pos = modelData.blocks[2][blockPositions[2]] - offset;
                pos.z = pos.z * -1f; // flip Z position so it aligns to facing direction
                enemiesRequired[2] -= 1;
                blockPositions[2]++;

                double hp = normalizedHP * Math.Pow(10d, 2d);
                BoxEnemy enemy = SpawnBlock(pos, hp, BoxEnemy.EnemyType.WeaponCube);
                enemy.weaponCubeCount = weaponCube;
                enemy.OnDeath += OnWeaponCubeDestroyed;
            }

            // First pass: each tier fills its own slots until its count or its slots run out, and
            // the first rainbowsRequired[i] of them become rainbow blocks with the base HP.
            for (int i = 0; i < basicEnemyTypes.Length; i++)
            {
                double hp = normalizedHP * Math.Pow(10d, i);
                while (enemiesRequired[i] > 0 && blockPositions[i] < modelData.blocks[i].Length)
                {
                    Vector3 pos = modelData.blocks[i][blockPositions[i]] - offset;
                    pos.z = pos.z * -1f; // flip Z position so it aligns to facing direction
                    blockPositions[i]++;

                    if (rainbowsRequired[i] > 0)
                    {
                        rainbowsRequired[i]--;
                        SpawnBlock(pos, normalizedHP, BoxEnemy.EnemyType.Rainbow);
                    }
                    else
                    {
                        SpawnBlock(pos, hp, basicEnemyTypes[i]);
                    }
                    enemiesRequired[i]--;
                }
            }

            // Second pass, from yellow down to red, places blocks left over after the first pass,
            // such as those added by TransformEnemies, on free slots of the other two tiers and
            // then on list 3; red tries white then yellow, yellow tries red then white.
            for (int i = basicEnemyTypes.Length - 1; i >= 0; i--)
            {
                int first = (i + 1) % basicEnemyTypes.Length;
                int second = (i + 2) % basicEnemyTypes.Length;
                double hp = normalizedHP * Math.Pow(10d, i);

                while (enemiesRequired[i] > 0)
                {
                    Vector3 pos = Vector3.zero;
                    if (blockPositions[first] < modelData.blocks[first].Length)
                    {
                        pos = modelData.blocks[first][blockPositions[first]] - offset;
                        blockPositions[first]++;
                    }
                    else if (blockPositions[second] < modelData.blocks[second].Length)
                    {
                        pos = modelData.blocks[second][blockPositions[second]] - offset;
                        blockPositions[second]++;
                    }
                    else if (blockPositions[3] < modelData.blocks[3].Length)
                    {
                        pos = modelData.blocks[3][blockPositions[3]] - offset;
                        blockPositions[3]++;
                    }

                    pos.z = pos.z * -1f; // flip Z position so it aligns to facing direction

                    // A zero vector means no free slot was found: the block is skipped but its
                    // count still goes down, so the loop ends.
                    if (pos != Vector3.zero)
                    {
                        if (rainbowsRequired[i] > 0)
                        {
                            rainbowsRequired[i]--;
                            SpawnBlock(pos, normalizedHP, BoxEnemy.EnemyType.Rainbow);
                        }
                        else
                        {
                            SpawnBlock(pos, hp, basicEnemyTypes[i]);
                        }
                    }
                    enemiesRequired[i]--;
                }
            }
        }
        else
        {
            SpawnRandomBlocks(normalizedHP, enemiesRequired, rainbowsRequired);
        }

        // Orders blocks by X, then by HP ascending, then by Y from top to bottom, which is the
        // order GetBoxEnemies hands out.
        boxEnemies.Sort(delegate (BoxEnemy a, BoxEnemy b)
        {
            int result = a.transform.localPosition.x.CompareTo(b.transform.localPosition.x);
            if (result == 0)
            {
                result = a.GetHP().CompareTo(b.GetHP());
                if (result == 0)
                {
                    result = -a.transform.localPosition.y.CompareTo(b.transform.localPosition.y);
                }
            }
            return result;
        });

        // Listeners run only after the list is complete and sorted.
        onEnemySpawned.Invoke();
    }

    /// <summary>
    /// Moves block counts down a tier: first up to GetConvertYellowToWhite yellows become white,
    /// then up to GetConvertWhiteToRed whites become red, so converted yellows can go on to red.
    /// Counts [5,3,2] with 1 and 2 become [5,4,1], then [7,2,1]; each loop stops early when its
    /// source tier is empty.
    /// </summary>
    void TransformEnemies(int[] enemiesRequired)
    {
        for (int i = 0; i < Artifacts.GetConvertYellowToWhite(); i++)
        {
            // Convert yellow to white
            if (enemiesRequired[2] > 0)
            {
                enemiesRequired[2]--;
                enemiesRequired[1]++;
            }
            else
            {
                break;
            }
        }

        for (int i = 0; i < Artifacts.GetConvertWhiteToRed(); i++)
        {
            // Convert white to red
            if (enemiesRequired[1] > 0)
            {
                enemiesRequired[1]--;
                enemiesRequired[0]++;
            }
            else
            {
                break;
            }
        }
    }

    /// <summary>
    /// For each tier, how many of its blocks SpawnEnemy or SpawnRandomBlocks turn into rainbow
    /// blocks.
    /// </summary>
    int[] GetRainbowsRequired()
    {
        int[] rainbowsRequired = new int[3];
        rainbowsRequired[0] = Artifacts.GetCovertRedToRainbow();
        rainbowsRequired[1] = Artifacts.GetCovertWhiteToRainbow();
        rainbowsRequired[2] = Artifacts.GetCovertYellowToRainbow();

        return rainbowsRequired;
    }

    /// <summary>
    /// Returns the time cube count for this wave, or 0. Collected waves, waves below 100 and waves
    /// not divisible by 5 give 0; table waves give their fixed count; other multiples of 100 always
    /// give GetTimeCubesForWave, and the remaining multiples of 5 roll the artifact chance.
    /// </summary>
    int ShouldSpawnTimeCube()
    {
        if (timeCubesCollectedOnArenas.Contains(arenaIndex))
        {
            return 0;
        }

        if (arenaIndex < 100)
        {
            return 0;
        }

        int bossWaveTimeCubes = GetTimeCubeBossWave(arenaIndex);
        if (bossWaveTimeCubes > 0)
        {
            return bossWaveTimeCubes;
        }

        if (arenaIndex % 5 != 0)
        {
            return 0;
        }

        // The seed depends only on player, warp count and wave, so replaying a wave rolls the same
        // result.
        UnityEngine.Random.seed = SaveLoad.uniqueId + ((int) stats.GetStat("Total Time Warps").value * 1265) + (arenaIndex / 5);
        if (arenaIndex % 100 == 0 || UnityEngine.Random.value <= Artifacts.GetTimeCubeChance())
        {
            return GetTimeCubesForWave(arenaIndex);
        }

        return 0;
    }

    /// <summary>
    /// Exact-match lookup; any wave not in the table gives 0.
    /// </summary>
    public static int GetTimeCubeBossWave(int wave)
    {
        for (int i = 0; i < TIME_CUBE_BOSS_WAVES.Length; i++)
        {
            if (wave == TIME_CUBE_BOSS_WAVES[i])
            {
                return TIME_CUBE_BOSS_COUNTS[i];
            }
        }

        return 0;
    }

    /// <summary>
    /// Floor of ((wave-40)/25)^1.3 times the multiplier: wave 105 gives 2.6^1.3, about 3.46, so 3
    /// cubes at a multiplier of 1. ShouldSpawnTimeCube calls it only from wave 100 up.
    /// </summary>
    public static int GetTimeCubesForWave(int wave)
    {
        return (int) Mathf.Floor(Mathf.Pow((wave - 40f) / 25f, 1.3f) * Artifacts.GetTimeCubeMultiplier());
    }

    /// <summary>
    /// Weapon cubes can appear only on uncollected multiples of 5 at or above the
    /// WeaponCubeStartWave value; table counts come first, then a seeded roll.
    /// </summary>
    int ShouldSpawnWeaponCube()
    {
        if (weaponCubesCollectedOnArenas.Contains(arenaIndex))
        {
            return 0;
        }

        if (arenaIndex % 5 != 0)
        {
            return 0;
        }

        WeaponAugment weaponCubeStartWave = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.WeaponCubeStartWave);
        if (arenaIndex < weaponCubeStartWave.GetModValue())
        {
            return 0;
        }

        int bossWaveWeaponCubes = GetWeaponCubeBossWave(arenaIndex);
        if (bossWaveWeaponCubes > 0)
        {
            return bossWaveWeaponCubes;
        }

        UnityEngine.Random.seed = SaveLoad.uniqueId + ((int) stats.GetStat("Total Time Warps").value * 5621) + (arenaIndex / 5);
        // Random.value times 100 lies between 0 and 100 and is compared with the chance value as a
        // percentage.
        if (UnityEngine.Random.value * 100f <= WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.WeaponCubeChance).GetModValue())
        {
            return GetWeaponCubesForWave(arenaIndex);
        }

        return 0;
    }

    /// <summary>
    /// Shifts the wave by 1000 minus the start wave before matching: with a start wave of 800, wave
    /// 800 matches 1000 and gives 1 cube, and wave 1300 matches 1500 and gives 150.
    /// </summary>
    public static int GetWeaponCubeBossWave(int wave)
    {
        WeaponAugment weaponCubeStartWave = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.WeaponCubeStartWave);
        int startWaveOffset = (1000 - (int) weaponCubeStartWave.GetModValue());
        wave += startWaveOffset;

        for (int i = 0; i < WEAPON_CUBE_BOSS_WAVES.Length; i++)
        {
            if (wave == WEAPON_CUBE_BOSS_WAVES[i])
            {
                return WEAPON_CUBE_BOSS_COUNTS[i];
            }
        }

        return 0;
    }

    /// <summary>
    /// The expression reduces to ((wave minus start wave)/25)^1.2 times (1 + WeaponCubeFind/100),
    /// rounded up: with start 1000 and a find value of 0, wave 1100 gives 4^1.2, about 5.28, so 6
    /// cubes.
    /// </summary>
    public static int GetWeaponCubesForWave(int wave)
    {
        float weaponCubeFindMult = 1f + (float) ((WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.WeaponCubeFind).GetModValue() / 100));
        WeaponAugment weaponCubeStartWave = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.WeaponCubeStartWave);
        int startWaveOffset = (1000 - (int) weaponCubeStartWave.GetModValue());
        return Mathf.CeilToInt(Mathf.Pow((wave - 1000 + startWaveOffset) / 25f, 1.2f) * weaponCubeFindMult);
    }

    /// <summary>
    /// Runs alongside OnEnemyDeath, which SpawnBlock also subscribes, so destroying a cube counts
    /// toward finishing the enemy too.
    /// </summary>
    void OnTimeCubeDestroyed(BoxEnemy target)
    {
        timeCubesCollectedOnArenas.Add(arenaIndex);
        uiAlerts.ShowMessage("Time Cubes Collected", string.Format("{0} Time Cubes", target.timeCubeCount));
    }

    void OnWeaponCubeDestroyed(BoxEnemy target)
    {
        weaponCubesCollectedOnArenas.Add(arenaIndex);
        uiAlerts.ShowMessage("Weapon Cubes Collected", string.Format(target.weaponCubeCount == 1 ? "1 Weapon Cube" : "{0} Weapon Cubes", target.weaponCubeCount));
    }

    /// <summary>
    /// Every spawned block passes through here, keeping totalArenaHP, maxBlocks and boxEnemies in
    /// step with the blocks in the scene; blocks are parented to this transform, so positions are
    /// local to the arena.
    /// </summary>
    BoxEnemy SpawnBlock(Vector3 pos, double hp, BoxEnemy.EnemyType enemyType)
    {
        totalArenaHP += hp;
        maxBlocks++;

        GameObject block = Instantiate(boxEnemyPrefab);
        block.transform.parent = transform;
        block.transform.localPosition = pos;
        block.transform.localRotation = Quaternion.identity;

        BoxEnemy boxEnemy = block.GetComponent<BoxEnemy>();
        boxEnemy.SetMaxHP(hp, enemyType);
        boxEnemy.OnDeath += OnEnemyDeath;

        boxEnemies.Add(boxEnemy);
        return boxEnemy;
    }

    /// <summary>
    /// Integer Range excludes its upper bound, so X and Z fall in -3 to 2 and Y in 0 to 6, 252
    /// cells; positions are redrawn until unused. Unlike the model layout, rainbow blocks here keep
    /// their tier's HP.
    /// </summary>
    void SpawnRandomBlocks(double minHP, int[] enemiesRequired, int[] rainbowsRequired)
    {
        List<Vector3> positions = new List<Vector3>();

        // for each hp level: minHP, minHP * 10, minHP * 100
        for (int i = 0; i < basicEnemyTypes.Length; i++)
        {
            double hp = minHP * Math.Pow(10d, i);
            while (enemiesRequired[i] > 0)
            {
                Vector3 pos = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(0, 7), UnityEngine.Random.Range(-3, 3));

                // Make sure there's not another enemy in the same spot
                while (positions.Contains(pos))
                {
                    pos = new Vector3(UnityEngine.Random.Range(-3, 3), UnityEngine.Random.Range(0, 7), UnityEngine.Random.Range(-3, 3));
                }
                positions.Add(pos);

                if (rainbowsRequired[i] > 0)
                {
                    rainbowsRequired[i]--;
                    SpawnBlock(pos, hp, BoxEnemy.EnemyType.Rainbow);
                }
                else
                {
                    SpawnBlock(pos, hp, basicEnemyTypes[i]);
                }
                enemiesRequired[i]--;
            }
        }
    }

    /// <summary>
    /// Destroys the blocks' objects and empties the list; later deaths of blocks no longer listed
    /// are ignored by OnEnemyDeath.
    /// </summary>
    void ClearEnemy()
    {
        foreach (BoxEnemy boxEnemy in boxEnemies)
        {
            if (boxEnemy != null && boxEnemy.gameObject != null)
            {
                GameObject.Destroy(boxEnemy.gameObject);
            }
        }

        boxEnemies.Clear();
        destroyedBlocks = 0;
    }

    /// <summary>
    /// When destroyedBlocks reaches maxBlocks, every block of the enemy is gone and one of the
    /// finish coroutines starts.
    /// </summary>
    void OnEnemyDeath(BoxEnemy target)
    {
        if (!boxEnemies.Contains(target))
        {
            return;
        }

        // Time and weapon cubes raise only the total, since their types have no case here.
        totalKills.value++;
        switch (target.enemyType)
        {
            case BoxEnemy.EnemyType.Red:
                totalRedKills.value += 1;
                break;
            case BoxEnemy.EnemyType.White:
                totalWhiteKills.value += 1;
                break;
            case BoxEnemy.EnemyType.Yellow:
                totalGoldKills.value += 1;
                break;
            case BoxEnemy.EnemyType.Rainbow:
                totalRainbowKills.value += 1;
                break;
        }

        destroyedBlocks++;
        boxEnemies.Remove(target);
        if (destroyedBlocks >= maxBlocks)
        {
            // Off the highest wave only the first enemy is counted, so with a kill target above 1
            // a revisited wave keeps respawning enemies instead of advancing.
            if (IsOnHighestWave() || arenaEnemyKills == 0)
            {
                // Count the kill when on the highest wave, or when no enemy of this arena has been counted yet.
                arenaEnemyKills++;
            }

            // A boss wave ends after a single enemy, whatever the kill target.
            if (IsBossArena())
            {
                ClearEnemy();
                StartCoroutine(FinishBossArena());
            }
            else if (arenaEnemyKills >= EnemyKillsNeededToAdvance())
            {
                ClearEnemy();
                StartCoroutine(FinishRegularArena());
            }
            else
            {
                ClearEnemy();
                StartCoroutine(FinishRegularEnemy());
            }
        }
    }

    static int EnemyKillsNeededToAdvance()
    {
        return Artifacts.GetEnemyKillsNeededToAdvance();
    }

    /// <summary>
    /// Maps how far DPS exceeds wave HP onto 0 to 1 on a log scale: DPS 10^12 against HP 10^3 is a
    /// gap of 9, giving (9-7)/10 = 0.2; DPS below HP gives 0.
    /// </summary>
    public static double GetOverpoweredNormalized()
    {
        double playerDPS = Heroes.GetDPS();
        double arenaHP = GetArenaHP();
        if (playerDPS < arenaHP)
        {
            // Did not beat the arena HP... not overpowered
            return 0;
        }
        double rawHPDiff = Math.Log10(playerDPS) - Math.Log10(arenaHP);
        double normalizedDiff = (rawHPDiff - OVERPOWERED_MIN) / OVERPOWERED_RANGE;
        normalizedDiff = Math.Max(0, normalizedDiff);
        normalizedDiff = Math.Min(1, normalizedDiff);
        return normalizedDiff;
    }

    /// <summary>
    /// True while a finish or fail coroutine waits; RequestNextArena and RequestPrevArena do
    /// nothing then.
    /// </summary>
    bool runningFinishAnimation = false;
    IEnumerator FinishRegularEnemy()
    {
        runningFinishAnimation = true;
        // Stronger players wait less: 0.5 seconds at 0, 0.4 at 0.2, none at 1.
        float waitTime = Mathf.Lerp(0.5f, 0f, (float) GetOverpoweredNormalized());
        yield return new WaitForSeconds(waitTime);

        StartArena();
        runningFinishAnimation = false;
    }

    IEnumerator FinishRegularArena()
    {
        runningFinishAnimation = true;
        AwardFireworks.FireworkBronze();

        float waitTime = Mathf.Lerp(0.5f, 0f, (float) GetOverpoweredNormalized());
        yield return new WaitForSeconds(waitTime);

        NextArena();
        runningFinishAnimation = false;
    }

    /// <summary>
    /// Shows 0 time left, removes the blocks and restarts the same wave with a fresh timer after
    /// half a second.
    /// </summary>
    IEnumerator FailBossArena()
    {
        runningFinishAnimation = true;
        bossTimerStoppedAt = 0;
        fightingBoss = false;
        ClearEnemy();
        yield return new WaitForSeconds(0.5f);

        StartArena();
        runningFinishAnimation = false;
    }

    IEnumerator FinishBossArena()
    {
        runningFinishAnimation = true;
        // Must run while fightingBoss is still true, so it captures the live time left instead of
        // the previous stopped value.
        bossTimerStoppedAt = GetBossTimeRemaining();
        fightingBoss = false;
        AwardFireworks.FireworkGold();
        if ((arenaIndex % 10) == 0)
        {
            onMajorBossDestroyed.Invoke();
        }
        else if ((arenaIndex % 5) == 0)
        {
            onMiniBossDestroyed.Invoke();
        }

        // Boss wins pause 3.5 seconds at 0, down to 0.5 seconds at 1; at 0.2 that is 2.9 seconds.
        float waitTime = Mathf.Lerp(3.5f, 0.5f, (float) GetOverpoweredNormalized());
        yield return new WaitForSeconds(waitTime);

        NextArena();
        runningFinishAnimation = false;
    }

    /// <summary>
    /// Player-driven step forward, allowed only up to the highest wave reached; beating the highest
    /// wave goes through NextArena directly.
    /// </summary>
    public static void RequestNextArena()
    {
        if (instance.arenaIndex >= instance.maxArenaIndex)
        {
            return;
        }

        if (instance.runningFinishAnimation)
        {
            return;
        }

        instance.NextArena();
    }

    void NextArena()
    {
        // Kills and the boss flag reset before ClearEnemy and the event, so listeners see the
        // fresh wave state.
        arenaIndex++;
        maxArenaIndex = Mathf.Max(arenaIndex, maxArenaIndex);
        arenaEnemyKills = 0;

        fightingBoss = false;
        ClearEnemy();
        onNextArena.Invoke();
        StartArena();
    }

    public static void RequestPrevArena()
    {
        if (instance.arenaIndex <= 1)
        {
            return;
        }

        if (instance.runningFinishAnimation)
        {
            return;
        }

        instance.PrevArena();
    }

    void PrevArena()
    {
        // Clamped so the wave never drops below 1.
        arenaIndex = Mathf.Max(arenaIndex - 1, 1);
        arenaEnemyKills = 0;

        fightingBoss = false;
        ClearEnemy();
        onPrevArena.Invoke();
        StartArena();
    }

    /// <summary>
    /// Sums the current HP of the remaining blocks; compared with TotalArenaHP it gives the share
    /// of the enemy left.
    /// </summary>
    public static double RemainingArenaHP()
    {
        double total = 0.0;

        foreach (BoxEnemy boxEnemy in instance.boxEnemies)
        {
            total += boxEnemy.GetHP();
        }

        return total;
    }

    public static double TotalArenaHP()
    {
        return instance.totalArenaHP;
    }

    /// <summary>
    /// Resets the current and highest wave to the artifact start wave and forgets collected cubes
    /// so those waves can offer them again; it neither clears blocks nor starts a wave.
    /// </summary>
    public static void DoTimeWarp()
    {
        instance.arenaIndex = Artifacts.GetStartWave();
        instance.maxArenaIndex = instance.arenaIndex;
        instance.timeCubesCollectedOnArenas.Clear();
        instance.weaponCubesCollectedOnArenas.Clear();
    }

    /// <summary>
    /// Two thirds of the wave HP: 10/1.5, about 6.67, on wave 1, and 30/1.5 = 20 on wave 2.
    /// </summary>
    public static double GetRainbowBallGold()
    {
        double arenaHP = GetArenaHP();
        if (arenaHP == 26)
        {
            // Not enough accuracy to capture this value at this magnitude (floating point probably)
            arenaHP = 30;
        }
        else if (arenaHP == 46)
        {
            // Not enough accuracy to capture this value at this magnitude (floating point probably)
            arenaHP = 50;
        }
        return (arenaHP / 1.5);
    }

    public static bool IsOnHighestWave()
    {
        return instance.arenaIndex >= instance.maxArenaIndex;
    }

    /// <summary>
    /// Writes the current and highest wave and both collected-cube lists, the fields FromJson reads
    /// back.
    /// </summary>
    public JSONObject ToJson()
    {
        JSONObject json = new JSONObject();

        json.AddField("arenaIndex", (int) arenaIndex);
        json.AddField("maxArenaIndex", (int) maxArenaIndex);

        JSONObject timeCubesCollectedOnArenasJson = new JSONObject(JSONObject.Type.ARRAY);
        json.AddField("timeCubesCollectedOnArenas", timeCubesCollectedOnArenasJson);

        foreach (int item in timeCubesCollectedOnArenas)
        {
            timeCubesCollectedOnArenasJson.Add(item);
        }

        JSONObject weaponCubesCollectedOnArenasJson = new JSONObject(JSONObject.Type.ARRAY);
        json.AddField("weaponCubesCollectedOnArenas", weaponCubesCollectedOnArenasJson);

        foreach (int item in weaponCubesCollectedOnArenas)
        {
            weaponCubesCollectedOnArenasJson.Add(item);
        }

        return json;
    }

    /// <summary>
    /// Without maxArenaIndex the highest wave falls back to the current one; both lists are cleared
    /// before loading, so missing lists leave them empty and present ones replace them.
    /// </summary>
    public void FromJson(JSONObject json)
    {
        arenaIndex = (int) json["arenaIndex"].n;

        if (json.HasField("maxArenaIndex"))
        {
            maxArenaIndex = (int) json["maxArenaIndex"].n;
        }
        else
        {
            maxArenaIndex = arenaIndex;
        }

        timeCubesCollectedOnArenas.Clear();
        if (json.HasField("timeCubesCollectedOnArenas"))
        {
            foreach (JSONObject json_timeCube in json["timeCubesCollectedOnArenas"])
            {
                timeCubesCollectedOnArenas.Add((int) json_timeCube.n);
            }
        }

        weaponCubesCollectedOnArenas.Clear();
        if (json.HasField("weaponCubesCollectedOnArenas"))
        {
            foreach (JSONObject json_weapon in json["weaponCubesCollectedOnArenas"])
            {
                weaponCubesCollectedOnArenas.Add((int) json_weapon.n);
            }
        }
    }
}

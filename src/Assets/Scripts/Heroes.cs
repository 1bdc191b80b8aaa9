/*
 * Keeps a team of five heroes, builds each hero's stats and upgrade list the first time the team
 * is read, and turns their purchased upgrades into team-wide numbers that other code reads through
 * static getters. Awake registers the single instance and creates the two static change events.
 * The heroes property then lazily creates the Hero objects and subscribes to their events, and
 * every static method goes through that instance. When a hero reports a change, the critical
 * multiplier, critical chance and gold-find values are rebuilt and onHeroesChanged fires, while a
 * United Front purchase rebuilds only the team DPS multiplier. Every frame each hero applies
 * damage, and ToJson/FromJson save and restore the heroes by array position.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Awake stores this component in the static instance, and the static getters read from whichever
/// Heroes awoke last. The serialized fields (sprites, heroWeapons, stats) must be assigned before
/// the heroes property is first read, because the whole hero table is built from them at that
/// moment.
/// </summary>
public class Heroes : MonoBehaviour
{
    /// <summary>
    /// Icons passed to the Upgrade constructors in the heroes table. One sprite is shared by every
    /// upgrade of the same kind across all five heroes.
    /// </summary>
    public Sprite spriteFireRate;
    public Sprite spritePlasma;
    public Sprite spriteFirePower;
    public Sprite spriteFlak;
    public Sprite spriteSpread;
    public Sprite spriteUnitedFront;
    public Sprite spriteBooster;
    public Sprite spritePromote;
    public Sprite spriteRocket;
    public Sprite spriteParticle;
    public Sprite spriteGolden;
    public Sprite spriteCriticalChance;
    public Sprite spriteCriticalDamage;
    public Sprite spriteTraining;
    public Sprite spriteSpecOps;

    /// <summary>
    /// Supplies each hero's weapon object by WeaponType during the lazy build. The stats field is
    /// passed to every Hero through SetStats and also provides the Max Team DPS stat in Awake.
    /// </summary>
    public HeroWeapons heroWeapons;
    public Stats stats;
    
    /// <summary>
    /// Record of the highest team DPS seen. GetDPS raises it whenever a larger total is computed,
    /// and no code here lowers it.
    /// </summary>
    private Stats.Stat maxTeamDPS;

    /// <summary>
    /// Parameterless event type used for both static notifications, onHeroesChanged and
    /// onUnitedFrontChanged.
    /// </summary>
    public class HeroesChangedEvent : UnityEvent { }

    /// <summary>
    /// Carries a weapon type and the enemy that hero now aims at. The team re-raises each hero's
    /// target change through one event of this type.
    /// </summary>
    public class TargetChangedEvent : UnityEvent<HeroWeapons.WeaponType, BoxEnemy> { }

    /// <summary>
    /// Null until the heroes getter first runs. After that it always holds five entries in a fixed
    /// order, which the save format depends on.
    /// </summary>
    private Hero[] _heroes;
    /// <summary>
    /// Set in Awake. Every static member dereferences it, so those members can only be used after a
    /// Heroes has awoken.
    /// </summary>
    private static Heroes instance = null;
    /// <summary>
    /// Cached team results rebuilt from purchased upgrades. Each starting value equals the value
    /// its Recalculate method resets to (1, 5, 0 and 1), so the defaults stand until the first
    /// rebuild.
    /// </summary>
    private double unitedFrontMultiplier = 1;
    private double criticalMultiplier = 5;
    private float criticalChance = 0;
    private double goldFindMultiplier = 1;

    /// <summary>
    /// Sums every hero's current DPS on each call, with no caching, and updates the Max Team DPS
    /// stat as a side effect. For example, heroes at 100, 250 and 0 DPS give 350: if the stat held
    /// 300 it becomes 350, and if it held 400 it stays 400. Needs Awake to have run, since both
    /// instance and maxTeamDPS are set there.
    /// </summary>
    public static double GetDPS()
    {
        double DPS = 0;
        for (int i = 0; i < instance.heroes.Length; i++)
        {
            DPS += instance.heroes[i].GetDPS();
        }
        // Math.Max keeps the stat at its highest value, so a call that returns a lower total
        // leaves it unchanged.
        instance.maxTeamDPS.value = Math.Max(instance.maxTeamDPS.value, DPS);
        return DPS;
    }

    /// <summary>
    /// Adds up each hero's click-damage fraction and multiplies the current team DPS by the sum.
    /// For example, two heroes reporting 0.005 each give 0.01, and at 20,000 team DPS the extra
    /// click damage is 200.
    /// </summary>
    public static double GetExtraClickDamage()
    {
        double extraDamage = 0;
        double extraDamagePercent = 0;

        for (int i = 0; i < instance.heroes.Length; i++)
        {
            extraDamagePercent += instance.heroes[i].GetExtraClickDamagePercent();
        }

        // When the summed fraction is zero or below, the result stays 0 and GetDPS is never
        // called, so on this path the Max Team DPS stat is not refreshed.
        if (extraDamagePercent > 0)
        {
            extraDamage = extraDamagePercent * GetDPS();
        }

        return extraDamage;
    }

    /// <summary>
    /// Runs before Start, so the singleton and both static events exist before the first multiplier
    /// rebuild in Start.
    /// </summary>
    private void Awake()
    {
        instance = this;

        // The static event objects are created here, not where they are declared, so code that
        // reads them before any Heroes awakes gets null. A later Awake replaces them, and
        // listeners added to the earlier objects no longer receive calls.
        onHeroesChanged = new HeroesChangedEvent();
        onUnitedFrontChanged = new HeroesChangedEvent();
        
        maxTeamDPS = stats.GetStat("Max Team DPS");
    }

    /// <summary>
    /// Builds the team on the first read and returns the same array afterwards. Each hero gets its
    /// weapon, base values, cost level, quick-buy key and stats before SetUpgrades. Listeners are
    /// hooked up last, once all five slots are filled.
    /// </summary>
    public Hero[] heroes
    {
        get
        {
            if (_heroes == null)
            {
                // Array index is the hero order used everywhere else. Update walks it backwards,
                // ToJson writes it in this order, and FromJson reads entries back by position.
                // Inserting or reordering heroes therefore changes which saved entry each hero
                // loads.
                _heroes = new Hero[5];

                // The baseCostLevel values run 0 to 4 and match each hero's index. The quick-buy
                // keys run A, S, D, F, G in the same order.
                _heroes[0] = new Hero();
                _heroes[0].name = "Pulse Pistol";
                _heroes[0].weapon = heroWeapons.GetWeapon(HeroWeapons.WeaponType.Pistol);
                // Base values climb steeply from hero to hero: damage goes 5, 22, 74, 245, 976,
                // while base rate of fire drops 3, 2.5, 2, 1, 0.75.
                _heroes[0].baseDamage = 5;
                _heroes[0].baseRateOfFire = 3;
                _heroes[0].baseCostLevel = 0;
                _heroes[0].quickBuyKey = KeyCode.A;
                _heroes[0].SetStats(stats);
                // Each upgrade list is in ascending order of its first argument. The Recalculate
                // methods stop at the first upgrade in a hero's GetBaseUpgrades that is not
                // purchased. Across the five Training steps the FireRate values run 2, 4, 8, 20,
                // and the ratios between neighbouring values (2x, 2x, 2x, 2.5x) match the
                // descriptions. For team-wide values, this hero contributes Critical Damage at 185
                // and 385 and Gold Find 1.25 at 285.
                _heroes[0].SetUpgrades(new[]
                {
                    new Upgrade(10, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(25, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(50, "Plasma", "2.5x DPS", spritePlasma, new Upgrade.Mods { { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(75, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(85, "Fire Power", "Increase Click Pistol damage by 0.5% of Total DPS", spriteFirePower, new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 0.005 } }),
                    new Upgrade(100, "Promote", "Massive DPS boost, but fire rate is reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(110, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(125, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(150, "Plasma", "2.5x DPS", spritePlasma, new Upgrade.Mods { { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(175, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(185, "Critical Damage", "Increase Critical Strike Damage by 3x", spriteCriticalDamage, new Upgrade.Mods { { Upgrade.Mod.CriticalDamage, 3 } }),
                    new Upgrade(200, "Promote", "Massive DPS boost, but fire rate is reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(210, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(225, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(250, "Plasma", "2.5x DPS", spritePlasma, new Upgrade.Mods { { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(275, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(285, "Gold Find", "Increases All Gold Found by 25%", spriteGolden, new Upgrade.Mods { { Upgrade.Mod.GoldFind, 1.25 } }),
                    new Upgrade(300, "Promote", "Massive DPS boost, but fire rate is reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(310, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(325, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(350, "Plasma", "2.5x DPS", spritePlasma, new Upgrade.Mods { { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(375, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(385, "Critical Damage", "Increase Critical Strike Damage by 3x", spriteCriticalDamage, new Upgrade.Mods { { Upgrade.Mod.CriticalDamage, 3 } }),
                    new Upgrade(400, "Promote", "Massive DPS boost, but fire rate is reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(410, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(425, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(450, "Plasma", "2.5x DPS", spritePlasma, new Upgrade.Mods { { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(475, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(485, "Fire Power", "Increase Clicker Pistol damage by 0.5% of Total DPS", spriteFirePower, new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 0.005 } }),
                    new Upgrade(500, "Training 1", "Start 'Spec Ops' training, small DPS boost & fire rate is reduced", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 1 } }),
                    new Upgrade(600, "Training 2", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 2 }, { Upgrade.Mod.FireRate, 2 } }),
                    new Upgrade(700, "Training 3", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 3 }, { Upgrade.Mod.FireRate, 4 } }),
                    new Upgrade(800, "Training 4", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 4 }, { Upgrade.Mod.FireRate, 8 } }),
                    new Upgrade(900, "Training 5", "2.5x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 5 }, { Upgrade.Mod.FireRate, 20 } }),
                    new Upgrade(1000, "Spec Ops", "Colossal DPS boost, but fire rate is reduced",  spriteSpecOps, new Upgrade.Mods { { Upgrade.Mod.SpecOps, 1 } }),
                });

                // Only Flak Cannon and Spread Rifle set baseProjectileCount. The other heroes keep
                // whatever default Hero provides.
                _heroes[1] = new Hero();
                _heroes[1].name = "Flak Cannon";
                _heroes[1].weapon = heroWeapons.GetWeapon(HeroWeapons.WeaponType.FlakCannon);
                _heroes[1].baseDamage = 22;
                _heroes[1].baseRateOfFire = 2.5f;
                // The Projectiles value of 8 used by the Flak upgrades and Training 4 and 5 is
                // twice this base of 4.
                _heroes[1].baseProjectileCount = 4;
                _heroes[1].baseCostLevel = 1;
                _heroes[1].quickBuyKey = KeyCode.S;
                _heroes[1].SetStats(stats);
                // The Training FireRate values run 2, 4, 4, 10. The flat 4 to 4 step is the
                // projectile step, and 4 to 10 is the 2.5x that its description names. For
                // team-wide values, this list contributes Critical Chance at 85 and 285 and United
                // Front at 185 and 385.
                _heroes[1].SetUpgrades(new[]
                {
                    new Upgrade(10, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(25, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(50, "Flak", "2x Projectiles", spriteFlak, new Upgrade.Mods { { Upgrade.Mod.Projectiles, 8 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(75, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(85, "Critical Chance", "Increase Chance of Critical Strike by 2%", spriteCriticalChance, new Upgrade.Mods { { Upgrade.Mod.CriticalChance, 0.02 } } ),
                    new Upgrade(100, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(110, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(125, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(150, "Flak", "2x Projectiles", spriteFlak, new Upgrade.Mods { { Upgrade.Mod.Projectiles, 8 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(175, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(185, "United Front", "Increases Team DPS by 20%", spriteUnitedFront, new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 1.2 } } ),
                    new Upgrade(200, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(210, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(225, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(250, "Flak", "2x Projectiles", spriteFlak, new Upgrade.Mods { { Upgrade.Mod.Projectiles, 8 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(275, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(285, "Critical Chance", "Increase Chance of Critical Strike by 2%", spriteCriticalChance, new Upgrade.Mods { { Upgrade.Mod.CriticalChance, 0.02 } } ),
                    new Upgrade(300, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(310, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(325, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(350, "Flak", "2x Projectiles", spriteFlak, new Upgrade.Mods { { Upgrade.Mod.Projectiles, 8 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(375, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(385, "United Front", "Increases Team DPS by 20%", spriteUnitedFront, new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 1.2 } } ),
                    new Upgrade(400, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(410, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(425, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(450, "Flak", "2x Projectiles", spriteFlak, new Upgrade.Mods { { Upgrade.Mod.Projectiles, 8 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(475, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(485, "Fire Power", "Increase Click Pistol damage by 0.5% of Total DPS", spriteFirePower, new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 0.005 } }),
                    new Upgrade(500, "Training 1", "Start 'Spec Ops' training, small DPS boost & fire rate is reduced", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 1 } }),
                    new Upgrade(600, "Training 2", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 2 }, { Upgrade.Mod.FireRate, 2 } }),
                    new Upgrade(700, "Training 3", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 3 }, { Upgrade.Mod.FireRate, 4 } }),
                    new Upgrade(800, "Training 4", "2x Projectiles & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 4 }, { Upgrade.Mod.FireRate, 4 }, { Upgrade.Mod.Projectiles, 8 } }),
                    new Upgrade(900, "Training 5", "2.5x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 5 }, { Upgrade.Mod.FireRate, 10 }, { Upgrade.Mod.Projectiles, 8 } }),
                    new Upgrade(1000, "Spec Ops", "Colossal DPS boost, but fire rate & projectile # are reduced",  spriteSpecOps, new Upgrade.Mods { { Upgrade.Mod.SpecOps, 1 } }),
                });

                // Spread Rifle starts at damage 74, base rate of fire 2 and three projectiles.
                _heroes[2] = new Hero();
                _heroes[2].name = "Spread Rifle";
                _heroes[2].weapon = heroWeapons.GetWeapon(HeroWeapons.WeaponType.SpreadRifle);
                _heroes[2].baseDamage = 74;
                _heroes[2].baseRateOfFire = 2f;
                // The Spread upgrades' Projectiles value of 6 is twice this base of 3. Each Spread
                // upgrade also carries a FireRate value of 2 alongside it.
                _heroes[2].baseProjectileCount = 3;
                _heroes[2].baseCostLevel = 2;
                _heroes[2].quickBuyKey = KeyCode.D;
                _heroes[2].SetStats(stats);
                // This list feeds all four team-wide values: United Front at 85 and 485, Critical
                // Damage at 185, Critical Chance at 285 and Gold Find 1.5 at 385.
                _heroes[2].SetUpgrades(new[]
                {
                    new Upgrade(10, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(25, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(50, "Spread", "2x Projectiles", spriteSpread, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.Projectiles, 6 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(75, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(85, "United Front", "Increases Team DPS by 20%", spriteUnitedFront, new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 1.2 } } ),
                    new Upgrade(100, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(110, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(125, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(150, "Spread", "2x Projectiles", spriteSpread, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.Projectiles, 6 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(175, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(185, "Critical Damage", "Increase Critical Strike Damage by 3x", spriteCriticalDamage, new Upgrade.Mods { { Upgrade.Mod.CriticalDamage, 3 } }),
                    new Upgrade(200, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(210, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(225, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(250, "Spread", "2x Projectiles", spriteSpread, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.Projectiles, 6 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(275, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(285, "Critical Chance", "Increase Chance of Critical Strike by 2%", spriteCriticalChance, new Upgrade.Mods { { Upgrade.Mod.CriticalChance, 0.02 } } ),
                    new Upgrade(300, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(310, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(325, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(350, "Spread", "2x Projectiles", spriteSpread, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.Projectiles, 6 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(375, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(385, "Gold Find", "Increases All Gold Found by 50%", spriteGolden, new Upgrade.Mods { { Upgrade.Mod.GoldFind, 1.5 } }),
                    new Upgrade(400, "Promote", "Massive DPS boost, but fire rate & projectile # are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(410, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(425, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(450, "Spread", "2x Projectiles", spriteSpread, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.Projectiles, 6 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(475, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(485, "United Front", "Increases Team DPS by 20%", spriteUnitedFront, new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 1.2 } } ),
                    new Upgrade(500, "Training 1", "Start 'Spec Ops' training, small DPS boost & fire rate is reduced", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 1 } }),
                    new Upgrade(600, "Training 2", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 2 }, { Upgrade.Mod.FireRate, 2 } }),
                    new Upgrade(700, "Training 3", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 3 }, { Upgrade.Mod.FireRate, 4 } }),
                    new Upgrade(800, "Training 4", "2x Projectiles & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 4 }, { Upgrade.Mod.FireRate, 4 }, { Upgrade.Mod.Projectiles, 6 } }),
                    new Upgrade(900, "Training 5", "2.5x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 5 }, { Upgrade.Mod.FireRate, 10 }, { Upgrade.Mod.Projectiles, 6 } }),
                    new Upgrade(1000, "Spec Ops", "Colossal DPS boost, but fire rate & projectile # are reduced",  spriteSpecOps, new Upgrade.Mods { { Upgrade.Mod.SpecOps, 1 } }),
                });

                // Rocket Launcher has the lowest rate of fire so far and is the only hero whose
                // base values include splash.
                _heroes[3] = new Hero();
                _heroes[3].name = "Rocket Launcher";
                _heroes[3].weapon = heroWeapons.GetWeapon(HeroWeapons.WeaponType.RocketLauncher);
                _heroes[3].baseDamage = 245;
                _heroes[3].baseRateOfFire = 1f;
                _heroes[3].baseCostLevel = 3;
                // Only the Rocket Launcher sets baseSpash. Every Booster upgrade and Training 4
                // and 5 carry a Splash value of 0.5, twice this 0.25.
                _heroes[3].baseSpash = 0.25;
                _heroes[3].quickBuyKey = KeyCode.F;
                _heroes[3].SetStats(stats);
                // The Recalculate methods read only the mods dictionary, never the description
                // text. For team-wide values, this list contributes Critical Chance at 185 and
                // United Front at 385 and 485.
                _heroes[3].SetUpgrades(new[]
                {
                    new Upgrade(10, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(25, "Booster", "2x Splash Damage and DPS", spriteBooster, new Upgrade.Mods { { Upgrade.Mod.Splash, 0.5 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(50, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(75, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(85, "Fire Power", "Increase Click Pistol damage by 0.5% of Total DPS", spriteFirePower, new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 0.005 } }),
                    new Upgrade(100, "Promote", "Massive DPS boost, but fire rate & splash damage are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(110, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(125, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(150, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(175, "Booster", "2x Splash Damage & 3x DPS", spriteBooster, new Upgrade.Mods { { Upgrade.Mod.Splash, 0.5 }, { Upgrade.Mod.HeroDPS, 3 } }),
                    new Upgrade(185, "Critical Chance", "Increase Chance of Critical Strike by 2%", spriteCriticalChance, new Upgrade.Mods { { Upgrade.Mod.CriticalChance, 0.02 } } ),
                    new Upgrade(200, "Promote", "Massive DPS boost, but fire rate & splash damage are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(210, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(225, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(250, "Booster", "2x Splash Damage 3x DPS", spriteBooster, new Upgrade.Mods { { Upgrade.Mod.Splash, 0.5 }, { Upgrade.Mod.HeroDPS, 3 } }),
                    new Upgrade(275, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(285, "Fire Power", "Increase Click Pistol damage by 0.5% of Total DPS", spriteFirePower, new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 0.005 } }),
                    new Upgrade(300, "Promote", "Massive DPS boost, but fire rate & splash damage are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(310, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(325, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(350, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(375, "Booster", "2x Splash Damage 3x DPS", spriteBooster, new Upgrade.Mods { { Upgrade.Mod.Splash, 0.5 }, { Upgrade.Mod.HeroDPS, 3 } }),
                    new Upgrade(385, "United Front", "Increases Team DPS by 20%", spriteUnitedFront, new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 1.2 } } ),
                    new Upgrade(400, "Promote", "Massive DPS boost, but fire rate & splash damage are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(410, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(425, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(450, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(475, "Booster", "2x Splash Damage 3x DPS", spriteBooster, new Upgrade.Mods { { Upgrade.Mod.Splash, 0.5 }, { Upgrade.Mod.HeroDPS, 3 } }),
                    new Upgrade(485, "United Front", "Increases Team DPS by 20%", spriteUnitedFront, new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 1.2 } } ),
                    new Upgrade(500, "Training 1", "Start 'Spec Ops' training, small DPS boost & fire rate is reduced", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 1 } }),
                    new Upgrade(600, "Training 2", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 2 }, { Upgrade.Mod.FireRate, 2 } }),
                    new Upgrade(700, "Training 3", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 3 }, { Upgrade.Mod.FireRate, 4 } }),
                    new Upgrade(800, "Training 4", "2x Splash Damage & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 4 }, { Upgrade.Mod.FireRate, 4 }, { Upgrade.Mod.Splash, 0.5 } }),
                    new Upgrade(900, "Training 5", "2.5x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 5 }, { Upgrade.Mod.FireRate, 10 }, { Upgrade.Mod.Splash, 0.5 } }),
                    new Upgrade(1000, "Spec Ops", "Colossal DPS boost, but fire  rate & splash damage are reduced",  spriteSpecOps, new Upgrade.Mods { { Upgrade.Mod.SpecOps, 1 } }),
                });

                // Particle Ball is the last and strongest hero: base damage 976 at base rate of
                // fire 0.75.
                _heroes[4] = new Hero();
                _heroes[4].name = "Particle Ball";
                _heroes[4].weapon = heroWeapons.GetWeapon(HeroWeapons.WeaponType.ParticleBall);
                _heroes[4].baseDamage = 976;
                _heroes[4].baseRateOfFire = 0.75f;
                _heroes[4].baseCostLevel = 4;
                // Only Particle Ball sets baseCollider. Its Collider upgrades and its Training 4
                // and 5 steps carry a Collider value of 10.
                _heroes[4].baseCollider = 5;
                _heroes[4].quickBuyKey = KeyCode.G;
                _heroes[4].SetStats(stats);
                // For team-wide values, this list contributes United Front at 185, Critical Chance
                // at 285 and Gold Find 1.5 at 385.
                _heroes[4].SetUpgrades(new[]
                {
                    new Upgrade(10, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(25, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(50, "Collider", "Critical Burst Damage Does 10x Damage", spriteParticle, new Upgrade.Mods { { Upgrade.Mod.Collider, 10 } }),
                    new Upgrade(75, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(85, "Fire Power", "Increase Click Pistol damage by 0.5% of Total DPS", spriteFirePower, new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 0.005 } }),
                    new Upgrade(100, "Promote", "Massive DPS boost, but fire rate & critical burst are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(110, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(125, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(150, "Collider", "Critical Burst Damage Does 10x Damage", spriteParticle, new Upgrade.Mods { { Upgrade.Mod.Collider, 10 } }),
                    new Upgrade(175, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(185, "United Front", "Increases Team DPS by 20%", spriteUnitedFront, new Upgrade.Mods { { Upgrade.Mod.UnitedFront, 1.2 } } ),
                    new Upgrade(200, "Promote", "Massive DPS boost, but fire rate & critical burst are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(210, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(225, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(250, "Collider", "Critical Burst Damage Does 10x Damage", spriteParticle, new Upgrade.Mods { { Upgrade.Mod.Collider, 10 } }),
                    new Upgrade(275, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(285, "Critical Chance", "Increase Chance of Critical Strike by 2%", spriteCriticalChance, new Upgrade.Mods { { Upgrade.Mod.CriticalChance, 0.02 } } ),
                    new Upgrade(300, "Promote", "Massive DPS boost, but fire rate & critical burst are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(310, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(325, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(350, "Collider", "Critical Burst Damage Does 10x Damage", spriteParticle, new Upgrade.Mods { { Upgrade.Mod.Collider, 10 } }),
                    new Upgrade(375, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(385, "Gold Find", "Increases All Gold Found by 50%", spriteGolden, new Upgrade.Mods { { Upgrade.Mod.GoldFind, 1.5 } }),
                    new Upgrade(400, "Promote", "Massive DPS boost, but fire rate & critical burst are reduced", spritePromote, new Upgrade.Mods { { Upgrade.Mod.Promotion, 1 } }),
                    new Upgrade(410, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(425, "Rapid", "2x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2 }, { Upgrade.Mod.HeroDPS, 2 } }),
                    new Upgrade(450, "Collider", "Critical Burst Damage Does 10x Damage", spriteParticle, new Upgrade.Mods { { Upgrade.Mod.Collider, 10 } }),
                    new Upgrade(475, "Rapid", "2.5x Fire Rate", spriteFireRate, new Upgrade.Mods { { Upgrade.Mod.FireRate, 2.5 }, { Upgrade.Mod.HeroDPS, 2.5 } }),
                    new Upgrade(485, "Fire Power", "Increase Click Pistol damage by 0.5% of Total DPS", spriteFirePower, new Upgrade.Mods { { Upgrade.Mod.ClickDamage, 0.005 } }),
                    new Upgrade(500, "Training 1", "Start 'Spec Ops' training, small DPS boost & fire rate is reduced", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 1 } }),
                    new Upgrade(600, "Training 2", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 2 }, { Upgrade.Mod.FireRate, 2 } }),
                    new Upgrade(700, "Training 3", "2x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 3 }, { Upgrade.Mod.FireRate, 4 } }),
                    new Upgrade(800, "Training 4", "Critical Burst Damage does 10x Damage & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 4 }, { Upgrade.Mod.FireRate, 4 }, { Upgrade.Mod.Collider, 10 } }),
                    new Upgrade(900, "Training 5", "2.5x Fire Rate & small DPS boost", spriteTraining, new Upgrade.Mods { { Upgrade.Mod.Training, 5 }, { Upgrade.Mod.FireRate, 10 }, { Upgrade.Mod.Collider, 10 } }),
                    new Upgrade(1000, "Spec Ops", "Colossal DPS boost, but fire rate & critical burst are reduced",  spriteSpecOps, new Upgrade.Mods { { Upgrade.Mod.SpecOps, 1 } }),
                });

                // Reads the property again from inside its own getter. This does not recurse
                // further, because _heroes is already assigned and the nested read returns it at
                // once. Subscribing inside the null check means each hero's three listeners are
                // added only once.
                foreach (var hero in heroes)
                {
                    hero.onHeroChanged.AddListener(OnHeroChanged);
                    hero.onUnitedFrontAdded.AddListener(OnUnitedFrontPurchased);
                    hero.onTargetChanged.AddListener(OnTargetChanged);
                }
            }
           
            return _heroes;
        }
    }

    /// <summary>
    /// Only the United Front multiplier is rebuilt here. The critical and gold values keep their
    /// field defaults until a hero raises onHeroChanged or FromJson runs. If the team has not been
    /// read yet, this read builds it. If any United Front upgrades already count as purchased, the
    /// multiplier moves off 1 and onUnitedFrontChanged fires.
    /// </summary>
    void Start()
    {
        RecalculateUnitedFrontMultiplier();
    }

    /// <summary>
    /// Each frame every hero applies its damage, starting with the last hero (Particle Ball) and
    /// ending with the first (Pulse Pistol).
    /// </summary>
    void Update()
    {
        for(int i=heroes.Length-1; i >= 0; i--)
            heroes[i].ApplyDamage();
    }

    // Hero is no component, so the engine's resume reaches each through the team.
    void OnApplicationPause(bool pauseStatus)
    {
        // Passes the pause flag unchanged to each hero in index order.
        for (int i = 0; i < heroes.Length; i++)
            heroes[i].OnApplicationPause(pauseStatus);
    }

    /// <summary>
    /// Team-level target event. Unlike the two change events it is an instance field, so listeners
    /// need a reference to this component.
    /// </summary>
    public TargetChangedEvent onTargetChanged = new TargetChangedEvent();

    /// <summary>
    /// Relays a hero's target change unchanged, so listeners subscribe once here instead of to each
    /// hero.
    /// </summary>
    private void OnTargetChanged(HeroWeapons.WeaponType weaponType, BoxEnemy boxEnemy)
    {
        onTargetChanged.Invoke(weaponType, boxEnemy);
    }

    /// <summary>
    /// Rebuilds the three values any hero change may affect before notifying, so listeners already
    /// see fresh values through the static getters. United Front is not rebuilt here; it has its
    /// own path through onUnitedFrontAdded.
    /// </summary>
    private void OnHeroChanged()
    {
        RecalculateCriticalMultiplier();
        RecalculateCriticalChance();
        RecalculateGoldFindMultiplier(); 
        onHeroesChanged.Invoke();
    }

    private void OnUnitedFrontPurchased()
    {
        RecalculateUnitedFrontMultiplier();
    }

    /// <summary>
    /// Returns the cached product, which changes only when RecalculateUnitedFrontMultiplier runs.
    /// </summary>
    public static double GetUnitedFrontMultiplier()
    {
        return instance.unitedFrontMultiplier;
    }

    /// <summary>
    /// Multiplies together every purchased United Front value across all heroes, starting from 1.
    /// For example, Flak Cannon's 185 upgrade and Spread Rifle's 85 upgrade, each 1.2, give 1.44.
    /// The previous value is kept so that onUnitedFrontChanged fires only when the product differs,
    /// using an exact double comparison.
    /// </summary>
    private void RecalculateUnitedFrontMultiplier()
    {
        double oldUnitedFrontMultiplier = unitedFrontMultiplier;
        unitedFrontMultiplier = 1;
        // Walks all five heroes, so a United Front upgrade bought on any one of them scales the
        // whole team.
        foreach(var hero in heroes)
        {
            foreach (var upgrade in hero.GetBaseUpgrades())
            {
                // Stopping at the first unpurchased upgrade means only the bought prefix of each
                // hero's list counts. Any upgrade marked purchased after an unpurchased one is
                // ignored. The three methods below use the same rule.
                if (!upgrade.IsPurchased())
                    break;
                if (upgrade.mods.ContainsKey(Upgrade.Mod.UnitedFront))
                {
                    unitedFrontMultiplier = unitedFrontMultiplier * upgrade.mods[Upgrade.Mod.UnitedFront];
                }
            }
        }

        if (oldUnitedFrontMultiplier != unitedFrontMultiplier)
            onUnitedFrontChanged.Invoke();
    }

    /// <summary>
    /// With nothing bought, this returns the base value of 5.
    /// </summary>
    public static double GetCriticalMultiplier()
    {
        return instance.criticalMultiplier;
    }

    /// <summary>
    /// Critical Damage values are added to the base 5, not multiplied. For example, buying Pulse
    /// Pistol's 185 and Spread Rifle's 185 upgrades gives 5 + 3 + 3 = 11.
    /// </summary>
    private void RecalculateCriticalMultiplier()
    {
        // Resetting to the base before summing keeps repeated rebuilds from stacking onto the
        // previous result.
        criticalMultiplier = 5;
        foreach (var hero in heroes)
        {
            foreach (var upgrade in hero.GetBaseUpgrades())
            {
                if (!upgrade.IsPurchased())
                    break;
                if (upgrade.mods.ContainsKey(Upgrade.Mod.CriticalDamage))
                {
                    criticalMultiplier += upgrade.mods[Upgrade.Mod.CriticalDamage];
                }
            }
        }
    }

    public static float GetCriticalChance()
    {
        return instance.criticalChance;
    }

    /// <summary>
    /// Sums purchased Critical Chance values as a float, starting from 0, with no upper limit. For
    /// example, Flak Cannon's 85 upgrade and Rocket Launcher's 185 upgrade give 0.02 + 0.02 = 0.04.
    /// </summary>
    private void RecalculateCriticalChance()
    {
        criticalChance = 0;
        foreach (var hero in heroes)
        {
            foreach (var upgrade in hero.GetBaseUpgrades())
            {
                if (!upgrade.IsPurchased())
                    break;
                if (upgrade.mods.ContainsKey(Upgrade.Mod.CriticalChance))
                {
                    criticalChance += (float)upgrade.mods[Upgrade.Mod.CriticalChance];
                }
            }
        }
    }

    public static double GetGoldFindMultiplier()
    {
        return instance.goldFindMultiplier;
    }

    /// <summary>
    /// Multiplies purchased Gold Find values starting from 1. Each value is cast to float first;
    /// 1.25 and 1.5 convert exactly. For example, Pulse Pistol's 285 upgrade (1.25) and Spread
    /// Rifle's 385 upgrade (1.5) give 1.875.
    /// </summary>
    private void RecalculateGoldFindMultiplier()
    {
        goldFindMultiplier = 1;
        foreach (var hero in heroes)
        {
            foreach (var upgrade in hero.GetBaseUpgrades())
            {
                if (!upgrade.IsPurchased())
                    break;
                if (upgrade.mods.ContainsKey(Upgrade.Mod.GoldFind))
                {
                    goldFindMultiplier = goldFindMultiplier * (float) upgrade.mods[Upgrade.Mod.GoldFind];
                }
            }
        }
    }

    /// <summary>
    /// Passes the time warp to every hero in index order. It goes through instance, so Awake must
    /// have run.
    /// </summary>
    public static void DoTimeWarp()
    {
        foreach (Hero hero in instance.heroes)
        {
            hero.DoTimeWarp();
        }
    }

    /// <summary>
    /// Counts heroes whose curLevel is above 0, so the result ranges from 0 to 5.
    /// </summary>
    public int GetTotalPurchasedHeroes()
    {
        int result = 0;
        for (int i = 0; i < heroes.Length; i++)
        {
            if (heroes[i].curLevel > 0)
                result++;
        }
        return result;
    }

    /// <summary>
    /// Static, so listeners can subscribe without a reference to this component. Both stay null
    /// until Awake creates them.
    /// </summary>
    public static HeroesChangedEvent onHeroesChanged;
    public static HeroesChangedEvent onUnitedFrontChanged;


    /// <summary>
    /// Wraps the heroes in an object under the Heroes key, with one array entry per hero in index
    /// order, matching what FromJson reads back.
    /// </summary>
    public JSONObject ToJson()
    {
        JSONObject saveData = new JSONObject();

        JSONObject heroesJson = new JSONObject(JSONObject.Type.ARRAY);
        saveData.AddField("Heroes", heroesJson);
        foreach (Hero hero in heroes)
        {
            heroesJson.Add(hero.ToJson());
        }

        return saveData;
    }

    /// <summary>
    /// Restores each hero from the array entry at the same index. If the Heroes field is missing,
    /// it returns at once, leaving the heroes and the cached values untouched.
    /// </summary>
    public void FromJson(JSONObject json)
    {
        if(!json.HasField("Heroes"))
        {
            return;
        }

        JSONObject heroesJson = json["Heroes"];
        // The loop runs over this team's five heroes, not over the saved array's length, so the
        // save needs an entry for every index.
        for (int i = 0; i < heroes.Length; i++)
        {
            heroes[i].FromJson(heroesJson[i]);
        }

        // Rebuilds all four cached team values after loading, so they match the loaded upgrades
        // regardless of any hero events. Only the United Front rebuild can raise an event here,
        // when the product changed; this method itself never invokes onHeroesChanged.
        RecalculateCriticalMultiplier();
        RecalculateCriticalChance();
        RecalculateGoldFindMultiplier();
        RecalculateUnitedFrontMultiplier();
    }

    
}

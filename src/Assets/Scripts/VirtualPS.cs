/*
 * Fires one-off particle bursts from a set of scene particle systems through static calls, routed
 * through the instance set in Awake. Each burst emits a fixed count, and where a position is
 * passed the system is moved there first. With the Reduce Particles setting on, counts drop to a
 * quarter, with a minimum of one.
 */
using UnityEngine;

public class VirtualPS : MonoBehaviour
{
    public enum SparkType { small, large }

    public ParticleSystem smallExplosion;
    public ParticleSystem sparksSmall;
    public ParticleSystem sparksLarge;
    public ParticleSystem artifactBuy;
    public ParticleSystem dimensionShift;
    public ParticleSystem promote;
    public ParticleSystem training;
    public ParticleSystem specOps;
    public ParticleSystem upgrade;
    public ParticleSystem levelUp;

    static VirtualPS instance;

    void Awake()
    {
        instance = this;
    }

    public static void SmallExplosion(Vector3 position)
    {
        Emit(instance.smallExplosion, position, 20);
    }

    public static void Sparks(Vector3 position, HeroWeapons.WeaponType weaponType, SparkType sparkType, float scale)
    {
        if (sparkType == SparkType.small)
        {
            Emit(instance.sparksSmall, position, 4);
        }
        else
        {
            // Large sparks grow with scale clamped to 0..1: a scale of 0.5 gives 10 + 10 = 20
            // particles.
            Emit(instance.sparksLarge, position, 10 + (int)(Mathf.Clamp01(scale) * 20f));
        }
    }

    public static void ArtifactBuy() { Emit(instance.artifactBuy, 40); }
    public static void DimensionShift() { Emit(instance.dimensionShift, 60); }
    public static void Promote() { Emit(instance.promote, 40); }
    public static void Training() { Emit(instance.training, 40); }
    public static void SpecOps() { Emit(instance.specOps, 40); }
    public static void Upgrade() { Emit(instance.upgrade, 20); }
    public static void LevelUp() { Emit(instance.levelUp, 10); }

    static void Emit(ParticleSystem particleSystem, Vector3 position, int count)
    {
        particleSystem.transform.position = position;
        Emit(particleSystem, count);
    }

    static void Emit(ParticleSystem particleSystem, int count)
    {
        if (Settings.GetToggleValue(Settings.Setting_Toggle.ReduceParticles))
        {
            // Example: 10 becomes 2, and 3 becomes 1 rather than 0.
            count = Mathf.Max(1, count / 4);
        }
        particleSystem.Emit(count);
    }
}

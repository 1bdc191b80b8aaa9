/*
 * Plays award effects through static calls on the last instance to wake. Each tier emits one
 * particle from its own system, and only bronze and gold also play a sound.
 */
using UnityEngine;

public class AwardFireworks : MonoBehaviour
{
	public ParticleSystem fireworksBronze;
	public ParticleSystem fireworksSilver;
	public ParticleSystem fireworksGold;
	public ParticleSystem fireworksDiamond;
	public AudioSource audioBronze;
	public AudioSource audioGold;
	
	private static AwardFireworks instance;

	void Awake()
	{
		instance = this;
	}

	public static void FireworkBronze()
	{
		instance.audioBronze.Play();
		instance.fireworksBronze.Emit(1);
	}

	public static void FireworkSilver()
	{
		instance.fireworksSilver.Emit(1);
	}

	public static void FireworkGold()
	{
		instance.audioGold.Play();
		instance.fireworksGold.Emit(1);
	}

	public static void FireworkDiamond()
	{
		instance.fireworksDiamond.Emit(1);
	}
}

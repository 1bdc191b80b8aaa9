/*
 * Stores on/off and multi-value display settings in PlayerPrefs, one key per Setting_Toggle value,
 * and raises a static UnityEvent on each change so listeners can react. The events exist only
 * after a Settings component's Awake has run, so the setters need that first.
 */
using UnityEngine;
using UnityEngine.Events;

public class Settings : MonoBehaviour
{
	// PlayerPrefs constants
	static readonly string ACTIVATE_ALL_KEY = "ActivateAll";
	static readonly string RAINBOW_BALL_ADS_KEY = "RainbowBallAds";

	/// <summary>
	/// Indexed by the Setting_Toggle ordinal, like SETTING_DEFAULTS, so the enum and both arrays
	/// must keep the same order and length.
	/// </summary>
	static string[] SETTING_KEYS = new string[]
	{
		"RainbowBallAds",
		"NumberDisplayType",
		"CustomCrosshair",
		"PostProcessing",
		"ReduceParticles",
		"ScreenShake",
		"LeftHandedWeapon",
		"NumberNotation",
		"LimitFramerate",
		"NightMode"
	};

	/// <summary>
	/// These values are returned when a key has never been written to PlayerPrefs.
	/// </summary>
	static int[] SETTING_DEFAULTS = new int[]
	{
		1,	//RainbowBalls
		0,	//ScientificNotation
		1,	//CustomCrosshair
		0,	//Post
		0,	//Particles
		1,	//ScreenShake
		1,	//LeftHanded
		0,	//NumberNotation
		1,	//FrameRate
		0	//NightMode
	};

	public enum Setting_Toggle
	{
		RainbowAdsEnabled,
		ScientificNotation,
		CustomCrosshair,
		PostProcessing,
		ReduceParticles,
		ScreenShake,
		LeftHandedWeapon,
		NumberNotation,
		LimitFramerate,
		NightMode
	}

	public static SettingsToggleEvent onToggleChanged = null;
	public static SettingsMultiToggleEvent onMultiToggleChanged = null;
	
	private static bool isActivateAllEnabled = false;
	private static bool rainbowBallAdsEnabled = true;

	void Awake()
	{
		onToggleChanged = new SettingsToggleEvent();
		onMultiToggleChanged = new SettingsMultiToggleEvent();
	}

	public static bool GetToggleValue(Setting_Toggle setting)
	{
		// True only for a stored 1; a multi-value setting holding 2 reads as false here.
		return (PlayerPrefs.GetInt(SETTING_KEYS[(int)setting], SETTING_DEFAULTS[(int)setting]) == 1);
	}

	public static void SetToggleValue(Setting_Toggle setting, bool isEnabled)
	{
		PlayerPrefs.SetInt(SETTING_KEYS[(int)setting], (isEnabled) ? 1 : 0);
		onToggleChanged.Invoke(setting, isEnabled);
	}

	public static int GetToggleMultiValue(Setting_Toggle setting)
	{
		return PlayerPrefs.GetInt(SETTING_KEYS[(int)setting], SETTING_DEFAULTS[(int)setting]);
	}

	/// <summary>
	/// Overload for multi-value settings: it stores the raw int and raises the multi-toggle event
	/// instead of the bool one.
	/// </summary>
	public static void SetToggleValue(Setting_Toggle setting, int value)
	{
		PlayerPrefs.SetInt(SETTING_KEYS[(int)setting], value);
		onMultiToggleChanged.Invoke(setting, value);
	}

	public class SettingsToggleEvent : UnityEvent<Setting_Toggle, bool> { }
	public class SettingsMultiToggleEvent : UnityEvent<Setting_Toggle, int> { }
}

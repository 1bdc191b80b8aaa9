/*
 * Sends profile, save and statistic traffic out to an inspector-assigned list of web services and
 * passes their callbacks back through static events. Awake records the single instance and creates
 * those events, so the static methods depend on Awake having run. Saving always writes PlayerPrefs
 * before handing the data to each service. A cloud load replaces local data only when its version
 * is strictly newer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ProfileManager : MonoBehaviour
{
	public class ProfileManagerEvent : UnityEvent { }
	public static ProfileManagerEvent onProfileLoaded = null;
	public static ProfileManagerEvent onAvatarLoaded = null;
	public static ProfileManagerEvent onCloudSaveComplete = null;
	public static ProfileManagerEvent onCloudSaveFailed = null;

	public BaseWebService[] webServices;

	private static ProfileManager instance;

	void Awake()
	{
		instance = this;

		onProfileLoaded = new ProfileManagerEvent();
		onAvatarLoaded = new ProfileManagerEvent();
		onCloudSaveComplete = new ProfileManagerEvent();
		onCloudSaveFailed = new ProfileManagerEvent();
	}

	/// <summary>
	/// Services are subscribed and initialized only once BrandManager reports ready and one further
	/// frame has passed; each service gets its listeners before Initialize, so callbacks raised
	/// during Initialize are caught.
	/// </summary>
	private IEnumerator Start()
	{
		while (!BrandManager.IsReady())
			yield return 0;	// Wait for brand

		// Further sequence events by a frame
		yield return 0;

		foreach (BaseWebService ws in webServices)
		{
			ws.onProfileLoaded.AddListener(this.OnProfileLoaded);
			ws.onAvatarLoaded.AddListener(this.OnAvatarLoaded);
			ws.onLoadFromCloud.AddListener(this.OnLoadFromCloud);
			ws.onSaveToCloudComplete.AddListener(this.OnSaveToCloudComplete);
			ws.onSaveToCloudFailed.AddListener(this.OnSaveToCloudFailed);
			ws.Initialize();
		}
	}

	/// <summary>
	/// Re-runs Initialize on every service without adding listeners again, since Start already
	/// attached them.
	/// </summary>
	public static void RetryLogin()
	{
		foreach (BaseWebService ws in instance.webServices)
		{
			ws.Initialize();
		}
	}

	void OnProfileLoaded()
	{
		onProfileLoaded.Invoke();
	}
	void OnAvatarLoaded()
	{
		onAvatarLoaded.Invoke();
	}

	/// <summary>
	/// Runs on each level load and subscribes to the listed stats of the Stats object in the new
	/// scene, if there is one.
	/// </summary>
	private void OnLevelWasLoaded(int levelIndex)
	{
		Stats stats = FindObjectOfType<Stats>();
		if (stats != null)
			SetupStatListeners(stats);
	}

	void SetupStatListeners(Stats stats)
	{
		stats.GetStat("Max Arena").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Total Time Cubes").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Total Time Warps").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Total Promotions").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Total Upgrades").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Total Dimension Shifts").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Timeline Time Cubes").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Timeline Max Time Cubes").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Timeline Max Wave").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Total Weapon Cubes").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Timeline Weapon Cubes").onStatChanged.AddListener(this.OnStatChanged);
		stats.GetStat("Timeline Max Weapon Cubes").onStatChanged.AddListener(this.OnStatChanged);
	}
	void OnStatChanged(Stats.Stat stat)
	{
		// Stat values are truncated to long before being forwarded to every service.
		SubmitStat(stat.key, (long)stat.value);
	}
	void SubmitStat(string statName, long value)
	{
		foreach (BaseWebService ws in webServices)
			ws.SubmitStat(statName, value);
	}

	public static string GetProfileName()
	{
		// Returns the first connected service's non-empty name in array order, falling back to
		// "Unknown".
		foreach (BaseWebService ws in instance.webServices)
			if (ws.IsConnected() && ws.GetProfileName() != string.Empty)
				return ws.GetProfileName();
		return "Unknown";
	}
	public static Texture2D GetAvatar()
	{
		foreach (BaseWebService ws in instance.webServices)
			if (ws.IsConnected() && ws.GetAvatar() != null)
				return ws.GetAvatar();
		return null;
	}

	void OnLoadFromCloud(System.Version cloudVersion, string saveStr)
	{
		// Get the local save version
		System.Version localVersion = new System.Version(PlayerPrefs.GetString("SaveVersion", "0.0"));

		// Compare versions
		bool isCloudSaveNewer = cloudVersion > localVersion;

		// A missing local version defaults to 0.0, so any cloud save with a higher version wins;
		// an equal or older cloud version leaves local data untouched. When it wins, the Arena
		// scene is reloaded only if it is the scene currently loaded.
		if (isCloudSaveNewer)
		{
			// Update the local save with the cloud save
			SaveLocal(cloudVersion, saveStr);

			// Save version is newer! Reload the arena
			if (Application.loadedLevelName == "Arena")
				Application.LoadLevel("Arena");
		}
	}
	public static string LoadGame()
	{
		return PlayerPrefs.GetString("SaveFile", string.Empty);
	}
	public static void SaveGame(System.Version version, string saveStr)
	{
		SaveGame(version, saveStr, false);
	}
	/// <summary>
	/// forceSave is passed unchanged to each service's SaveToCloud.
	/// </summary>
	public static void SaveGame(System.Version version, string saveStr, bool forceSave)
	{
		// Save locally first just in case
		SaveLocal(version, saveStr);

		// Then pass the save to our web services
		foreach (BaseWebService ws in instance.webServices)
			ws.SaveToCloud(version, saveStr, forceSave);
	}
	void OnSaveToCloudComplete()
	{
		onCloudSaveComplete.Invoke();
	}
	void OnSaveToCloudFailed()
	{
		onCloudSaveFailed.Invoke();
	}
	static void SaveLocal(System.Version version, string saveStr)
	{
		PlayerPrefs.SetString("SaveFile", saveStr);
		// The version is stored beside the save so OnLoadFromCloud can compare against it later.
		PlayerPrefs.SetString("SaveVersion", version.ToString());
		PlayerPrefs.Save();
	}

	public static void OnAchievementUnlocked(Achievements.Achievement achievement)
	{
		foreach (BaseWebService ws in instance.webServices)
			ws.UnlockAchievement(achievement);
	}

	/// <summary>
	/// Pushes the current values of six key stats at once, whether or not they changed.
	/// </summary>
	public static void SendVitalStats()
	{
		Stats stats = FindObjectOfType<Stats>();
		if (stats != null)
		{
			instance.OnStatChanged(stats.GetStat("Max Arena"));
			instance.OnStatChanged(stats.GetStat("Total Time Cubes"));
			instance.OnStatChanged(stats.GetStat("Timeline Time Cubes"));
			instance.OnStatChanged(stats.GetStat("Timeline Max Time Cubes"));
			instance.OnStatChanged(stats.GetStat("Timeline Max Wave"));
			instance.OnStatChanged(stats.GetStat("Total Time Warps"));
		}
	}
}

/*
 * Connects the game's web-service hooks to TG_Services. Initialize logs in only when a pair code
 * is stored, then fetches the profile and loads the cloud save, each coroutine step waiting on the
 * one before. Results reach the game through the base class's events. Saves, stats and
 * achievements are sent only while TG_Services reports a connection, and a failed save also sets
 * the static cloudSaveFailed flag.
 */
using System.Collections;
using UnityEngine;
using BelbeRia;
using BelbeRia.Gaia;

public class TGWS : BaseWebService
{
	public static bool cloudSaveFailed = false;

	private string profileName = string.Empty;
	private Texture2D avatar;

	public override void Initialize()
	{
		if (PlayerPrefs.HasKey("PairCode"))
			StartCoroutine(LoginCoroutine());
	}

	IEnumerator LoginCoroutine()
	{
		TG_AuthenticateResponse r = new TG_AuthenticateResponse();
		yield return StartCoroutine(TG_Services.Authenticate.Login(PlayerPrefs.GetString("PairCode"), PlayerPrefs.GetString("DeviceGuid"), r));
		// A failed login stops here, so neither the profile nor the cloud save is loaded.
		if (!r.success)
		{
			Debug.Log("TGWS login failed: " + r.error);
			yield break;
		}

		TG_ProfileResponse profile = new TG_ProfileResponse();
		yield return StartCoroutine(TG_Services.Profile.Get(profile));
		// A failed profile fetch is skipped, and the cloud load still runs.
		if (profile.success)
		{
			profileName = profile.userName;
			onProfileLoaded.Invoke();

			avatar = profile.avatar;
			if (avatar != null)
				onAvatarLoaded.Invoke();
		}

		LoadFromCloud();
	}

	public override void LoadFromCloud()
	{
		StartCoroutine(LoadFromCloudCoroutine());
	}

	IEnumerator LoadFromCloudCoroutine()
	{
		TG_CloudLoadResponse r = new TG_CloudLoadResponse();
		yield return StartCoroutine(TG_Services.CloudSave.Load(r));
		// An empty save string is ignored, so onLoadFromCloud fires only with data.
		if (r.success && r.data != string.Empty)
			onLoadFromCloud.Invoke(new System.Version(r.version), r.data);
	}

	public override void SaveToCloud(System.Version version, string saveStr, bool forceSave)
	{
		if (TG_Services.IsConnected)
			StartCoroutine(SaveToCloudCoroutine(version, saveStr, forceSave));
	}

	IEnumerator SaveToCloudCoroutine(System.Version version, string saveStr, bool forceSave)
	{
		TG_Response r = new TG_Response();
		yield return StartCoroutine(TG_Services.CloudSave.Save(version.ToString(), saveStr, forceSave, r));

		// This is set on every save result, so a later success clears it.
		cloudSaveFailed = !r.success;
		if (r.success)
			onSaveToCloudComplete.Invoke();
		else
			onSaveToCloudFailed.Invoke();
	}

	public override void SubmitStat(string statName, long value)
	{
		if (TG_Services.IsConnected)
			StartCoroutine(TG_Services.Stats.Submit(statName, value, new TG_Response()));
	}

	public override void UnlockAchievement(Achievements.Achievement achievement)
	{
		// Achievements passes null once at start, only to refresh its own totals.
		if (TG_Services.IsConnected && achievement != null)
			StartCoroutine(TG_Services.Achievements.Unlock(achievement.name, new TG_Response()));
	}

	public override string GetProfileName()
	{
		return profileName;
	}

	public override Texture2D GetAvatar()
	{
		return avatar;
	}

	public override bool IsConnected()
	{
		return TG_Services.IsConnected;
	}
}

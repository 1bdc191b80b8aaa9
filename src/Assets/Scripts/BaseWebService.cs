/*
 * Abstract base for a platform web service component: subclasses supply profile name, avatar, stat
 * submission, achievements, connection state and cloud save and load. The public UnityEvent fields
 * give listeners hooks for profile, avatar and cloud results. onLoadFromCloud carries a version
 * and a save string, the same pair that SaveToCloud takes.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class BaseWebService : MonoBehaviour {
	public WebServiceEvent onProfileLoaded = new WebServiceEvent();
	public WebServiceEvent onAvatarLoaded = new WebServiceEvent();

	public LoadFromCloudEvent onLoadFromCloud = new LoadFromCloudEvent();
	public SaveToCloudCompleteEvent onSaveToCloudComplete = new SaveToCloudCompleteEvent();
	public SaveToCloudFailedEvent onSaveToCloudFailed = new SaveToCloudFailedEvent();

	public class WebServiceEvent : UnityEvent {
	}

	public class LoadFromCloudEvent : UnityEvent<System.Version, string> {
	}

	public class SaveToCloudCompleteEvent : UnityEvent {
	}

	public class SaveToCloudFailedEvent : UnityEvent {
	}

	public abstract void Initialize();
	public abstract void SubmitStat(string statName, long value);
	public abstract string GetProfileName();
	public abstract Texture2D GetAvatar();
	public abstract void LoadFromCloud();
	public abstract void SaveToCloud(System.Version version, string saveStr, bool forceSave);
	public abstract bool IsConnected();
	public abstract void UnlockAchievement(Achievements.Achievement achievement);
}

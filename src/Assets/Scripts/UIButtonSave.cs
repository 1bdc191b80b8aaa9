/*
 * Save button plus autosave timer. Update saves every 60 seconds of game time, and a click saves
 * at once with a forced cloud save; both restart the timer. While the label is visible it shows
 * the seconds since the last save and the cloud status. The cloud or floppy icon follows that
 * status and refreshes on each save and on ProfileManager's cloud-save events, which are
 * subscribed only while enabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButtonSave : MonoBehaviour, IPointerClickHandler
{
    public SaveLoad     saveLoad;
    public Text         textLastSaved;
    public GameObject   iconCloudGO;
    public GameObject   iconFloppyGO;
    
    float               lastSaveTime;
    /// <summary>
    /// Starts at SECONDS_BETWEEN_SAVES, so the first autosave happens once Time.time passes 60.
    /// </summary>
    float               nextSaveTime            = SECONDS_BETWEEN_SAVES;
    static readonly float SECONDS_BETWEEN_SAVES = 60.0f;

    void Start()
    {
        lastSaveTime    = Time.time;

        RefreshIcon();
    }

    void OnEnable()
    {
        ProfileManager.onCloudSaveComplete.AddListener(OnCloudSaveComplete);
        ProfileManager.onCloudSaveFailed.AddListener(OnCloudSaveFailed);
    }

    void OnDisable()
    {
        ProfileManager.onCloudSaveComplete.RemoveListener(OnCloudSaveComplete);
        ProfileManager.onCloudSaveFailed.RemoveListener(OnCloudSaveFailed);
    }

	public void OnPointerClick(PointerEventData eventData)
    {
        Save(true);
    }

    void Update()
    {
        if(Time.time > nextSaveTime)
        {
            Save(false);
        }

        // The autosave check sits above this early return, so it still runs while the label is
        // hidden.
        if(!textLastSaved.gameObject.activeInHierarchy)
        {
            return;
        }

        int secondsSinceSave    = SecondsSinceSave();
        
        textLastSaved.text = string.Format("Last saved\n{0} seconds ago\n<color=#fff>Cloud Save:</color> {1}", secondsSinceSave, (IsConnectedToCloud() ? "Connected" : "Not Connected"));
    }

    int SecondsSinceSave()
    {
        return Mathf.FloorToInt(Time.time - lastSaveTime);
    }

    void Save(bool forceCloudSave)
    {
        nextSaveTime    = Time.time + SECONDS_BETWEEN_SAVES;
        lastSaveTime    = Time.time;

        // The icon shows the status as it was before this save; the ProfileManager events refresh
        // it when the cloud save completes or fails.
        RefreshIcon();
        saveLoad.Save(forceCloudSave);
    }

    void OnCloudSaveComplete()
    {
        RefreshIcon();
    }

    void OnCloudSaveFailed()
    {
        RefreshIcon();
    }

    bool IsConnectedToCloud()
    {
        return BelbeRia.TG_Services.IsConnected && !TGWS.cloudSaveFailed;
    }

    void RefreshIcon()
    {
        bool cloudConnected = IsConnectedToCloud();

        iconCloudGO.SetActive(cloudConnected);
        iconFloppyGO.SetActive(!cloudConnected);
    }
}

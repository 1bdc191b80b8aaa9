/*
 * Settings button that wipes all progress after confirmation. If the device holds a pair code but
 * the cloud is unreachable or the last cloud save failed, the prompt warns that the device will be
 * unpaired. In that case the pairing keys are deleted too; otherwise they survive. Mute and volume
 * preferences are kept across the wipe, then SaveLoad resets progress and the Arena scene reloads.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonResetAllProgress : MonoBehaviour, IPointerClickHandler
{
    public SaveLoad             saveLoad;
    public UIPopUpYesNo         popUpYesNo;
    public UIPopUpSettings      uiPopUpSettings;

    const string                PAIR_CODE_STR = "PairCode";
    
	public void OnPointerClick(PointerEventData eventData)
    {
        uiPopUpSettings.Hide();
        
        if(ShouldUnpair())
        {
            popUpYesNo.Show("Want to reset all progress?\n\nSince you are not connected to the cloud, this device will be unpaired.\n\n<color=#ff7b00>This is not the same as Time Warp, your data will be gone.</color>",
                            OnClickYesNo);
        }
        else
        {
            popUpYesNo.Show("Want to reset all progress?\n\n<color=#ff7b00>This is not the same as Time Warp, your data will be gone.</color>",
                            OnClickYesNo);
        }
	}

    private bool ShouldUnpair()
    {
        // A stored pair code is required; without one there is nothing to unpair.
        return PlayerPrefs.HasKey(PAIR_CODE_STR)
               && (!BelbeRia.TG_Services.IsConnected || TGWS.cloudSaveFailed);
    }

    private void OnClickYesNo(bool yesClicked)
    {
        if(yesClicked)
        {
            Reset();
        }
        uiPopUpSettings.Show();
    }

    private void Reset()
    {
        // Audio settings are captured before DeleteAll and written back afterwards. A missing key
        // is written back as 0.
        int   mutePrefs  = PlayerPrefs.GetInt("MUTE", 0);
        float sfxVolume  = PlayerPrefs.GetFloat("SFXVolume", 0f);
        float musicVolume  = PlayerPrefs.GetFloat("MusicVolume", 0f);

        // The pairing keys survive only if both exist and the cloud is usable; DeleteAll would
        // otherwise remove them.
        if(PlayerPrefs.HasKey(PAIR_CODE_STR) && PlayerPrefs.HasKey("DeviceGuid") && !ShouldUnpair())
        {
            string pairCode = PlayerPrefs.GetString(PAIR_CODE_STR, string.Empty);
            string deviceGuid = PlayerPrefs.GetString("DeviceGuid", string.Empty);

            PlayerPrefs.DeleteAll();

            PlayerPrefs.SetString(PAIR_CODE_STR, pairCode);
            PlayerPrefs.SetString("DeviceGuid", deviceGuid);
        }
        else
        {
            PlayerPrefs.DeleteAll();
        }

        PlayerPrefs.SetInt("MUTE", mutePrefs);
        PlayerPrefs.SetFloat("SFXVolume", sfxVolume);
        PlayerPrefs.SetFloat("MusicVolume", musicVolume);

        saveLoad.ResetAllProgress();
        Application.LoadLevel("Arena");
    }
}

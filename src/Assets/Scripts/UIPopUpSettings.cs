/*
 * Builds the settings pop-up's rows at start, cloning a toggle prefab or a multi-toggle prefab
 * under its parent once per setting and filling in captions and hints. It then hides the two
 * templates and, one frame later, the pop-up itself. Show and Hide switch the pop-up canvas, the
 * background blur and the wave HP canvas together, and also show or hide the ad panel. The close
 * button and the settings button both close the pop-up.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

public class UIPopUpSettings : MonoBehaviour {

    public Button buttonClose;
    public Button buttonSettings;
    public BlurOptimized blurOptimized;
    public Canvas canvasWaveHP;

    public UISettingsToggle settingsTogglePrefab;
    public UISettingsMultiToggle settingsMultiTogglePrefab;

    public TimeRiftersAd timeRiftersAd;

    public Text controlsText;

    private Canvas canvasPopUp;

    void Awake() {
        canvasPopUp = GetComponent<Canvas>();
        
        buttonClose.onClick.AddListener(OnClickClose);
        buttonSettings.onClick.AddListener(OnClickClose);

        // The ad object is activated once here; after that it is shown and hidden through its own
        // Show and Hide, called from this pop-up.
        timeRiftersAd.gameObject.SetActive(true);

        // The controls text is switched off, and nothing else in this class turns it back on.
        controlsText.enabled = false;
    }

    /// <summary>
    /// Runs as a coroutine so the pop-up can stay active for one frame after its rows are created.
    /// Rows appear in the order they are added, because each clone is placed last under the shared
    /// parent.
    /// </summary>
    IEnumerator Start() {
        // The values, captions and hints are matched by index, so value 1 shows "Scientific
        // Engineering" with its hint.
        AddMultiToggle(Settings.Setting_Toggle.NumberNotation, 
            new int[] { 0, 1, 2 }, 
            new string[] { "Simplified Notation (Default)", "Scientific Engineering", "Scientific Normalized" }, 
            new string[] { "Example: 123c\n\nAll numbers will be updated if you restart the game.", "Example: 123e²⁴\n\nAll numbers will be updated if you restart the game.", "Example: 1.23e²⁶\n\nAll numbers will be updated if you restart the game." });

        AddToggle(Settings.Setting_Toggle.ScreenShake, "Screen Shake", "When your Click Pistol does a Critical Strike the screen will shake.");
        AddToggle(Settings.Setting_Toggle.ReduceParticles, "Reduce Particles", "Reduces the number of particles. Helpful if your framerate is low.");
		AddToggle(Settings.Setting_Toggle.PostProcessing, "Post Screen Effects", "Color correction & glow. Disable if your framerate is low.");
        AddToggle(Settings.Setting_Toggle.NightMode, "Night Mode", "Darker & less saturated colors. Perfect for late night gaming.");

        AddMultiToggle(Settings.Setting_Toggle.LimitFramerate,
            new int[] { 0, 1, 2 },
            new string[] { "60 Frames Per Second", "30 Frames Per Second", "Unlimited Frames Per Second" },
            new string[] { "Good balance of performance and visual quality.", "Extended battery life & reduced CPU usage.", "Best for high performance computers" });
        
        AddToggle(Settings.Setting_Toggle.RainbowAdsEnabled, "Rainbow Ball Ads", "Watching short ads can earn you extra gold & Time Cubes.");
        
        // The templates are hidden only after all clones are made, because clones copy the
        // template's active state.
        settingsTogglePrefab.gameObject.SetActive(false);
        settingsMultiTogglePrefab.gameObject.SetActive(false);

        // Waiting one frame gives the new rows a frame while active before the pop-up is
        // deactivated.
        yield return 0;
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The clone is named after its setting, for example "LimitFramerate", and is given the arrays
    /// and the setting it edits.
    /// </summary>
    void AddMultiToggle(Settings.Setting_Toggle settingToggle, int[] values, string[] captions, string[] hints) {
        GameObject go = Instantiate(settingsMultiTogglePrefab.gameObject);
        go.transform.SetParent(settingsMultiTogglePrefab.transform.parent, false);
        go.name = settingToggle.ToString();

        UISettingsMultiToggle settingsMultiToggle = go.GetComponent<UISettingsMultiToggle>();
        settingsMultiToggle.values = values;
        settingsMultiToggle.captions = captions;
        settingsMultiToggle.hints = hints;
        settingsMultiToggle.setting = settingToggle;
    }

    /// <summary>
    /// Like AddMultiToggle, but it writes the caption and hint straight into the clone's text
    /// fields instead of passing arrays.
    /// </summary>
    void AddToggle(Settings.Setting_Toggle settingToggle, string caption, string hint) {
        GameObject go = Instantiate(settingsTogglePrefab.gameObject);
        go.transform.SetParent(settingsTogglePrefab.transform.parent, false);
        go.name = settingToggle.ToString();
    
        UISettingsToggle settingsToggle = go.GetComponent<UISettingsToggle>();
        settingsToggle.textCaption.text = caption;
        settingsToggle.textHint.text = hint;
        settingsToggle.setting = settingToggle;    
    }
    
    void OnClickClose() {
        Hide();
    }

    /// <summary>
    /// Activating the GameObject alone isn't enough, because Hide also disables the canvas, so it
    /// is re-enabled here.
    /// </summary>
    public void Show() {
        gameObject.SetActive(true);
        blurOptimized.enabled = true;
        canvasWaveHP.enabled = false;
		canvasPopUp.enabled = true;

        timeRiftersAd.Show();
    }

    public void Hide() {
        gameObject.SetActive(false);
		canvasPopUp.enabled = false;
        blurOptimized.enabled = false;
        canvasWaveHP.enabled = true;

        timeRiftersAd.Hide();
    }
}

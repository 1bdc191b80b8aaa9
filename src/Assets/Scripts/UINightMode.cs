/*
 * Switches the color-correction and screen-overlay image effects on or off together, following the
 * NightMode setting. It does this at start and whenever that setting changes.
 */
using UnityStandardAssets.ImageEffects;
using UnityEngine.Events;
using UnityEngine;

public class UINightMode : MonoBehaviour {
	public ColorCorrectionCurves colorCorrectionCurves;
	public ScreenOverlay screenOverlay;

	void Start() {
		Refresh();

		Settings.onToggleChanged.AddListener(OnSettingsToggleChanged);
	}

	/// <summary>
	/// Changes to any other setting are ignored.
	/// </summary>
	void OnSettingsToggleChanged(Settings.Setting_Toggle settingsToggle, bool isEnabled) {
		if (settingsToggle == Settings.Setting_Toggle.NightMode) {
			Refresh ();
		}
	}

    private void Refresh() {
		colorCorrectionCurves.enabled = Settings.GetToggleValue(Settings.Setting_Toggle.NightMode);
		screenOverlay.enabled = Settings.GetToggleValue(Settings.Setting_Toggle.NightMode);
    }
}

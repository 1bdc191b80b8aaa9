/*
 * Keeps the desaturate and bloom image effects enabled or disabled together to match the
 * PostProcessing setting, applying it once at Start and again whenever that toggle changes.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;

public class CameraPostEffects : MonoBehaviour
{
	public DesaturateEffect desaturateEffect;
	public BloomAndFlares bloomAndFlares;

	void Start()
	{
		RefreshEffects();

		Settings.onToggleChanged.AddListener(this.OnSettingsToggleChanged);
	}
	void OnSettingsToggleChanged(Settings.Setting_Toggle settingsToggle, bool isEnabled)
	{
		if (settingsToggle == Settings.Setting_Toggle.PostProcessing)
			RefreshEffects();
	}
	void RefreshEffects()
	{
		bool isPostEffectingEnabled = Settings.GetToggleValue(Settings.Setting_Toggle.PostProcessing);
		desaturateEffect.enabled = isPostEffectingEnabled;
		bloomAndFlares.enabled = isPostEffectingEnabled;
	}
}

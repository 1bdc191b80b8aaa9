/*
 * Binds a UI Toggle to one boolean setting in both directions: user changes are written to
 * Settings, and Settings change events for this setting update the toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISettingsToggle : MonoBehaviour
{
    private Toggle toggle;
    public Settings.Setting_Toggle setting;

    public Text textCaption;
    public Text textHint;

    static readonly string KEY = "NumberDisplayType";

    void Awake ()
    {
        toggle = GetComponent<Toggle> ();
        toggle.onValueChanged.AddListener(OnToggled);
    }

    // Use this for initialization
    void Start ()
    {
        toggle.isOn = Settings.GetToggleValue (setting);
        Settings.onToggleChanged.AddListener(OnToggleChanged);
    }

    void OnToggleChanged (Settings.Setting_Toggle settingToggle, bool isEnabled)
    {
        if (settingToggle != setting) {
            return;
        }
        if (toggle == null) {
            return;
        }
        // An equal value returns early; otherwise setting isOn fires onValueChanged, and OnToggled
        // writes the same value back to Settings.
        if (isEnabled == toggle.isOn) {
            return;
        }
        toggle.isOn = isEnabled;
    }

    void OnToggled (bool isChecked)
    {
        Settings.SetToggleValue (setting, isChecked);
    }
}

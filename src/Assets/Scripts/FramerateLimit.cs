/*
 * Applies the LimitFramerate setting to Application.targetFrameRate and refreshes it when app
 * focus or that setting changes. A coroutine that runs for the whole session also frees unused
 * assets every 30 seconds while the app is unfocused.
 */
using UnityEngine;

public class FramerateLimit : MonoBehaviour
{
    private bool isFocused = true;

    private System.Collections.IEnumerator Start()
    {
        Refresh();

        // Refresh runs once before subscribing so the setting already stored takes effect at
        // startup.
        Settings.onMultiToggleChanged.AddListener(OnSettingsMultiToggleChanged);

        // Periodically unload assets out of memory so long play sessions don't end up consuming tons of RAM
        while (true)
        {
            yield return new WaitForSeconds(30);
            if(!isFocused)
            {
                Resources.UnloadUnusedAssets();
            }
        }
    }

    void OnApplicationFocus(bool hasFocus)
    {
        isFocused = hasFocus;
        Refresh();
    }

    void OnSettingsMultiToggleChanged(Settings.Setting_Toggle settingToggle, int value)
    {
        if(settingToggle == Settings.Setting_Toggle.LimitFramerate)
        {
            Refresh();
        }
    }

    void Refresh()
    {
        int frameRateType = Settings.GetToggleMultiValue(Settings.Setting_Toggle.LimitFramerate);
        // Case 0 uses 60 fps when focused and 30 when not, case 1 is fixed at 30, and case 2 sets
        // -1, Unity's platform default. Any other value leaves the current rate as it is.
        switch(frameRateType)
        {
            // 60
            case 0:
                if(isFocused)
                {
                    Application.targetFrameRate = 60;
                }
                else
                {
                    Application.targetFrameRate = 30;
                }
                break;
            // 30
            case 1:
                Application.targetFrameRate = 30;
                break;
            // Uncapped
            case 2:
                Application.targetFrameRate = -1;
                break;
        }
    }
}

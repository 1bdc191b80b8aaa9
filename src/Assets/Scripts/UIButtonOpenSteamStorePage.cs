/*
 * Settings-menu variant of the URL button. It hides the settings pop-up before asking for
 * confirmation. After either answer it runs the base save-and-open step and then reopens settings.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonOpenSteamStorePage : UIButtonOpenURL, IPointerClickHandler
{
    public uint             appId;
    public UIPopUpSettings  uiPopUpSettings;

	public new void OnPointerClick(PointerEventData eventData)
    {
        uiPopUpSettings.Hide();
        popUpYesNo.Show(string.Format("Want to visit {0}?\n\n<color=#ff7b00>Your progress will be saved before opening the page.</color>", description),
                        OnClickYesNo);
	}

    private new void OnClickYesNo(bool yesClicked)
    {
        base.OnClickYesNo(yesClicked);
        uiPopUpSettings.Show();
    }
}

/*
 * A button that copies the current save as text to the system clipboard after a confirmation.
 * Clicking hides the settings popup and asks yes or no. Either answer reopens settings, and yes
 * first writes a fresh save and copies its string. The button is hidden on Android and iOS.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Triggers the creation of a save code.
/// </summary>
public class UIButtonExport : MonoBehaviour, IPointerClickHandler
{
    public SaveLoad saveLoad;
    public UIPopUpYesNo popUpYesNo;
    public UIPopUpImportExport popupImportExport;
    public UIPopUpSettings uiPopUpSettings;

    void Awake()
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        uiPopUpSettings.Hide();
        popUpYesNo.Show("Create an export code?\n\n<color=#ff7b00>Make sure to paste it somewhere safe!</color>", OnClickYesNo);
    }


    void OnClickImportExport(bool okClicked, string inputFieldStr)
    {
        uiPopUpSettings.Show();
    }


    void OnClickYesNo(bool yesClicked)
    {
        if (yesClicked)
        {
            Export();
        }

        uiPopUpSettings.Show();        
    }

    void Export()
    {
        TextEditor te = new TextEditor();
        // Saves first so the copied string reflects the current game.
        saveLoad.Save();
        te.content = new GUIContent( saveLoad.GetSaveFileStr() );
        // TextEditor selects its content and copies it to the system clipboard.
        te.SelectAll();
        te.Copy();        
    }
}

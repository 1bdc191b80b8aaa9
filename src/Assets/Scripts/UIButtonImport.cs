/*
 * Desktop-only settings button that imports a save code from the clipboard. A click hides the
 * settings pop-up and asks for confirmation. On yes, the clipboard text is read through a
 * TextEditor paste, trimmed and passed to SaveLoad.Import. The settings pop-up is shown again
 * after either answer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonImport : MonoBehaviour, IPointerClickHandler
{
    public SaveLoad         saveLoad;
    public UIPopUpYesNo     popUpYesNo;
    public UIPopUpImportExport     popupImportExport;
    public UIPopUpSettings  uiPopUpSettings;

    void Awake()
    {
        if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            gameObject.SetActive(false);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        uiPopUpSettings.Hide();
        popUpYesNo.Show("Want to import a code?\n\n<color=#ff7b00>Make sure it's copied to your clipboard.</color>",
                        OnClickYesNo);
    }

    void OnClickImportExport(bool okClicked, string inputFieldStr)
    {
        if(okClicked)
        {
            saveLoad.Import(inputFieldStr.Trim());
        }
        uiPopUpSettings.Show();
    }

    private void OnClickYesNo(bool yesClicked)
    {
        if(yesClicked)
        {
            Import();
        }
        uiPopUpSettings.Show();
    }

    void Import()
    {
        // The clipboard text is read by pasting into an empty TextEditor.
        var te      = new TextEditor();
        te.content  = new GUIContent(string.Empty);
        te.Paste();
        
        string      importStr   = te.content.text.Trim();
        
        saveLoad.Import(importStr);
    }
}

/*
 * Modal for import and export codes. Show stores a callback, fills the message and code, and
 * passes the code to the surrounding web page. OK and Cancel both hide the pop-up, remove the blur
 * and bring back the wave HP canvas, then call the callback once with the button result and the
 * field's current text. Page-level copy and paste handlers move the code between the system
 * clipboard and this object.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

public class UIPopUpImportExport : MonoBehaviour {

    public Button buttonOK;
    public Button buttonCancel;
    public Text textMessage;
    public BlurOptimized blurOptimized;
    public Canvas canvasWaveHP;
    public InputField inputField;

    private PopUpHandler popUpHandler;

    void Awake() {
        buttonOK.onClick.AddListener (OnClickYes);
        buttonCancel.onClick.AddListener (OnClickNo);

        // Registers the page handlers: copy puts document.exportStr on the clipboard, and paste
        // sends the clipboard text to OnBrowserPaste on the object named
        // "CanvasPopUpImportExport", so this GameObject must keep that name.
        Application.ExternalEval("document.addEventListener('copy', function (ev) {ev.clipboardData.setData('text/plain', document.exportStr);ev.preventDefault();});document.addEventListener('paste', function (ev) {var str = ev.clipboardData.getData('text/plain');ev.preventDefault();SendMessage(\"CanvasPopUpImportExport\", \"OnBrowserPaste\", str );});");
	}

    void OnBrowserPaste(string str) {
        inputField.text = string.Empty;
        inputField.text = str;
    }

	void OnClickYes() {
        gameObject.SetActive(false);
        blurOptimized.enabled = false;
        canvasWaveHP.enabled = true;

        // The handler is cleared after one call, so a later click can't report to the same caller
        // again.
        if (popUpHandler != null) {
            popUpHandler(true, inputField.text);
            popUpHandler = null;
        }
	}

	void OnClickNo() {
        gameObject.SetActive(false);
        blurOptimized.enabled = false;
        canvasWaveHP.enabled = true;

        if (popUpHandler != null) {
            popUpHandler(false, inputField.text);
            popUpHandler = null;
        }
    }

    /// <summary>
    /// The handler passed here replaces any earlier one that was never called.
    /// </summary>
    public void Show(string message, string importExportCode, PopUpHandler popUpHandler) {
        this.popUpHandler = popUpHandler;

        blurOptimized.enabled = true;
        canvasWaveHP.enabled = false;

        textMessage.text = message;
        inputField.text = importExportCode;
        
        // The code is placed inside a JavaScript string literal, so it is escaped first.
        Application.ExternalEval("document.exportStr=\"" + EscapeForScript(importExportCode) + "\"");
        Application.ExternalEval("document.getElementById('saveCode').focus();");

        inputField.Select();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// The backslash is escaped first so the backslashes added for quotes and line breaks aren't
    /// doubled. U+2028 and U+2029 are escaped because older JavaScript treats them as line ends
    /// inside string literals. Example: a"b becomes a\"b. Null or empty input returns an empty
    /// string.
    /// </summary>
    static string EscapeForScript(string value) {
        if (string.IsNullOrEmpty(value)) {
            return string.Empty;
        }
        return value.Replace("\\", "\\\\")
            .Replace("\"", "\\\"")
            .Replace("\r", "\\r")
            .Replace("\n", "\\n")
            .Replace("\u2028", "\\u2028")
            .Replace("\u2029", "\\u2029");
    }

    /// <summary>
    /// Receives whether OK was pressed and the field's text at that moment.
    /// </summary>
    public delegate void PopUpHandler(bool okPressed, string inputFieldStr);
}

/*
 * Pairs this device with an online account. Show creates a new device GUID and requests a pair
 * code, and enables Connect only once a code arrives. Connect authenticates with that code and
 * GUID. On success it stores both in PlayerPrefs, saves, retries the profile login and reloads the
 * Arena scene after three seconds; on failure it re-enables the buttons. Cancel hides the pop-up
 * and reports false to the stored handler once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;
using BelbeRia;

public class UIPopUpPairDevice : MonoBehaviour {

    public Text textPairCode;

    public Text textStatus;

    public SaveLoad saveLoad;

    public Button buttonOK;
    public Button buttonCancel;

    public BlurOptimized blurOptimized;
    public Canvas canvasWaveHP;

    private PopUpHandler popUpHandler;

    /// <summary>
    /// RequestPairCodeCoroutine sets both of these and CheckPairDeviceCoroutine reads them, which
    /// is why Connect waits for a pair code.
    /// </summary>
    private string pairCode = string.Empty;
    private string deviceGuid = string.Empty;

    void Awake() {
        buttonOK.onClick.AddListener(OnClickConnect);
        buttonCancel.onClick.AddListener(OnClickNo);
    }

	void OnClickConnect() {
        textStatus.enabled = true;
        textStatus.text = "Connecting...";
        // Both buttons are locked while the request runs, so the user can't start a second attempt
        // or close the pop-up mid-request.
        buttonOK.interactable = false;
        buttonCancel.interactable = false;

        StartCoroutine(CheckPairDeviceCoroutine());
    }

    IEnumerator CheckPairDeviceCoroutine() {
        TG_AuthenticateResponse r = new TG_AuthenticateResponse();

        // Waits until the nested coroutine finishes, after which r holds the result.
        yield return StartCoroutine(TG_Services.Authenticate.Device(pairCode, deviceGuid, r));
     
        if (r.success) {
            textPairCode.text = "Connected";
            textStatus.text = "Syncing to best save file.";

            // Persisting the code and GUID under these keys keeps the pairing across sessions.
            PlayerPrefs.SetString("PairCode", pairCode);
            PlayerPrefs.SetString("DeviceGuid", deviceGuid);

            saveLoad.Save();
            ProfileManager.RetryLogin();

            // The buttons stay disabled during the three-second wait, and the scene is then
            // reloaded.
            yield return new WaitForSeconds(3f);

            Application.LoadLevel("Arena");
        } else {
            textStatus.text = "Could not pair device. Did you open play-portal.example/pair and enter your pair code?";
            buttonOK.interactable = true;
            buttonCancel.interactable = true;
        }
    }

    /// <summary>
    /// Only this path calls popUpHandler; a successful pairing reloads the scene instead.
    /// </summary>
    void OnClickNo() {
        gameObject.SetActive(false);
        blurOptimized.enabled = false;
        canvasWaveHP.enabled = true;

        if (popUpHandler != null) {
            popUpHandler(false);
            popUpHandler = null;
        }
    }

    public void Show(PopUpHandler popUpHandler) {
        this.popUpHandler = popUpHandler;

        blurOptimized.enabled = true;
        canvasWaveHP.enabled = false;

        gameObject.SetActive(true);

        // Connect stays disabled until RequestPairCodeCoroutine gets a code; on failure it stays
        // disabled and the text asks the user to try again later.
        buttonOK.interactable = false;
        textStatus.enabled = false;
        textPairCode.text = "Refreshing...";
        StartCoroutine(RequestPairCodeCoroutine());
    }

    IEnumerator RequestPairCodeCoroutine() {
        TG_GetPairCodeResponse r = new TG_GetPairCodeResponse();

        string deviceName = "Time Clickers - Android";

        // Each Show creates a fresh GUID, which replaces the one paired with any earlier code.
        deviceGuid = System.Guid.NewGuid().ToString();

        yield return StartCoroutine(TG_Services.Authenticate.GetPairCode (deviceName, deviceGuid, r));

        if (r.success) {
            buttonOK.interactable = true;
            pairCode = r.pairCode;
            textPairCode.text = pairCode;
        } else {
            textPairCode.text = "Try again later";
        }
    }
    
	public delegate void PopUpHandler(bool okPressed);
}

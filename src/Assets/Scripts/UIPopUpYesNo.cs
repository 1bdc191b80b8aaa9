/*
 * Shows a single modal yes/no prompt through a static instance. ShowPopUp or Show sets the
 * message, stores one callback, turns on the blur and hides the wave HP canvas. Either button
 * undoes that, calls the callback once with its answer and deactivates the object. An optional
 * delay keeps both buttons non-interactable for that many seconds through a coroutine. Awake must
 * run before any ShowPopUp call, because it sets the static instance and caches the pop-up canvas.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;


public class UIPopUpYesNo : MonoBehaviour
{
    public Button buttonYes;
    public Button buttonNo;
    public Text textMessage;
    public UnityStandardAssets.ImageEffects.BlurOptimized blurOptimized;
    public Canvas canvasWaveHP;

    Canvas canvasPopUp;
    PopUpHandler popUpHandler;

    /// <summary>
    /// Called with true for the Yes button and false for the No button.
    /// </summary>
    public delegate void PopUpHandler (bool yesPressed);

    static UIPopUpYesNo instance;

    // Use this for initialization
    void Awake ()
    {
        instance = this;
        canvasPopUp = GetComponent<Canvas> ();

        buttonYes.onClick.AddListener (OnClickYes);
        buttonNo.onClick.AddListener (OnClickNo);

        // The object stays hidden until Show activates it, and the button listeners added above
        // stay attached across activations.
        gameObject.SetActive (false);
    }


    void OnClickYes ()
    {
        canvasPopUp.enabled = false;
        blurOptimized.enabled = false;
        canvasWaveHP.enabled = true;

        if (popUpHandler != null) {
            popUpHandler (true);
            // The callback is cleared after the call, so a later press without a new Show cannot
            // invoke it again.
            popUpHandler = null;
        }

        gameObject.SetActive (false);
    }

    void OnClickNo ()
    {
        canvasPopUp.enabled = false;
        blurOptimized.enabled = false;
        canvasWaveHP.enabled = true;

        if (popUpHandler != null) {
            popUpHandler (false);
            popUpHandler = null;
        }

        gameObject.SetActive (false);
    }

    public static void ShowPopUp (string message, PopUpHandler popUpHandler)
    {
        instance.Show (message, popUpHandler);
    }

    public static void ShowPopUp (string message, PopUpHandler popUpHandler, float delay)
    {
        instance.Show (message, popUpHandler, delay);
    }

    public void Show (string message, PopUpHandler popUpHandler)
    {
        Show (message, popUpHandler, 0.0f);
    }

    public void Show (string message, PopUpHandler popUpHandler, float delay)
    {
        gameObject.SetActive (true);
        if (delay > 0.0f) {
            // With a zero or negative delay, the buttons keep whatever interactable state they
            // already had.
            StartCoroutine (EnableButtons (delay));
        }

        // A second Show before an answer replaces the earlier callback, which is then never
        // called.
        this.popUpHandler = popUpHandler;

        blurOptimized.enabled = true;
        canvasWaveHP.enabled = false;

        textMessage.text = message;
        canvasPopUp.enabled = true;
    }

    private IEnumerator EnableButtons (float delay)
    {
        buttonYes.interactable = false;
        buttonNo.interactable = false;

        yield return new WaitForSeconds (delay);
        buttonYes.interactable = true;
        buttonNo.interactable = true;
    }
}

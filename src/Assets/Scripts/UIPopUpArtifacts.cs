/*
 * A pop-up with a single instance. Awake stores itself in the static instance, hides itself and
 * wires the close button; the static ShowPopUp and HidePopUp forward to that instance. Showing
 * turns on the pop-up canvas and the blur and hides the wave HP canvas; hiding reverses all three.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityStandardAssets.ImageEffects;

public class UIPopUpArtifacts : MonoBehaviour {

    public BlurOptimized blurOptimized;
    public Canvas canvasWaveHP;
    public Button buttonClose;

    static UIPopUpArtifacts instance = null;

    private Canvas canvasPopUp;
    private Animator animator;

    void Awake() {
        // ShowPopUp and HidePopUp depend on this assignment, so they only work after Awake has
        // run.
        instance = this;

        canvasPopUp = GetComponent<Canvas>();
        animator = GetComponent<Animator>();

        gameObject.SetActive(false);

        buttonClose.onClick.AddListener(OnClickClose);
    }

    public static void ShowPopUp() {
        instance.Show();
    }

    void Show() {
        gameObject.SetActive(true);
        canvasPopUp.enabled = true;
        blurOptimized.enabled = true;
        canvasWaveHP.enabled = false;

        // The "Show" trigger plays the opening animation; Hide has no matching trigger and simply
        // deactivates the pop-up.
        animator.SetTrigger("Show");
    }

    public static void HidePopUp() {
        instance.Hide();
    }

    void Hide() {
        gameObject.SetActive(false);
        canvasPopUp.enabled = false;
        blurOptimized.enabled = false;
        canvasWaveHP.enabled = true;
    }

    void OnClickClose() {
        Hide();
    }
}

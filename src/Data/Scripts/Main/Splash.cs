/*
 * Splash screen: it polls the streaming of level 1 and shows the play button once that level is
 * fully loaded and BrandManager is ready. A click plays a disappear animation and then loads the
 * Arena scene.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.CrashLog;

public class Splash : MonoBehaviour
{
	public Scrollbar progressBar;
	public Button playButton;
	public Animator splashAnimator;

	public UIProfile uiProfile;

	void Start()
	{
		CrashReporting.Init("YOUR_CRASH_REPORTING_APP_ID", "", "");

		// The screen may sleep after 300 idle seconds, and the frame rate below is targeted at 30.
		Screen.sleepTimeout = 5 * 60;

		playButton.onClick.AddListener(OnClickPlay);

		Application.targetFrameRate = 30;
	}

	void Update()
	{
		float progress = Application.GetStreamProgressForLevel(1);
		progressBar.size = progress;
		if (progress >= 1.0f)
		{
			if (BrandManager.IsReady())
			{
				playButton.gameObject.SetActive(true);
				progressBar.gameObject.SetActive(false);
				// Disabling the component stops Update from polling once the button is shown.
				this.enabled = false;
			}
		}
	}

	void OnClickPlay()
	{
		// Removing the listener first keeps a second click from starting another load.
		playButton.onClick.RemoveListener(OnClickPlay);
		StartCoroutine(LoadLevelDelayed());

		uiProfile.Hide();
	}

	IEnumerator LoadLevelDelayed()
	{
		splashAnimator.SetTrigger("Disappear");
		yield return new WaitForSeconds(1.0f);
		Application.LoadLevel("Arena");
	}
}

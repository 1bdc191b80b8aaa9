/*
 * Shows an ad panel that slides in and then cycles through its screenshot views in a shuffled
 * order, changing every ten seconds until the panel is hidden. Awake builds the shuffled index
 * order once. Show starts the panel tween and the slideshow coroutine. Hide stops the slideshow,
 * hides every view and advances the index, so the next Show begins on the following screenshot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TimeRiftersAd : MonoBehaviour {

	public TimeRiftersAdScreenshotView[] screenshots;
	int screenshotIndex = 0;

	public TweenPosition appearTween;

	List<int> randomScreenshots = new List<int>();

	private void Awake () {

		for (int i = 0; i < screenshots.Length; i++) {
			randomScreenshots.Add(i);
		}

		// The list holds screenshot indices, so shuffling it fixes a visiting order without
		// reordering the views themselves; the order is kept for the component's lifetime.
		PBUtils.Shuffle(randomScreenshots, new System.Random(Time.frameCount));
		
	}

	private void Start () {

		appearTween.gameObject.SetActive(false);
		HideAllScreenshots();

	}
	
	public void Show () {

		appearTween.gameObject.SetActive(true);
		appearTween.Play();
		StartCoroutine(StartSlideshow());
		
	}

	IEnumerator StartSlideshow () {

		yield return new WaitForSeconds(.5f);

		while (true) {
			
			int randomScreenshot = randomScreenshots[screenshotIndex];
			screenshots[randomScreenshot].gameObject.SetActive(true);
			screenshots[randomScreenshot].Show();
			yield return new WaitForSeconds(10);
			screenshots[randomScreenshot].Hide();
			NextScreenshot();
			
		}

	}

	public void Hide () {

		StopAllCoroutines();
		appearTween.gameObject.SetActive(false);
		HideAllScreenshots();
		NextScreenshot();
		
	}

	void NextScreenshot () {
		
		// Wraps to the start, e.g. with 3 screenshots index 2 becomes 0.
		screenshotIndex = (screenshotIndex + 1) % screenshots.Length;
	
	}

	void HideAllScreenshots () {

		for (int i = 0; i < screenshots.Length; i++) {
			screenshots[i].gameObject.SetActive(false);
		}

	}

}

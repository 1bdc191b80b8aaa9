/*
 * Scales the transform's local scale from start to end over duration seconds, with optional
 * easing. In PingPong mode it swaps start and end and repeats without end. Play stops any running
 * tween first, so the latest call wins. PingPong swaps the public fields in place, so they always
 * hold the current leg.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TweenScale : MonoBehaviour {

	public float duration;
	public Vector3 start;
	public Vector3 end;
	public PlaybackMode playbackMode;
	public Easing.EasingType easingType;
	public bool playOnStart;

	IEnumerator runningCoroutine;

	private void Start () {
		
		if (playOnStart) {
			Play();
		}

	}
	
	public void Play () {

		// Unity's overloaded equality is true for a destroyed component, so Play on one does
		// nothing.
		if (this == null) {
			return;
		}

		if (runningCoroutine != null) {
			StopCoroutine(runningCoroutine);
			runningCoroutine = null;
		}

		runningCoroutine = TweenCoroutine();
		StartCoroutine(runningCoroutine);

	}

	IEnumerator TweenCoroutine () {

		float progress = 0;
		float startTime = Time.time;
		float endTime = startTime + duration;

		while (progress < 1) {

			if (easingType == Easing.EasingType.Linear) {
				transform.localScale = Vector3.Lerp(start, end, progress);
			} else {
				transform.localScale = Vector3.Lerp(start, end, Easing.Ease(easingType, 0f, 1f, progress));
			}
			
			yield return 0;
			progress = 1 - ((endTime - Time.time) / duration);

		}

		// The loop exits before applying the final progress, so the exact end scale is set here.
		transform.localScale = end;

		if (playbackMode == PlaybackMode.PingPong) {

			Vector3 temp = start;
			start = end;
			end = temp;
			runningCoroutine = TweenCoroutine();
			StartCoroutine(runningCoroutine);

		}

	}

	public enum PlaybackMode {

		Once,
		PingPong

	}

}

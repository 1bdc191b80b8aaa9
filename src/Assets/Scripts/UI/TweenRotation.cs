/*
 * Turns the transform's local rotation between the start and end Euler angles over duration
 * seconds. Each axis uses LerpAngle, so it takes the shorter way round; e.g. going from 350 to 10
 * passes through 0. Only EaseInOutQuad is applied, and every other easing type runs linearly.
 * PingPong swaps the ends and repeats. Loop restarts from start each time.
 */
using UnityEngine;
using System.Collections;

public class TweenRotation : MonoBehaviour {

	public float duration;
	public Vector3 start;
	public Vector3 end;
	public PlaybackMode playbackMode;
	public Easing.EasingType easingType;

	IEnumerator runningCoroutine;

	public bool playOnStart;

	private void Start () {
		
		if (playOnStart) {
			Play();
		}

	}

	public void Play () {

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

			float easeProgress = progress;
			if (easingType == Easing.EasingType.EaseInOutQuad) {
				easeProgress = Easing.EaseInOutQuad(0, 1, progress);
			}

			transform.localRotation = Quaternion.Euler(
				Mathf.LerpAngle(start.x, end.x, easeProgress),
				Mathf.LerpAngle(start.y, end.y, easeProgress),
				Mathf.LerpAngle(start.z, end.z, easeProgress)
			);
			
			yield return 0;
			progress = 1 - ((endTime - Time.time) / duration);

		}

		// The loop exits before the last step, so the exact end rotation is set here.
		transform.localRotation = Quaternion.Euler(end);

		if (playbackMode == PlaybackMode.PingPong) {

			Vector3 temp = start;
			start = end;
			end = temp;
			// runningCoroutine tracks the new leg, so Play can still stop a repeating tween.
			runningCoroutine = TweenCoroutine();
			StartCoroutine(runningCoroutine);

		} else if (playbackMode == PlaybackMode.Loop) {
			
			// Loop does not swap the ends, so each cycle jumps back to the start rotation.
			runningCoroutine = TweenCoroutine();
			StartCoroutine(runningCoroutine);
		
		}

	}

	public enum PlaybackMode {

		Once,
		PingPong,
		Loop

	}

}

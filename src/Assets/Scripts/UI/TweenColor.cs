/*
 * Animates a renderer material's color from startColor to endColor over duration seconds. Calling
 * Play again restarts the tween from startColor. With useSharedMaterial set, the shared material
 * is changed; otherwise the renderer's own material instance is changed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TweenColor : MonoBehaviour {

	public float duration;
	public Color startColor;
	public Color endColor;
	public bool useSharedMaterial;

	Renderer r;
	IEnumerator runningCoroutine;
	
	public void Play () {

		if (this == null) {
			return;
		}

		if (r == null) {
			r = GetComponent<Renderer>();
		}

		if (runningCoroutine != null) {
			StopCoroutine(runningCoroutine);
			runningCoroutine = null;
		}

		runningCoroutine = TweenCoroutine(useSharedMaterial ? r.sharedMaterial : r.material);
		StartCoroutine(runningCoroutine);

	}

	IEnumerator TweenCoroutine (Material m) {

		float progress = 0;
		float startTime = Time.time;
		float endTime = startTime + duration;

		while (progress < 1) {

			m.color = Color.Lerp(startColor, endColor, progress);
			yield return 0;
			// Progress comes from elapsed time rather than a frame count, e.g. duration 2 with
			// 0.5s elapsed gives 1 - 1.5/2 = 0.25.
			progress = 1 - ((endTime - Time.time) / duration);

		}

		m.color = endColor;

	}

}

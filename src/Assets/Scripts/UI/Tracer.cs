/*
 * Draws a short-lived four-point line from start to end, fades it out and then destroys its own
 * GameObject. SetCriticalTracer, when called before Shoot, lengthens the fade, widens the line and
 * swaps in the critical colors.
 */
using UnityEngine;
using System.Collections;

public class Tracer : MonoBehaviour {

	public Color[] tracerColors;
	public Color[] criticalColors;

	LineRenderer lineRenderer;

	float tracerLifetime = .1f;
	
	void Awake () {

		lineRenderer = gameObject.GetComponent<LineRenderer>();
		
	}

	public void SetCriticalTracer () {

		tracerLifetime = 0.2f;
		lineRenderer.SetWidth(0.5f, 0.5f);
		tracerColors = criticalColors;

	}

	public void Shoot (Vector3 start, Vector3 end) {

		LineRenderer l = GetComponent<LineRenderer>();

		l.SetPosition(0, start);
		// The inner points sit at 10% and 90% of the way, so colors are spread over four vertices.
		l.SetPosition(1, Vector3.Lerp(start, end, 0.1f));
		l.SetPosition(2, Vector3.Lerp(start, end, 0.9f));
		l.SetPosition(3, end);

		StartCoroutine(FadeOut());

	}

	IEnumerator FadeOut () {

		float delay = tracerLifetime;
		Color tracerColorStart = tracerColors[0];
		Color tracerColorEnd = tracerColors[1];
		float startAlpha = 1f;

		while (delay > 0) {
			yield return 0;
			tracerColorEnd.a = Mathf.Lerp(0f, startAlpha, delay / tracerLifetime);
			// The start alpha is the square of the end alpha, so the start fades faster: at half
			// the lifetime the end is 0.5 and the start is 0.25.
			tracerColorStart.a = tracerColorEnd.a * tracerColorEnd.a;
			lineRenderer.SetColors(tracerColorStart, tracerColorEnd);
			delay -= Time.deltaTime;
		}

		Destroy(gameObject);

	}

}

/*
 * Slides a screenshot from 256 units right of the parent's origin to the origin on Show, and from
 * the origin to 256 units left on Hide, reusing one TweenPosition.
 */
using UnityEngine;

public class TimeRiftersAdScreenshotView : MonoBehaviour {

	TweenPosition tweenPosition;

	private void Awake () {
		
		tweenPosition = GetComponent<TweenPosition>();
		transform.localPosition = new Vector3(256, 0, 0);

	}

	public void Show () {

		tweenPosition.start = new Vector3(256, 0, 0);
		tweenPosition.end = Vector3.zero;

		tweenPosition.Play();

	}

	public void Hide () {
		
		tweenPosition.start = Vector3.zero;
		tweenPosition.end = new Vector3(-256, 0, 0);
		tweenPosition.Play();

	}
}

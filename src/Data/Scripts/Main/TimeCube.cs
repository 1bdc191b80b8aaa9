/*
 * A dropped time cube drifts forward, becomes clickable after two seconds through a collider ten
 * times the default size, and collects itself three seconds later if no one has. Collecting tweens
 * it to the time-cube collection point over half a second, then adds its value to NewGamePlus and
 * destroys it.
 */
using System.Collections;
using UnityEngine;

public class TimeCube : MonoBehaviour
{
	public ulong timeCubeValue;

	public AudioClip audioGoldPickup;

	private TweenPosition tweenPosition;
	private bool isCollected;

	private IEnumerator floatAway;

	void Awake()
	{
		tweenPosition = GetComponent<TweenPosition>();
	}

	IEnumerator Start()
	{
		floatAway = FloatAway();

		StartCoroutine(floatAway);

		yield return new WaitForSeconds(2.0f);

		var boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size *= 10.0f;

		yield return new WaitForSeconds(3.0f);

		Collect(false);
	}

	IEnumerator FloatAway()
	{
		// Speed falls by 2 per second, so the drift lasts speed / 2 seconds, between 1.25 and 3
		// seconds.
		float speed = Random.Range(2.5f, 6.0f);
		while (speed > 0.0f)
		{
			transform.position += transform.forward * speed * Time.deltaTime;
			speed -= Time.deltaTime * 2.0f;

			yield return null;
		}
	}

	public void Collect(bool withAudio)
	{
		// Guards against double collection, e.g. a click followed by the automatic collect in
		// Start.
		if (isCollected)
		{
			return;
		}

		isCollected = true;

		if (withAudio)
		{
			OneShotAudio.Play(audioGoldPickup, transform.position, 0.75f, OneShotAudio.AudioQueue.Pickups);
		}

		if (floatAway != null)
		{
			StopCoroutine(floatAway);
		}

		Destroy(GetComponent<BoxCollider>());

		tweenPosition.duration = 0.5f;
		tweenPosition.start = transform.position;
		tweenPosition.end = WidgetGold.GetTimeCubeCollectionPoint();
		tweenPosition.Play();

		StartCoroutine(FinishCollection());
	}

	IEnumerator FinishCollection()
	{
		yield return new WaitForSeconds(tweenPosition.duration);

		NewGamePlus.AddTimeCubesReward(timeCubeValue);
		Destroy(gameObject);
	}
}

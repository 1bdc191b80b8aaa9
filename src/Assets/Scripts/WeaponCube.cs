/*
 * A dropped cube drifts forward, gets an enlarged box collider after two seconds, and collects
 * itself three seconds later. Collect tweens it to the UI collection point, then credits
 * WeaponCubeBank and destroys the object.
 */
using System.Collections;
using UnityEngine;

public class WeaponCube : MonoBehaviour {
	public ulong weaponCubeValue;
	public AudioClip audioGoldPickup;

	private TweenPosition tweenPosition;
	private bool isCollected;
	private IEnumerator floatAway;

	private void Awake() {
		tweenPosition = GetComponent<TweenPosition>();
	}

	private IEnumerator Start() {
		floatAway = FloatAway();
		StartCoroutine(floatAway);

		yield return new WaitForSeconds(2.0f);

		BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
		boxCollider.size *= 10;

		yield return new WaitForSeconds(3.0f);
		Collect(false);
	}

	private IEnumerator FloatAway() {
		float speed = Random.Range(2.5f, 6.0f);
		// Speed starts between 2.5 and 6 and falls by 2 per second, so drifting lasts about 1.25
		// to 3 seconds.
		while (speed > 0) {
			transform.position += transform.forward * speed * Time.deltaTime;
			speed -= Time.deltaTime * 2;
			yield return 0;
		}
	}

	public void Collect(bool withAudio) {
		// Makes the timed Collect(false) in Start a no-op when the cube was already picked up.
		if (isCollected) {
			return;
		}

		isCollected = true;

		if (withAudio) {
			OneShotAudio.Play(audioGoldPickup, transform.position, 0.75f, OneShotAudio.AudioQueue.Pickups);
		}

		if (floatAway != null) {
			StopCoroutine(floatAway);
		}

		Destroy(GetComponent<BoxCollider>());

		tweenPosition.duration = 0.5f;
		tweenPosition.start = transform.position;
		tweenPosition.end = WidgetGold.GetWeaponCubeCollectionPoint();
		tweenPosition.Play();

		StartCoroutine(FinishCollection());
	}

	private IEnumerator FinishCollection() {
		yield return new WaitForSeconds(tweenPosition.duration);
		WeaponCubeBank.AddWeaponCubes(weaponCubeValue);
		Destroy(gameObject);
	}
}

/*
 * Moves a projectile straight forward each frame and raycasts the segment just flown against
 * layers 11 and 9. It damages the nearest live block on that segment, then destroys itself. It
 * also self-destructs once it has flown past maxDistance.
 */
using UnityEngine;

public class ProjectileDamager : MonoBehaviour
{
	public double damage;
	public float speed = 30;
	public float maxDistance = 100;
	public HeroWeapons.WeaponType weaponType = HeroWeapons.WeaponType.FlakCannon;

	private int hitboxMask = (1 << 11) | (1 << 9);

	Vector3 lastPosition;
	float distanceFlown;

	void Start()
	{
		lastPosition = transform.position;
	}

	void Update()
	{
		// Fly on along the aimed direction
		transform.position += transform.forward * speed * Time.deltaTime;

		// Damage the first live block on the path flown this frame
		Vector3 path = transform.position - lastPosition;
		RaycastHit[] hits = Physics.RaycastAll(new Ray(lastPosition, path.normalized), path.magnitude, hitboxMask);
		// RaycastAll returns hits in no set order, so they are sorted by distance to strike the
		// nearest block first.
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		foreach (RaycastHit hit in hits)
		{
			BoxEnemy boxEnemy = hit.collider.GetComponent<BoxEnemy>();
			if (boxEnemy != null && boxEnemy.IsAlive())
			{
				VirtualPS.Sparks(hit.point, weaponType, VirtualPS.SparkType.small, 0);
				boxEnemy.ApplyClickDamage(damage, weaponType);
				Destroy(gameObject);
				return;
			}
		}

		// Gone once out of the arena
		distanceFlown += path.magnitude;
		// Each ray covers only this frame's stretch of flight.
		lastPosition = transform.position;
		if (distanceFlown > maxDistance)
			Destroy(gameObject);
	}
}

using UnityEngine;

public class Rocket : MonoBehaviour
{
	public float speed = 20;
	public float spreadAngle = 5;

	public void SetRocketIndex(int index, int count)
	{
		// Fan the volley out around the aimed direction
		float angle = (index - (count - 1) * 0.5f) * spreadAngle;
		// With count 3 and spreadAngle 5, the rockets turn by -5, 0 and +5 degrees.
		transform.rotation = transform.rotation * Quaternion.Euler(0, angle, 0);

		// Rocket speed augment is a percentage
		float rocketSpeed = speed * (float)(WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.ClickLauncherRocketSpeed).GetModValue() * .01);
		// A mod value of 150 gives 20 × 1.5 = 30.
		foreach (ProjectileDamager projectileDamager in GetComponentsInChildren<ProjectileDamager>())
		{
			projectileDamager.speed = rocketSpeed;
			projectileDamager.weaponType = HeroWeapons.WeaponType.RocketLauncher;
		}
	}
}

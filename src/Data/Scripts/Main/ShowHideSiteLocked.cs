/*
 * Sets this object active at start only when BrandManager.IsLite() equals showIfSiteIsLocked.
 */
using UnityEngine;

public class ShowHideSiteLocked : MonoBehaviour
{
	public bool showIfSiteIsLocked = true;

	void Start()
	{
		if (showIfSiteIsLocked)
		{
			gameObject.SetActive(BrandManager.IsLite());
		}
		else
		{
			gameObject.SetActive(!BrandManager.IsLite());
		}
	}
}

/*
 * Every frame, casts a ray through the ClickerWeapon's crosshair on the same GameObject and
 * collects every gold, time cube or weapon cube pickup it passes through.
 */
using UnityEngine;

public class GoldCollector : MonoBehaviour
{
    ClickerWeapon clickerWeapon;
    float maxDist = 100;

    void Awake()
    {
        clickerWeapon = GetComponent<ClickerWeapon>();
    }

    void Update()
    {
        Ray ray = Camera.main.ScreenPointToRay(clickerWeapon.GetCrosshairPosition());
        CollectGold(ray);
    }

    void CollectGold(Ray ray)
    {
        // The mask 1 << 10 checks only layer 10, and RaycastAll collects every pickup along the
        // ray, not just the first. Gold's own collected flag makes repeat hits on later frames do
        // nothing.
        RaycastHit[] raycastHits = Physics.RaycastAll(ray, maxDist, 1 << 10);
        foreach(RaycastHit raycastHit in raycastHits)
        {
            if(raycastHit.collider.tag == "Gold")
            {
                raycastHit.collider.gameObject.GetComponent<Gold>().Collect(true);
            }
            else if(raycastHit.collider.tag == "TimeCube")
            {
                raycastHit.collider.gameObject.GetComponent<TimeCube>().Collect(true);
            }
            else if(raycastHit.collider.tag == "WeaponCube")
            {
                raycastHit.collider.gameObject.GetComponent<WeaponCube>().Collect(true);
            }
        }
    }
}

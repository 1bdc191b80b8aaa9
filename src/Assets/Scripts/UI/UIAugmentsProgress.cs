/*
 * Shows total weapon augment progress as a scrollbar size and a percentage. Start collects the
 * augment behind each UIWeaponAugment under augmentsRoot and subscribes to its change event. Every
 * change re-sums all levels against all maximum levels.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIAugmentsProgress : MonoBehaviour {

    public Text progressText;
    public GameObject augmentsRoot;

    List<WeaponAugment> augments = new List<WeaponAugment>();
    Scrollbar scrollbar;

	void Start ()
    {
        // Only augments that have an icon under augmentsRoot are counted.
        UIWeaponAugment[] upgradeIcons = augmentsRoot.GetComponentsInChildren<UIWeaponAugment>();

        foreach (UIWeaponAugment icon in upgradeIcons)
        {
            // Track all upgrade icons
            WeaponAugment wa = WeaponAugments.GetWeaponAugment(icon.weaponAugmentType);
            augments.Add(wa);
            wa.onWeaponAugmentChanged.AddListener(OnWeaponAugmentChanged);
        }

        scrollbar = GetComponent<Scrollbar>();
        Refresh();
    }

    void OnWeaponAugmentChanged()
    {
        Refresh();
    }


    void Refresh()
    {
        uint totalPossible = 0;
        uint totalCurrent = 0;
        foreach (WeaponAugment wa in augments)
        {
            totalPossible += wa.GetMaxLevel();
            totalCurrent += wa.GetLevel();
        }

        // A total level of 7 out of a possible 20 gives 0.35; the percentage is floored, so 0.357
        // shows "35%".
        float percent = (float)totalCurrent / (float)totalPossible;
        scrollbar.size = percent;
        progressText.text = Mathf.FloorToInt(percent * 100).ToString("0") + "%";
    }
}

/*
 * Builds one UIUpgradeIcon per Upgrade in the array, destroying icons from any earlier call, and
 * updates which icons are visible after each purchase. OnUpgradePurchased picks a start index just
 * past a qualifying purchased upgrade and hides every icon before it. From that start it shows the
 * start icon, each purchased icon, and the first unpurchased icon after each purchased one. If the
 * last upgrade is purchased, visibility stays as it was.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIUpgradeIconList : MonoBehaviour
{
    public GameObject upgradeIconTemplate;

    Upgrade[] upgradeData;
    GameObject[] upgradeIconGOs;

    public void SetUpgradeData (Upgrade[] upgradeData)
    {
        if (upgradeIconGOs != null) {
            for (int i = 0; i < upgradeIconGOs.Length; ++i) {
                // The previous array is still in the field here, so listeners are removed from the
                // old upgrades before it is replaced.
                this.upgradeData[i].onPurchased.RemoveListener (OnUpgradePurchased);
                Destroy (upgradeIconGOs [i]);
            }
        }

        this.upgradeData = upgradeData;
        upgradeIconGOs = new GameObject [upgradeData.Length];

        // The template is activated only for cloning, so the clones start active; it is hidden
        // again afterwards.
        upgradeIconTemplate.SetActive (true);
        for (int i = 0; i < upgradeData.Length; ++i) {
            GameObject newGO = Instantiate (upgradeIconTemplate) as GameObject;
            newGO.transform.SetParent (upgradeIconTemplate.transform.parent, false);
            upgradeIconGOs [i] = newGO;

            upgradeData[i].onPurchased.AddListener(OnUpgradePurchased);
            UIUpgradeIcon uiUpgradeIcon = newGO.GetComponent<UIUpgradeIcon>();
            uiUpgradeIcon.SetUpgradeData (upgradeData [i]);
        }
        upgradeIconTemplate.SetActive (false);

        // NewChildrenAdded is called only when that layout component is present on this object.
        HorizontalLayoutGroupReversed horizontalLayoutGroup = GetComponent<HorizontalLayoutGroupReversed> ();
        if (horizontalLayoutGroup != null) {
            horizontalLayoutGroup.NewChildrenAdded ();
        }

        OnUpgradePurchased ();
    }

    void OnUpgradePurchased ()
    {
        // Once the final upgrade is bought, visibility is left as the previous call set it.
        if (upgradeData [upgradeData.Length - 1].IsPurchased()) {
            return;
        }

        int startOffset = 0;
        // Scanning from the end finds the latest purchased upgrade that is either a Promotion or
        // the first of a consecutive Training or SpecOps run. The start index is the one after it,
        // or 0 if none matches.
        for (int i = upgradeData.Length - 1; i >= 0; --i) {
            if (upgradeData [i].IsPurchased()) {
                if (upgradeData[i].mods.ContainsKey(Upgrade.Mod.Promotion)) {
                    startOffset = i + 1;
                    upgradeIconGOs [startOffset].SetActive (true);
                    break;
                } else if (upgradeData [i].mods.ContainsKey (Upgrade.Mod.Training)) {
                    if (!upgradeData [i - 1].mods.ContainsKey (Upgrade.Mod.Training)) {
                        startOffset = i + 1;
                        upgradeIconGOs [startOffset].SetActive (true);
                        break;
                    }
                } else if (upgradeData [i].mods.ContainsKey (Upgrade.Mod.SpecOps)) {
                    if (!upgradeData [i - 1].mods.ContainsKey (Upgrade.Mod.SpecOps)) {
                        startOffset = i + 1;
                        upgradeIconGOs [startOffset].SetActive (true);
                        break;
                    }
                }
            }
        }

        for (int i = 0; i < upgradeData.Length; ++i) {
            if (i < startOffset) {
                upgradeIconGOs [i].SetActive (false);
            } else if (upgradeData [i].IsPurchased () || i == startOffset) {
                upgradeIconGOs [i].SetActive (true);
                // Example: five upgrades without mods, with 0 and 1 purchased. The start is 0, so
                // 0 and 1 show, 2 shows as the next to buy and is skipped, and 3 and 4 are hidden.
                if (i + 1 < upgradeData.Length && upgradeData [i].IsPurchased () && !upgradeData [i + 1].IsPurchased ()) {
                    i++;
                    upgradeIconGOs [i].SetActive (true);
                }
            } else {
                upgradeIconGOs [i].SetActive (false);
            }
        }
    }
}

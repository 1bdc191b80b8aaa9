/*
 * Shows one Upgrade as an icon with a tap-to-open hint. SetUpgradeData fills the texts and
 * subscribes to the upgrade's purchase and availability events, and to artifact changes for
 * dynamic descriptions. It then picks an animator trigger from the upgrade's state and mods. A
 * static reference tracks the one hint that is open across all icons: clicking an icon toggles its
 * own hint or swaps from another, and a touch beginning anywhere closes the open hint. OnDestroy
 * removes the listeners SetUpgradeData added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class UIUpgradeIcon : MonoBehaviour, IPointerClickHandler
{
    public Image imageSymbol;
    public GameObject hintGO;
    public Text textUpgradeName;
    public Text textUpgradeCost;
    public Text textUpgradeDescription;
    public Text textLevelRequired;

    Animator animator;

    Upgrade upgradeData;

    /// <summary>
    /// Shared by every icon: holds the hint currently shown, or null when none is open.
    /// </summary>
    static GameObject activeHintsGO = null;

    // Use this for initialization
    void Awake ()
    {
        animator = GetComponent<Animator> ();
    }

    void Start ()
    {
        Refresh ();
    }

    void OnEnable ()
    {
        // Reapplies the state trigger each time the icon is shown again, since the icon list
        // switches icons on and off.
        Refresh ();
    }

    void Refresh ()
    {
        // Start and OnEnable can run before SetUpgradeData assigns data; in that case they do
        // nothing.
        if (upgradeData == null) {
            return;
        }

        // States other than Purchased and AvailableForPurchase set no trigger. Mods are checked in
        // a fixed priority: Promotion, then Training, then SpecOps.
        switch (upgradeData.GetState()) {
            case Upgrade.State.Purchased:
                animator.SetTrigger ("Enabled");
                break;
            case Upgrade.State.AvailableForPurchase:
                if (upgradeData.mods.ContainsKey (Upgrade.Mod.Promotion)) {
                    animator.SetTrigger ("Promoted");
                } else if (upgradeData.mods.ContainsKey (Upgrade.Mod.Training)) {
                    animator.SetTrigger ("Training");
                } else if (upgradeData.mods.ContainsKey (Upgrade.Mod.SpecOps)) {
                    animator.SetTrigger ("SpecOps");
                } else {
                    animator.SetTrigger ("Highlighted");
                }
                break;
        }
    }

    public void SetUpgradeData (Upgrade upgradeData)
    {
        this.upgradeData = upgradeData;
        imageSymbol.sprite = upgradeData.sprite;
        textUpgradeName.text = upgradeData.shortName;
        textUpgradeDescription.text = (upgradeData.descriptionDelegate == null) ? upgradeData.description : upgradeData.descriptionDelegate();
        textUpgradeCost.text = ClickerUtils.FormatValue(upgradeData.cost);

        // A negative levelRequired hides the level label entirely.
        if (upgradeData.levelRequired < 0) {
            textLevelRequired.gameObject.SetActive (false);
        } else {
            textLevelRequired.text = "LVL " + upgradeData.levelRequired.ToString("#,##0");
        }

        upgradeData.onPurchased.AddListener (OnPurchased);
        upgradeData.onAvailableForPurchase.AddListener (OnAvailableForPurchase);

        // Only upgrades with a description delegate listen for artifact changes, because only
        // their text is recomputed.
        if (upgradeData.descriptionDelegate != null) {
            Artifacts.onArtifactChanged.AddListener(OnArtifactChanged);
        }

        Refresh ();
    }

    void OnArtifactChanged ()
    {
        if (upgradeData == null) {
            return;
        }
        if (upgradeData.descriptionDelegate == null) {
            return;
        }

        textUpgradeDescription.text = upgradeData.descriptionDelegate();
    }

    void OnDestroy ()
    {
        if (upgradeData == null) {
            return;
        }

        upgradeData.onPurchased.RemoveListener (OnPurchased);
        upgradeData.onAvailableForPurchase.RemoveListener (OnAvailableForPurchase);
        // This also runs for upgrades without a description delegate, where the listener was never
        // added, so there is nothing to remove.
        Artifacts.onArtifactChanged.RemoveListener (OnArtifactChanged);
    }

    void OnPurchased ()
    {
        if (animator != null) {
            animator.SetTrigger ("Enabled");
        }
        textLevelRequired.gameObject.SetActive (false);
    }

    void OnAvailableForPurchase ()
    {
        // Uses the same mod priority as the AvailableForPurchase branch of Refresh.
        textLevelRequired.gameObject.SetActive (false);
        if (upgradeData.mods.ContainsKey (Upgrade.Mod.Promotion)) {
            animator.SetTrigger ("Promoted");
        } else if (upgradeData.mods.ContainsKey (Upgrade.Mod.Training)) {
            animator.SetTrigger ("Training");
        } else if (upgradeData.mods.ContainsKey (Upgrade.Mod.SpecOps)) {
            animator.SetTrigger ("SpecOps");
        } else {
            animator.SetTrigger ("Highlighted");
        }
    }

    void Update ()
    {
        foreach (Touch touch in Input.touches) {
            // Every icon runs this for the first touch that begins in a frame. All icons hide the
            // open hint, but only the icon that owns it clears the shared reference.
            if (touch.phase == TouchPhase.Began) {
                if (activeHintsGO != null) {
                    activeHintsGO.SetActive (false);
                    if (activeHintsGO == hintGO) {
                        activeHintsGO = null;
                        return;
                    }
                }
                break;
            }
        }
    }

    public void OnPointerClick (PointerEventData eventData)
    {
        // Clicking the icon whose hint is open closes it. Clicking another icon closes the open
        // hint and opens its own: with A's hint open, clicking B leaves only B's hint showing.
        if (activeHintsGO != null) {
            activeHintsGO.SetActive (false);
            if (activeHintsGO == hintGO) {
                activeHintsGO = null;
                return;
            }
        }
        activeHintsGO = hintGO;
        activeHintsGO.SetActive (true);
    }

    public void OnHoverStart ()
    {
    }

    public void OnHoverStop ()
    {
    }
}

/*
 * Keeps one weapon augment's buy button in step with the game. Start looks up the augment, saves
 * the description template and hooks Refresh to augment and Weapon Cube changes, and OnEnable
 * refreshes again when the panel reappears. Refresh writes the cost, level and next-level texts,
 * then sets one animator trigger: locked, maxed, affordable or unaffordable. Only the affordable
 * case makes the button clickable. A click just asks the augment to buy, and the display updates
 * through the change events.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles on-screen button to buy a weapon augment.
/// </summary>
public class UIWeaponAugment : MonoBehaviour
{
    public WeaponAugment.WeaponAugmentType weaponAugmentType;
    public Text textUpgradeCost;
    public Text textDescription;
    public Text textLevel;
    public Text textEffect;

    WeaponAugment weaponAugment;
    Button button;
    Animator animator;

    /// <summary>
    /// Description text will be dynamically replaced.
    /// </summary>
    string rawDescriptionText = string.Empty;


    public void Start()
    {
        weaponAugment = WeaponAugments.GetWeaponAugment(weaponAugmentType);
        button        = GetComponent<Button>();
        animator      = GetComponent<Animator>();

        rawDescriptionText = textDescription.text;

        button.onClick.AddListener(OnClickBuy);
        weaponAugment.onWeaponAugmentChanged.AddListener(OnWeaponAugmentChanged);
        WeaponCubeBank.onWeaponCubesChanged.AddListener(OnWeaponCubesChanged);

        Refresh();
    }


    void OnWeaponAugmentChanged()
    {
        Refresh();
    }


    void OnWeaponCubesChanged()
    {
        Refresh();
    }


    void OnEnable()
    {
        Refresh();
    }


    void Refresh()
    {
        // OnEnable runs before Start has looked up the augment, so that first call does nothing.
        if (weaponAugment == null)
            return;

        // No reason to refresh if we're not even active.
        if (!gameObject.activeInHierarchy)
            return;

        textUpgradeCost.text = weaponAugment.GetUpgradeCost().ToString("#,##0");
        // rawDescriptionText keeps the original {0} template, because textDescription.text is
        // overwritten here each time.
        textDescription.text = string.Format(rawDescriptionText, weaponAugment.GetEffectString());
        textLevel.text = string.Format("{0} of {1}", weaponAugment.GetLevel().ToString("#,##0"), weaponAugment.GetMaxLevel().ToString("#,##0"));

        if (weaponAugment.IsMaxUpgraded())
            textEffect.text = string.Empty;
        else
            textEffect.text = string.Format("Next:\n{0}", weaponAugment.GetEffectString(weaponAugment.GetLevel() + 1));

        // The button starts disabled, so every branch except the affordable one leaves it off.
        button.interactable = false;
        if (weaponAugment.IsLocked())
        {
            animator.SetTrigger("Locked");
        }
        else if (weaponAugment.IsMaxUpgraded())
        {
            animator.SetTrigger("MaxedOut");
            textUpgradeCost.text = "FULL";
        }
        else if (WeaponCubeBank.CanAfford(weaponAugment.GetUpgradeCost()))
        {
            // Level 0 means the augment was never bought, which picks the Unpurchased animator
            // states.
            if (weaponAugment.GetLevel() == 0)
                animator.SetTrigger("UnpurchasedCanAfford");
            else
                animator.SetTrigger("CanAfford");

            button.interactable = true;
        }
        else
        {
            if (weaponAugment.GetLevel() == 0)
                animator.SetTrigger("UnpurchasedCanNotAfford");
            else
                animator.SetTrigger("CanNotAfford");
        }
    }


    void OnClickBuy()
    {
        weaponAugment.BuyUpgrade();
    }
}

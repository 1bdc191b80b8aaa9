/*
 * Shows one artifact's upgrade card: its cost, level, current and next effect, and an Animator
 * state for locked, maxed, affordable or unaffordable. Artifact changes, time cube balance changes
 * and re-enabling all trigger Refresh, which does nothing while the card is inactive. The mobile
 * buy button buys directly. A hint panel toggled by clicks is tracked in a static field, so only
 * one card's hint is open at a time.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Handles on-screen button to buy an artifact.
/// </summary>
public class UIArtifact : MonoBehaviour, IPointerClickHandler
{
    public Artifact.ArtifactType artifactType;
    public Text textUpgradeCost;
    public Text textDescription;
    public Text textLevel;
    public Text textEffect;
    public GameObject hintGO;
    public Button mobileBuyButton;

    Artifact artifact;
    Button button;
    Animator animator;

    /// <summary>
    /// Description text will be dynamically replaced.  
    /// </summary>
    string rawDescriptionText = string.Empty;

    static GameObject activeHintGO = null;


    public void Start()
    {
        artifact    = Artifacts.GetArtifact(artifactType);
        button      = GetComponent<Button>();
        animator    = GetComponent<Animator>();

        // The text set in the editor is kept as a format string, and its {0} is replaced with the
        // artifact's effect on every refresh.
        rawDescriptionText = textDescription.text;

        mobileBuyButton.onClick.AddListener(OnClickBuy);
        artifact.onArtifactChanged.AddListener(OnArtifactChanged);
        NewGamePlus.onTimeCubesChanged.AddListener(OnTimeCubesChanged);

        Refresh();
    }


    void OnArtifactChanged()
    {
        Refresh();
    }


    void OnTimeCubesChanged()
    {
        Refresh();
    }


    void OnEnable()
    {
        // Refresh is skipped while the card is inactive, so enabling it catches up on anything
        // missed. On first activation OnEnable runs before Start, when artifact is still null, so
        // Refresh returns at once.
        Refresh();

        if (activeHintGO != null)
        {
            activeHintGO.SetActive(false);
            activeHintGO = null;
        }
    }


    void Refresh()
    {
        if (artifact == null)
            return;

        // No reason to refresh if we're not even active.
        if (!gameObject.activeInHierarchy)
            return;

        textUpgradeCost.text = artifact.GetNewUpgradeCost().ToString("#,##0");
        textDescription.text = string.Format(rawDescriptionText, artifact.GetEffectString());

        // A maximum of 0 shows only the level, such as "LVL 4"; otherwise level 3 with maximum 10
        // shows "3 of 10".
        if (artifact.GetMaxLevel() == 0)
            textLevel.text = string.Format("LVL {0}",artifact.GetLevel().ToString("#,##0"));
        else
            textLevel.text = string.Format("{0} of {1}", artifact.GetLevel().ToString("#,##0"), artifact.GetMaxLevel().ToString("#,##0"));

        if (artifact.IsMaxUpgraded())
            textEffect.text = string.Empty;
        else
            textEffect.text = string.Format("Next:\n{0}", artifact.GetEffectString(artifact.GetLevel() + 1));

        // The button starts non-interactable, and only the affordable branch enables it.
        button.interactable = false;
        if (artifact.IsLocked())
        {
            animator.SetTrigger("Locked");
        }
        else if (artifact.IsMaxUpgraded())
        {
            animator.SetTrigger("MaxedOut");
            // Overrides the cost set above, because a maxed artifact has nothing left to buy.
            textUpgradeCost.text = "FULL";
        }
        else if (NewGamePlus.CanAfford(artifact.GetNewUpgradeCost()))
        {
            // Level 0 uses separate triggers, so an artifact that was never bought can look
            // different from one that has been.
            if (artifact.GetLevel() == 0)
                animator.SetTrigger("UnpurchasedCanAfford");
            else
                animator.SetTrigger("CanAfford");

            button.interactable = true;
        }
        else
        {
            if (artifact.GetLevel() == 0)
                animator.SetTrigger("UnpurchasedCanNotAfford");
            else
                animator.SetTrigger("CanNotAfford");

        }

        // These are the same conditions as the affordable branch above, so the mobile button
        // appears exactly when the card button is interactable.
        if (!artifact.IsLocked() && !artifact.IsMaxUpgraded() && NewGamePlus.CanAfford(artifact.GetNewUpgradeCost()))
        {
            mobileBuyButton.gameObject.SetActive(true);
        }
        else
        {
            mobileBuyButton.gameObject.SetActive(false);
        }
    }


    void OnClickBuy()
    {
        artifact.BuyUpgrade();
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // Hide previous hint before showing new one
        if (activeHintGO != null)
        {
            activeHintGO.SetActive(false);

            // If mouse click while hint is active, do nothing.
            if (activeHintGO == hintGO)
            {
                activeHintGO = null;
                return;
            }
        }

        // Show new hint
        activeHintGO = hintGO;
        activeHintGO.SetActive(true);
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        hintGO.SetActive(true);
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        hintGO.SetActive(false);
    }
}

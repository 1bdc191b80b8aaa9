/*
 * Shows one Skill as a row and lets the player buy its next level or upgrade, by click or with the
 * H key. SetSkill must be called first: it stores the skill, hooks the buy button plus the gold,
 * skill and upgrade-icon updates, and caches the AudioSource that OnClickBuy uses. OnSkillChanged
 * redraws every label and picks the button animation. Once the skill has no next upgrade, the row
 * hides itself and shows the weapon cubes panel instead.
 */
using UnityEngine;
using UnityEngine.UI;


public class UISkill : MonoBehaviour
{
    public Text textName;
    public Text textDPS;
    public Text textLevel;
    public Text textBuyCaption;
    public Text textBuyValue;
    public Text textHintNextLevel;
    public Button buyButton;
    public Animator buttonStateAnimator;
    public UIUpgradeIconList upgradeIconList;

    public GameObject hintsGO;
    public Text textHintNextDPS;

    public AudioClip audioBuyLevel;
    public AudioClip audioBuyUpgrade;
    AudioSource audioSource;

    public GameObject weaponCubesPanel;

    Skill skill;

    // Use this for initialization
    void Start ()
    {
        Heroes.onHeroesChanged.AddListener(OnHeroesChanged);
        RefreshWeaponCubePanel ();
    }

    public void SetSkill (Skill skill)
    {
        this.skill = skill;
        textName.text = skill.name;
        OnSkillChanged ();
        buyButton.onClick.AddListener (OnClickBuy);
        GoldBank.onGoldChanged.AddListener (OnGoldChanged);
        skill.onSkillChanged.AddListener (OnSkillChanged);

        upgradeIconList.SetUpgradeData (skill.upgrades);

        audioSource = GetComponent<AudioSource> ();
    }

    void OnGoldChanged ()
    {
        buyButton.interactable = GoldBank.CanAfford (skill.UpgradeCost ());
    }

    void Update ()
    {
        // The H shortcut follows the same affordability rule as the button, because interactable
        // is refreshed on every gold, skill and hero change.
        if (buyButton.interactable && Input.GetKeyDown (KeyCode.H)) {
            OnClickBuy ();
        }
    }

    void OnClickBuy ()
    {
        // The sound is chosen before BuyUpgrade, which can change what UpgradeAvailable returns.
        audioSource.clip = skill.UpgradeAvailable () ? audioBuyUpgrade : audioBuyLevel;
        audioSource.Play ();
        skill.BuyUpgrade ();
    }

    void ResetTriggers ()
    {
        buttonStateAnimator.ResetTrigger ("Upgrade");
        buttonStateAnimator.ResetTrigger ("UpgradeNext");
        buttonStateAnimator.ResetTrigger ("LevelUp");
    }

    void OnSkillChanged ()
    {
        buyButton.interactable = GoldBank.CanAfford (skill.UpgradeCost ());

        if (OutOfUpgrades()) {
            buyButton.gameObject.SetActive(false);
            hintsGO.SetActive(false);
        } else {
            // Pending triggers are cleared first, so a trigger from an earlier change cannot fire
            // after the new one.
            ResetTriggers();
            if (skill.UpgradeAvailable ()) {
                buttonStateAnimator.SetTrigger ("Upgrade");
            } else if (skill.UpgradeNext ()) {
                buttonStateAnimator.SetTrigger ("UpgradeNext");
            } else {
                buttonStateAnimator.SetTrigger ("LevelUp");
            }
        }

        textDPS.text = "DMG " + ClickerUtils.FormatValue (skill.GetDamage ());
        textLevel.text = "LVL " + skill.curLevel.ToString ("#,##0");

        // A single purchase shows BUY at level 0 and LVL UP after that. Several purchases show the
        // count and the target level: level 10 with a count of 25 gives x25 and LVL 35.
        if (skill.GetMaxPurchaseCount () == 1) {
            textBuyCaption.text = ((int)skill.curLevel == 0) ? "BUY" : "LVL UP";
            textHintNextLevel.text = "Next Level:\n";
        } else {
            textHintNextLevel.text = "LVL " + ((int)skill.curLevel + skill.GetMaxPurchaseCount()).ToString() + "\n";
            textBuyCaption.text = "x" + skill.GetMaxPurchaseCount ();
        }

        string buyValue = ClickerUtils.FormatValue (skill.UpgradeCost ());
        textBuyValue.text = buyValue;

        string hintNextDamage = ClickerUtils.FormatValue (skill.GetNextDamage ());
        textHintNextDPS.text = "\n" + hintNextDamage;
        

        RefreshWeaponCubePanel ();
    }

    public void OnHoverStart ()
    {
        hintsGO.SetActive (true);
    }

    public void OnHoverStop ()
    {
        hintsGO.SetActive (false);
    }

    void OnHeroesChanged ()
    {
        OnSkillChanged ();
    }

    bool OutOfUpgrades ()
    {
        return skill.GetNextUpgrade() == null;
    }

    void RefreshWeaponCubePanel ()
    {
        // The panel and this row are always in opposite states: once the skill is out of upgrades,
        // the panel appears and this row's GameObject is deactivated.
        weaponCubesPanel.SetActive (OutOfUpgrades());
        gameObject.SetActive (!OutOfUpgrades());
    }
}

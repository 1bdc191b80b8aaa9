/*
 * Binds one Hero to one row of the hero list. SetHero stores the hero, fills the labels that don't
 * change, and subscribes to gold changes, hero changes, spec-ops events and the buy button.
 * OnHeroChanged recomputes every changing label, whether the buy button can be used, and which
 * animator trigger describes the next purchase, then calls UpdateRank to map the rank onto icons
 * and a title. Update runs every frame: it fills the rate-of-fire bar and lets a key press act as
 * the buy button or a touch close hints. The static activeHintsGO is shared by all rows, so
 * opening one row's hints closes the hints another row opened.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIHero : MonoBehaviour, IPointerClickHandler {

    public Text textName;
    public Text textLevel;
    public Text textDPS;
    public Text textBuyCaption;
    public Text textBuyValue;
    public Button buyButton;
    public Animator buttonStateAnimator;
    public Scrollbar scrollRateOfFire;
    public Image imageRateOfFire;
	public Image imageWeaponSymbol;
	public Image imageUpgradeSymbol;
    public UIUpgradeIconList upgradeIconList;

    // hints
    public GameObject hintsGO;
    public Text textHintNextLevel;
    public Text textHintNextDPS;
    public Text textHintDescription;
    public Image imageWeapon;

    // rank
    public GameObject[] rankIcons;
    public Text textRank;

	// spec ops
    public Image specOpsSymbol;
    public LayoutElement layoutElement;

    [Header("SFX")]
    public AudioClip audioBuyLevel;
    public AudioClip audioBuyUpgrade;
    public AudioClip audioPromote;
    public AudioClip audioTraining;
    public AudioClip audioSpecOps;
	private AudioSource audioSource;

    public UIGoldOverpowered uiGoldOverpowered;

    /// <summary>
    /// Shared by every UIHero: the hint panel currently open, or null when none is.
    /// </summary>
    private static GameObject activeHintsGO = null;

    private Hero hero;

	/// <summary>
	/// Titles for ranks 1 to 10, indexed by rank minus one; higher ranks use rankNamesSpecOps
	/// instead.
	/// </summary>
	private static string[] rankNames = new string[] {
		"Rookie", 
		"Advanced", 
		"Specialist", 
		"Expert", 
		"Elite", 
		"Training 1.0", 
		"Training 1.1", 
		"Training 1.2", 
		"Training 1.3", 
		"Training 1.4"};
	
	/// <summary>
	/// Format strings in which UpdateRank fills {0} with the spec-ops level and {1} with that level
	/// plus one.
	/// </summary>
	private static string[] rankNamesSpecOps = new string[] {
		"Spec Ops {0}.0", 
		"Spec Ops {0}.1", 
		"Spec Ops {0}.2", 
		"Spec Ops {0}.3", 
		"Spec Ops {0}.4",
		"Training {1}.0", 
		"Training {1}.1", 
		"Training {1}.2", 
		"Training {1}.3", 
		"Training {1}.4"};

    /// <summary>
    /// Must run before Update and before any handler fires, since they all read hero. OnHeroChanged
    /// runs before the listeners are attached, so the row is filled at once.
    /// </summary>
    public void SetHero(Hero hero) {       
        this.hero = hero;

        textName.text = hero.name;

        OnHeroChanged();

        // Listen to clicks and gold changes

        buyButton.onClick.AddListener(OnClickBuy);
        GoldBank.onGoldChanged.AddListener(OnGoldChanged);
        hero.onHeroChanged.AddListener(OnHeroChanged);
        
        imageRateOfFire.color = hero.weapon.color;
        imageWeaponSymbol.sprite = hero.weapon.sprite;
        
        textHintDescription.text = hero.weapon.description;

		imageWeapon.sprite = hero.weapon.weaponSprite;

        upgradeIconList.SetUpgradeData(hero.GetCurrentUpgrades());

        hero.onHeroSpecOps.AddListener(OnSpecOps);

		audioSource = GetComponent<AudioSource>();

        this.uiGoldOverpowered.SetHero(hero);
    }

    /// <summary>
    /// A gold change only affects affordability, so only the button state is refreshed here, not
    /// the labels.
    /// </summary>
    void OnGoldChanged() {
        // Update Hero State
        buyButton.interactable = GoldBank.CanAfford(hero.LevelUpCost());
    }

    /// <summary>
    /// A spec-ops event changes the hero's current upgrades, so the icon list is rebuilt from them.
    /// </summary>
    void OnSpecOps() {
        upgradeIconList.SetUpgradeData(hero.GetCurrentUpgrades());
    }

    /// <summary>
    /// Chooses the sound and VirtualPS call from the next upgrade's mods, checked in this order:
    /// promotion, training, spec ops, then plain upgrade. With no upgrade available, the click
    /// counts as a level-up. Both choices are made before hero.BuyUpgrade, so they reflect the
    /// state before the purchase.
    /// </summary>
    void OnClickBuy() {
		if (hero.UpgradeAvailable()) {
			if (hero.GetNextUpgrade().mods.ContainsKey (Upgrade.Mod.Promotion)) {
				audioSource.clip = audioPromote;
                VirtualPS.Promote();
			} else if (hero.GetNextUpgrade().mods.ContainsKey (Upgrade.Mod.Training)) {
				audioSource.clip = audioTraining;
                VirtualPS.Training();
			} else if (hero.GetNextUpgrade().mods.ContainsKey(Upgrade.Mod.SpecOps)) {
                audioSource.clip = audioSpecOps;
                VirtualPS.SpecOps();
            } else {
				audioSource.clip = audioBuyUpgrade;
                VirtualPS.Upgrade();
            }
        } else {
			audioSource.clip = audioBuyLevel;
            VirtualPS.LevelUp();
		}

		audioSource.Play ();

        hero.BuyUpgrade();
    }
    
    /// <summary>
    /// Clears every trigger that OnHeroChanged may set, so a trigger still pending from an earlier
    /// change can't fire after a newer state is chosen.
    /// </summary>
    private void ResetTriggers() {
        buttonStateAnimator.ResetTrigger("Upgrade");
        buttonStateAnimator.ResetTrigger("UpgradeNext");
        buttonStateAnimator.ResetTrigger("Promote");
        buttonStateAnimator.ResetTrigger("PromoteNext");
        buttonStateAnimator.ResetTrigger("LevelUp");
        buttonStateAnimator.ResetTrigger("Training");
        buttonStateAnimator.ResetTrigger("TrainingNext");
        buttonStateAnimator.ResetTrigger("SpecOps");
        buttonStateAnimator.ResetTrigger("SpecOpsNext");
    }

    
    void OnHeroChanged() {
        buyButton.interactable = GoldBank.CanAfford(hero.LevelUpCost());

        string nextDPSStr = ClickerUtils.FormatValue(hero.GetNextDPS());
        textHintNextDPS.text = "DPS " + nextDPSStr;

		textHintDescription.text = hero.weapon.description;

        // Triggers are only set while the row is active in the hierarchy; an inactive row keeps
        // whatever animator state it had.
        if (gameObject.activeInHierarchy) {
            ResetTriggers();
            // The first matching check wins. For example, a hero with both a promotion and a plain
            // upgrade available shows "Promote".
            if (hero.PromotionAvailable()) {
                buttonStateAnimator.SetTrigger("Promote");
            } else if (hero.PromotionNext()) {
                buttonStateAnimator.SetTrigger("PromoteNext");
            } else if (hero.TrainingAvailable()) {
                buttonStateAnimator.SetTrigger("Training");
            } else if (hero.TrainingNext()) {
                buttonStateAnimator.SetTrigger("TrainingNext");
            } else if (hero.SpecOpsAvailable()) {
                buttonStateAnimator.SetTrigger("SpecOps");
            } else if (hero.SpecOpsNext()) {
                buttonStateAnimator.SetTrigger("SpecOpsNext");
            } else if (hero.UpgradeAvailable()) {
                buttonStateAnimator.SetTrigger("Upgrade");
            } else if (hero.UpgradeNext()) {
                buttonStateAnimator.SetTrigger("UpgradeNext");
            } else {
                buttonStateAnimator.SetTrigger("LevelUp");
            }
        }

		// The sprite changes only when an upgrade is available; otherwise the previous sprite
		// stays.
		if (hero.UpgradeAvailable()) {
			imageUpgradeSymbol.sprite = hero.GetNextUpgrade().sprite;
		}

        string lvlStr = "LVL " + hero.curLevel.ToString("#,##0");
        textLevel.text = lvlStr;

		string dpsStr = "DPS " + ClickerUtils.FormatValue(hero.GetDPS());
		textDPS.text = dpsStr;

        string hintLevelStr;
        string buyStr;
		// Example: at level 10 with a max purchase count of 25, the hint reads "LVL 35:" and the
		// button "x25". With a count of 1 or less, a level-0 hero shows "HIRE" and an empty hint,
		// and any other hero shows "LVL UP" and "Next Level:".
		if (hero.GetMaxPurchaseCount () > 1) {
			hintLevelStr = "LVL " + ((int)hero.curLevel + hero.GetMaxPurchaseCount ()) + ":";
			buyStr = "x" + hero.GetMaxPurchaseCount ();
		} else {
			hintLevelStr = (int)hero.curLevel == 0 ? string.Empty : "Next Level:";
            buyStr = (int)hero.curLevel == 0 ? "HIRE" : "LVL UP";
		}

        textHintNextLevel.text = hintLevelStr;
        textBuyCaption.text = buyStr;

		string buyValueStr = ClickerUtils.FormatValue(hero.LevelUpCost());
		textBuyValue.text = buyValueStr;

        UpdateRank();
    }

    void Update() {

        // Above a rate of fire of 10 the bar is drawn full instead of tracking progress.
        if (hero.GetRateOfFire() > 10) {
            scrollRateOfFire.size = 1f;
        } else {
            scrollRateOfFire.size = hero.GetRateOfFireProgress();
        }

        // The shortcut checks the button's interactable state, so it can't buy anything the button
        // itself wouldn't.
        if (Input.GetKeyDown(hero.quickBuyKey)) {
            if (buyButton.interactable) {
                OnClickBuy();
            }
        }

        // Only the first touch that began this frame is handled, and it only closes the open hint
        // panel; opening happens in OnPointerClick.
        foreach (Touch t in Input.touches) {
            if(t.phase == TouchPhase.Began) {
                if(activeHintsGO != null) {
                    activeHintsGO.SetActive(false);
                    if(activeHintsGO == hintsGO) {
                        activeHintsGO = null;
                        break;
                    }
                }
                break;
            }
        } 
    }

    /// <summary>
    /// A click closes whichever hint panel is open. If that panel was this row's own, it stays
    /// closed; otherwise this row's panel opens and becomes the shared active one.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {

        if(activeHintsGO != null) {
            activeHintsGO.SetActive(false);
            if(activeHintsGO == hintsGO) {
                activeHintsGO = null;
                return;
            }
        }
        activeHintsGO = hintsGO;
        activeHintsGO.SetActive(true);
    }

    public void OnHoverStart() {
    }

    public void OnHoverStop() {
    }

    /// <summary>
    /// Rank is 1-based here. Icons show only for ranks up to 5: rank 3 lights icons 0 to 2, and
    /// rank 6 lights none. Ranks 1 to 10 read rankNames[rank - 1]. From rank 11 on, the spec-ops
    /// table is indexed modulo 10, so rank 11 gives "Spec Ops {0}.0" and rank 16 gives "Training
    /// {1}.0".
    /// </summary>
    public void UpdateRank() {
        int rankCount = hero.GetRank();

        for (int i = 0; i < rankIcons.Length; i++) {
            rankIcons[i].SetActive(i < rankCount && rankCount <= 5);
        }

        if (rankCount-1 >= rankNames.Length) {
		    specOpsSymbol.enabled = true;

			int rankNamesIndex = (rankCount - 1) % rankNamesSpecOps.Length;

            int specOpsLevel = hero.GetSpecOpsLevel(rankCount);

            textRank.text = String.Format(rankNamesSpecOps[rankNamesIndex], specOpsLevel, specOpsLevel+1);
		} else {
		    specOpsSymbol.enabled = false;
        	textRank.text = rankNames[rankCount-1];
        }
    }
}

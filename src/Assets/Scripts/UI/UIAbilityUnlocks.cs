/*
 * Builds the ability unlock panel: one icon per ability from ActiveAbilities, a buy button priced
 * by ActiveAbilities.LevelUpCost, and a time warp mode that replaces the buy controls once every
 * ability is owned. Start subscribes to ability purchases, gold changes and time cube reward
 * changes. Purchases and reward changes lead to Refresh, which rebuilds the cost, icon visibility
 * and mode, while gold changes only update whether the button is interactable. The panel stays
 * hidden until the click pistol skill has at least one purchased upgrade. A warp is confirmed
 * through popUpYesNo before NewGamePlus.DoTimeWarp runs.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIAbilityUnlocks : MonoBehaviour
{
    public UIUpgradeIcon abilityIconTemplate;
    public Transform[] iconRows;
    public Button unlockButton;
    public Text textUnlockCost;
    public Button warpButton;
    public Image upgradeSymbol;
    public Text textHeader;
    public Text textDimensionWarpReward;
    public NewGamePlus newGamePlus;
    public UIPopUpYesNo popUpYesNo;

    AudioSource audioSource;
    UIUpgradeIcon[] upgradeIcons;

    void Start()
    {
        audioSource = GetComponent<AudioSource>();

        // The array is sized from the ability list so icon index i matches ability index i, which
        // Refresh relies on when it reads the next ability's symbol.
        upgradeIcons = new UIUpgradeIcon[ActiveAbilities.GetAbilities().Length];

        int i = 0;
        foreach (ActiveAbilities.Ability ability in ActiveAbilities.GetAbilities())
        {
            // Create icon
            UIUpgradeIcon icon = GameObject.Instantiate(abilityIconTemplate);
            // The first five abilities go in the top row and the rest in the second row; Refresh
            // keeps the second row hidden until five are bought.
            icon.transform.SetParent( i < 5 ? iconRows[0] : iconRows[1], false);
            icon.SetUpgradeData(ability);

            ability.onPurchased.AddListener(OnAbilityPurchased);

            upgradeIcons[i] = icon;
            i++;
        }

        // The template is hidden only after cloning, so every clone starts active.
        abilityIconTemplate.gameObject.SetActive(false);
        unlockButton.onClick.AddListener(OnClickUnlock);
        warpButton.onClick.AddListener(OnClickWarp);
        GoldBank.onGoldChanged.AddListener(OnGoldChanged);
        newGamePlus.onTimeCubesRewardChanged.AddListener(OnTimeCubesRewardChanged);

        // Hide if no upgrades have been purchased yet
        if (Skills.GetClickPistolSkill().curPurchasedUpgrades == 0)
        {
            // The panel deactivates itself but keeps this listener, so OnSkillChanged can switch
            // it back on after the first pistol upgrade.
            Skills.GetClickPistolSkill().onSkillChanged.AddListener(OnSkillChanged);
            gameObject.SetActive(false);
        }

        // Refresh still runs while the panel is hidden, so it is up to date when it appears.
        Refresh();
    }


    void OnSkillChanged()
    {
        if (Skills.GetClickPistolSkill().curPurchasedUpgrades == 0)
            return;

        // After the first upgrade the panel no longer needs to watch the skill, so the listener is
        // dropped.
        Skills.GetClickPistolSkill().onSkillChanged.RemoveListener(OnSkillChanged);
        gameObject.SetActive(true);
    }


    void OnTimeCubesRewardChanged()
    {
        Refresh();
    }


    void Refresh()
    {
        // Update cost text
        textUnlockCost.text = ClickerUtils.FormatValue( ActiveAbilities.LevelUpCost() );

        // Enable/disable based on if we can afford
        bool canAfford = GoldBank.CanAfford(ActiveAbilities.LevelUpCost());
        unlockButton.interactable = canAfford;

        for (int i = 0; i < upgradeIcons.Length; i++)
        {
            // Icons up to and including the purchased count are shown, which is every purchased
            // ability plus the next one to buy; with 3 purchased, icons 0 to 3 are visible.
            upgradeIcons[i].gameObject.SetActive(i <= ActiveAbilities.GetPurchasedAbilityTotal());
        }

        // Once the purchased count reaches the number of icons, the warp button and reward text
        // replace the buy controls and rows. The early return skips the symbol lookup below, which
        // would otherwise index past the array.
        if (ActiveAbilities.GetPurchasedAbilityTotal() >= upgradeIcons.Length)
        {
            warpButton.gameObject.SetActive(true);
            unlockButton.gameObject.SetActive(false);
            iconRows[0].gameObject.SetActive(false);
            iconRows[1].gameObject.SetActive(false);
            textHeader.text = "Time Warp";

            bool rewardsAvailable = TimeWarpAvailable();
            if (rewardsAvailable)
            {
                textDimensionWarpReward.text = string.Format("Start a new timeline to receive {0} Time Cubes", newGamePlus.GetTimeCubesReward().ToString("#,##0"));
            }
            else
            {
                textDimensionWarpReward.text = "Unlocks when you collect some Time Cubes";
            }

            // The warp button is enabled only for a non-zero reward, the same test OnClickWarp
            // repeats before asking.
            warpButton.interactable = rewardsAvailable;
            return;
        }


        // Shows the symbol of the next ability to buy; with 3 purchased this is icon 3.
        upgradeSymbol.sprite = upgradeIcons[ActiveAbilities.GetPurchasedAbilityTotal()].imageSymbol.sprite;
        iconRows[1].gameObject.SetActive(ActiveAbilities.GetPurchasedAbilityTotal() >= 5);
    }


    void Update()
    {
        // The C key buys just as the button would, but only while the button is visible and
        // affordable.
        if (unlockButton.gameObject.activeSelf && unlockButton.interactable && Input.GetKeyDown(KeyCode.C))
        {
            OnClickUnlock();
        }
    }


    /// <summary>
    /// Callback registered to the unlock button's click event
    /// </summary>
    void OnClickUnlock()
    {
        audioSource.Play();
        ActiveAbilities.BuyAbility();
    }


    void OnAbilityPurchased()
    {
        Refresh();
    }



    /// <summary>
    /// If the player has enough gold, activate the button to buy stuff
    /// </summary>
    void OnGoldChanged()
    {
        bool canAfford = GoldBank.CanAfford(ActiveAbilities.LevelUpCost());
        unlockButton.interactable = canAfford;
    }


    void OnClickWarp()
    {
        if (TimeWarpAvailable())
        {
            popUpYesNo.Show(string.Format("Want to Time Warp and receive {0} Time Cubes?\n\n<color=#ff7b00>Your progress will be reset, but you will receive powerful Time Cubes that improve Team DPS by 10% each.</color>", newGamePlus.GetTimeCubesReward().ToString("#,##0")), OnClickYesNo);
        }
    }


    bool TimeWarpAvailable()
    {
        return newGamePlus.GetTimeCubesReward() != 0;
    }


    void OnClickYesNo(bool yesClicked)
    {
        if (yesClicked)
        {
            newGamePlus.DoTimeWarp();
        }
    }
}

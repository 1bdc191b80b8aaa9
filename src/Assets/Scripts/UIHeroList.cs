/*
 * Builds one UIHero row per hero by cloning a template under the template's own parent. It then
 * keeps a total-DPS label current and reveals rows one at a time. Each hero's change event
 * refreshes the total, and each gold change re-checks which rows are visible until all heroes are
 * bought.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHeroList : MonoBehaviour {

    public GameObject heroTemplate;

    public Heroes heroUpgrades;

    public Text textTotalHeroDPS;

    private GameObject[] heroGOs;

    void Start() {
        // The template is activated so its clones start active, then hidden again once cloning is
        // done.
        heroTemplate.SetActive(true);

        heroGOs = new GameObject[heroUpgrades.heroes.Length];

        for (int i = 0; i < heroUpgrades.heroes.Length; i++) {
            GameObject go = Instantiate(heroTemplate);
            go.transform.SetParent(heroTemplate.transform.parent,false);
            heroGOs [i] = go;
            go.GetComponent<UIHero>().SetHero(heroUpgrades.heroes[i]);
            // Any hero change can alter the team total, so every hero reports to this list as well
            // as to its own row.
            heroUpgrades.heroes[i].onHeroChanged.AddListener(OnHeroChanged);
        }

        heroTemplate.SetActive(false);

        OnHeroChanged();

        GoldBank.onGoldChanged.AddListener(RefreshVisibleHeroes);
        RefreshVisibleHeroes();
    }
        
    void OnHeroChanged() {
        textTotalHeroDPS.text = ClickerUtils.FormatValue(Heroes.GetDPS());
    }

    /// <summary>
    /// Shows each purchased hero plus the next one: with 2 purchased, rows 0 to 2 are visible. Once
    /// every hero is purchased, this method unsubscribes itself from gold changes.
    /// </summary>
    void RefreshVisibleHeroes() {
        int purchasedHeroCount = heroUpgrades.GetTotalPurchasedHeroes();

        for (int i = 0; i < heroGOs.Length; i++) {
            if (i <= purchasedHeroCount) {
                heroGOs[i].SetActive(true);
            } else {
                heroGOs[i].SetActive(false);
            }
        }

        // If all heroes are purchased, we can stop processing this event

        if (purchasedHeroCount == heroGOs.Length) {
            GoldBank.onGoldChanged.RemoveListener(RefreshVisibleHeroes);
        }
    }
}

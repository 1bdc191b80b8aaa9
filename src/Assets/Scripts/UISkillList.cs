/*
 * Clones the skill row template once per skill in playerUpgrades, stacking the clones 60 units
 * apart below the template. A label showing total click damage is refreshed on every skill change
 * and every hero change.
 */
using UnityEngine;
using UnityEngine.UI;

public class UISkillList : MonoBehaviour
{
    public GameObject skillTemplate;
    public Skills playerUpgrades;
    public Text textTotalPlayerDPS;

    // Use this for initialization
    void Start ()
    {
        for (int i = 0; i < playerUpgrades.skills.Length; ++i) {
            GameObject newGO = Instantiate (skillTemplate) as GameObject;
            newGO.transform.SetParent (skillTemplate.transform.parent, false);
            // Row i sits i * 60 units below the template, so the third row (i = 2) is 120 units
            // down.
            newGO.transform.localPosition = skillTemplate.transform.localPosition + new Vector3 (0.0f, i * -60, 0.0f);

            UISkill uiSkill = newGO.GetComponent<UISkill>();
            uiSkill.SetSkill (playerUpgrades.skills [i]);

            playerUpgrades.skills [i].onSkillChanged.AddListener (OnSkillChanged);
        }

        // The template is hidden only after cloning, so the clones inherit its active state.
        skillTemplate.SetActive (false);

        OnSkillChanged ();

        Heroes.onHeroesChanged.AddListener(OnHeroesChanged);
    }

    void OnSkillChanged ()
    {
        textTotalPlayerDPS.text = ClickerUtils.FormatValue(Skills.GetClickDamage(false));
    }

    void OnHeroesChanged ()
    {
        OnSkillChanged ();
    }
}

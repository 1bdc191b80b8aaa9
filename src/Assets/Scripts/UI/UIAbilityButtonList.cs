/*
 * Creates one hidden button per active ability, placing the first five under rows[0] and the rest
 * under rows[1]. It shows the first N buttons, where N is the number of purchased abilities, and
 * rechecks this on each purchase. Visibility therefore follows the purchase count in list order,
 * not which ability was bought.
 */
using UnityEngine;

public class UIAbilityButtonList : MonoBehaviour {

	public UIAbilityButton abilityButtonTemplate;
	public Transform[] rows;
	UIAbilityButton[] abilityButtons;

	void Start () {

		abilityButtons = new UIAbilityButton[ActiveAbilities.GetAbilities().Length];

		int index = 0;
		foreach (ActiveAbilities.Ability ability in ActiveAbilities.GetAbilities()) {

			UIAbilityButton uiAbilityButton = Instantiate(abilityButtonTemplate);
			uiAbilityButton.transform.SetParent(index < 5 ? rows[0] : rows[1], false);
			uiAbilityButton.SetAbility(ability);
			ability.onPurchased.AddListener(OnAbilityPurchased);
			abilityButtons[index] = uiAbilityButton;
			uiAbilityButton.gameObject.SetActive(false);
			index ++;

		}

		// The template itself stays in the scene, so it is hidden after cloning.
		abilityButtonTemplate.gameObject.SetActive(false);
		Refresh();

	}

	void OnAbilityPurchased () {

		Refresh();

	}

	void Refresh () {
		
		for (int i = 0; i < abilityButtons.Length; i++) {
			// For example, with 3 abilities purchased, buttons 0 to 2 are shown and the rest are
			// hidden.
			abilityButtons[i].gameObject.SetActive(i < ActiveAbilities.GetPurchasedAbilityTotal());
		}

	}

}

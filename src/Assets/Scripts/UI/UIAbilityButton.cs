/*
 * Drives one active ability's button: the name, description, quick key, cooldown text, a scrollbar
 * used as a timer bar, a hover hint and the animator states. Start reads the ability, so
 * SetAbility has to run first, as the button list does right after instantiating. The ability's
 * activated, recharging and ready events switch the animator trigger and interactivity. A
 * coroutine polls the remaining time every 0.1 seconds for the bar and the countdown.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class UIAbilityButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

	public Text textName;
	public Text textDescription;
	public Text textCooldown;
	public Text textQuickKey;
	public Text textCooldownHint;
	public GameObject hintGO;
	public Button abilityButton;
	public Scrollbar abilityScrollbar;
	public Animator buttonAnimator;
	public Image symbol;

	ActiveAbilities.Ability ability;

	public void SetAbility (ActiveAbilities.Ability ability) {

		this.ability = ability;
		textName.text = ability.shortName;
		textDescription.text = ability.descriptionDelegate();
		// This first shows the full recharge time. The refresh coroutine later replaces that text
		// or hides it.
		textCooldown.text = ClickerUtils.FormatSeconds(ability.rechargeSeconds);

		RefreshQuickKeyHints();
		RefreshCooldownHint();

		ability.onActivated.AddListener(OnAbilityActavited);
		ability.onRecharging.AddListener(OnAbilityRecharging);
		ability.onReady.AddListener(OnAbilityReady);

		symbol.sprite = ability.sprite;

		abilityButton.onClick.AddListener(OnClickAbility);
		RefreshButtonState();
		// Any remaining recharge time keeps the button disabled, whatever state RefreshButtonState
		// just applied.
		if (ability.GetSecondsUntilRecharged() > 0) {
			abilityButton.interactable = false;
		}

	}

	void RefreshCooldownHint () {

		textDescription.text = ability.descriptionDelegate();
		textCooldownHint.text = "Cooldown: " + ClickerUtils.FormatSeconds(ability.rechargeSeconds);

	}

	public void OnPointerEnter (PointerEventData eventData) {
		
		hintGO.SetActive(true);

	}

	public void OnPointerExit (PointerEventData eventData) {
		
		hintGO.SetActive(false);
	
	}

	void Start () {

		Artifacts.onArtifactChanged.AddListener(OnArtifactChanged);
		RefreshQuickKeyHints();
		RefreshCooldownHint();
		RefreshButtonState();
		StartCoroutine(RefreshUICoroutine());

	}

	void OnArtifactChanged () {

		// StartCoroutine fails on an inactive GameObject, so the deferred refresh runs only while
		// this object is active.
		if (gameObject.activeSelf) {

			StartCoroutine(AfterArtifactChanged());

		}

	}

	IEnumerator AfterArtifactChanged () {

		// The reread happens a frame after the event, so it sees changes that other handlers made
		// to the ability during that frame.
		yield return 0;
		RefreshCooldownHint();
	
	}

	void RefreshQuickKeyHints () {

		textQuickKey.text = ability.quickKey;

	}

	IEnumerator RefreshUICoroutine () {

		while (true) {

			// While Active the bar drains with the remaining time. While Recharging it fills as
			// one minus the remaining time, e.g. 0.25 remaining shows 0.75.
			if (ability.GetState() == ActiveAbilities.Ability.State.Active) {
				abilityScrollbar.size = ability.GetNormalizedTimeRemaining();
			} else if (ability.GetState() == ActiveAbilities.Ability.State.Recharging) {
				abilityScrollbar.size = 1 - ability.GetNormalizedTimeRemaining();
			} else if (ability.GetState() == ActiveAbilities.Ability.State.Ready) {
				abilityScrollbar.size = 1;
			}

			int remainingSeconds = ability.GetRemainingSeconds();
			// The countdown is shown only while Active or Recharging and only with at least one
			// whole second left; otherwise the text is disabled.
			if (remainingSeconds > 0 && (ability.GetState() == ActiveAbilities.Ability.State.Recharging || ability.GetState() == ActiveAbilities.Ability.State.Active)) {
				textCooldown.enabled = true;
				textCooldown.text = ClickerUtils.FormatSeconds(remainingSeconds);
			} else {
				textCooldown.enabled = false;
			}

			yield return new WaitForSeconds(0.1f);
		}

	}

	void OnClickAbility () {

		// Goes through the quick key, so this activates the whole group of abilities that share
		// the key, not just this ability.
		ActiveAbilities.ActivateAbilityGroup(ability.quickKey);

	}

	void OnAbilityActavited () {

		// Clearing the pending triggers first means only the trigger set next can fire, so a stale
		// trigger is never consumed later.
		ResetTriggers();
		abilityButton.interactable = false;
		buttonAnimator.SetTrigger("Active");

	}

	void OnAbilityRecharging () {

		ResetTriggers();
		abilityButton.interactable = false;
		buttonAnimator.SetTrigger("Recharge");

	}

	void OnAbilityReady () {

		ResetTriggers();
		abilityButton.interactable = true;
		buttonAnimator.SetTrigger("Normal");
		
	}

	/// <summary>
	/// Unlike the event handlers, this also sets the bar size, so the button matches the ability's
	/// state when created or started.
	/// </summary>
	void RefreshButtonState () {

		ResetTriggers();

		if (ability.GetState() == ActiveAbilities.Ability.State.Active) {
			abilityScrollbar.size = ability.GetNormalizedTimeRemaining();
			buttonAnimator.SetTrigger("Active");
			abilityButton.interactable = false;
		} else if (ability.GetState() == ActiveAbilities.Ability.State.Recharging) {
			abilityScrollbar.size = 1 - ability.GetNormalizedTimeRemaining();
			buttonAnimator.SetTrigger("Recharge");
			abilityButton.interactable = false;
		} else if (ability.GetState() == ActiveAbilities.Ability.State.Ready) {
			abilityScrollbar.size = 1;
			buttonAnimator.SetTrigger("Normal");
			abilityButton.interactable = true;
		}

	}

	void ResetTriggers () {
		
		buttonAnimator.ResetTrigger("Active");
		buttonAnimator.ResetTrigger("Recharge");
		buttonAnimator.ResetTrigger("Normal");

	}

}

/*
 * Sets up the first-play tutorial prompts unless a time warp has been recorded. Each nested class
 * is built once in Start and stays reachable only through the event listeners it registers. A
 * class skips setup if its goal is already met. It shows its prompt by activating a GameObject
 * once an appear condition holds. It plays the prompt's "Disappear" animator trigger when the
 * player takes the action being taught, and it removes its listeners as each stage ends.
 */
using UnityEngine;

public class Tutorials : MonoBehaviour {

	public ActiveAbilities activeAbilities;
	public Heroes heroes;
	public Stats stats;
	public ClickerPistol clickerPistol;

	public GameObject tutorialUpgradeClickDamageGO;
	public GameObject tutorialUnlockActiveAbilityGO;
	public GameObject tutorialUseActiveAbilityGO;
	public GameObject tutorialHireHeroGO;
	public GameObject tutorialDestroyBlockGO;
	public GameObject tutorialBuyMultipleGO;
	public GameObject tutorialIdleModeGO;

	void Start () {

		// After the first time warp, no tutorial is created at all.
		if (stats.GetStat("Total Time Warps").value > 0) {
			return;
		}

		new TutorialUpgradeClickDamage(tutorialUpgradeClickDamageGO);
		new TutorialUnlockActiveAbility(tutorialUnlockActiveAbilityGO, tutorialUseActiveAbilityGO, activeAbilities);
		new TutorialHireHero(tutorialHireHeroGO, heroes);
		new TutorialDestroyBlock(tutorialDestroyBlockGO, stats);
		new TutorialBuyMultiple(tutorialBuyMultipleGO, heroes);
		new TutorialIdleMode(tutorialIdleModeGO, heroes, clickerPistol);

	}

	/// <summary>
	/// Prompts an upgrade of the click pistol once gold covers the upgrade cost, and dismisses the
	/// prompt when the skill's level rises above zero.
	/// </summary>
	class TutorialUpgradeClickDamage {

		GameObject go;

		public TutorialUpgradeClickDamage (GameObject target) {

			if (Skills.GetClickPistolSkill().curLevel > 0) {
				return;
			}

			go = target;
			Skills.GetClickPistolSkill().onSkillChanged.AddListener(OnSkillChanged);
			GoldBank.onGoldChanged.AddListener(OnGoldChanged);

		}
		
		void OnGoldChanged () {

			AppearTest();

		}

		void AppearTest () {

			// This is checked on every gold change until the cost is affordable. The gold listener
			// is then removed, so the prompt is activated only once.
			if (!GoldBank.CanAfford(Skills.GetClickPistolSkill().UpgradeCost())) {
				return;
			}

			GoldBank.onGoldChanged.RemoveListener(OnGoldChanged);
			go.SetActive(true);
		}
		
		void OnSkillChanged () {

			if (Skills.GetClickPistolSkill().curLevel == 0) {
				return;
			}

			Skills.GetClickPistolSkill().onSkillChanged.RemoveListener(OnSkillChanged);
			go.GetComponent<Animator>().SetTrigger("Disappear");

		}

	}

	/// <summary>
	/// Prompts unlocking an active ability after a click pistol upgrade has been bought and the
	/// ability level-up cost is affordable. Once any ability is purchased, it hides this prompt and
	/// shows the use-ability prompt, which hides on the first AutomaticFire activation.
	/// </summary>
	class TutorialUnlockActiveAbility {

		GameObject go;
		GameObject tutorialUseActiveAbilityGO;
		ActiveAbilities activeAbilities;

		public TutorialUnlockActiveAbility (GameObject target, GameObject tutorialUseActiveAbilityGO, ActiveAbilities activeAbilities) {

			if (ActiveAbilities.GetPurchasedAbilityTotal() > 0) {
				return;
			}

			go = target;
			this.tutorialUseActiveAbilityGO = tutorialUseActiveAbilityGO;
			this.activeAbilities = activeAbilities;

			Skills.GetClickPistolSkill().onSkillChanged.AddListener(OnSkillChanged);
			GoldBank.onGoldChanged.AddListener(OnGoldChanged);

			activeAbilities.onAbilityChanged.AddListener(OnAbilityChanged);

			ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.AutomaticFire).onActivated.AddListener(OnAutomaticFireActivated);

		}

		void OnGoldChanged () {

			AppearTest();

		}
		
		void OnSkillChanged () {

			AppearTest();

		}

		void AppearTest () {

			// Both conditions must hold. Either event rechecks them, because an upgrade changes
			// the first condition and a gold change affects the second.
			if (Skills.GetClickPistolSkill().curPurchasedUpgrades == 0) {
				return;
			}

			if (!GoldBank.CanAfford(ActiveAbilities.LevelUpCost())) {
				return;
			}

			Skills.GetClickPistolSkill().onSkillChanged.RemoveListener(OnSkillChanged);
			GoldBank.onGoldChanged.RemoveListener(OnGoldChanged);

			go.SetActive(true);
		}
		

		void OnAbilityChanged () {

			if (ActiveAbilities.GetPurchasedAbilityTotal() == 0) {
				return;
			}

			activeAbilities.onAbilityChanged.RemoveListener(OnAbilityChanged);
			go.GetComponent<Animator>().SetTrigger("Disappear");

			// The use-ability prompt is shown only here. Its dismissal listener was already
			// registered in the constructor.
			tutorialUseActiveAbilityGO.SetActive(true);

		}

		void OnAutomaticFireActivated () {

			ActiveAbilities.GetAbility(ActiveAbilities.AbilityType.AutomaticFire).onActivated.RemoveListener(OnAutomaticFireActivated);
			tutorialUseActiveAbilityGO.GetComponent<Animator>().SetTrigger("Disappear");

		}

	}

	/// <summary>
	/// Prompts hiring once the first hero's level-up cost is affordable, and dismisses the prompt
	/// as soon as any hero is purchased.
	/// </summary>
	class TutorialHireHero {

		GameObject go;
		Heroes heroes;

		public TutorialHireHero (GameObject target, Heroes heroes) {

			go = target;
			this.heroes = heroes;

			if (heroes.GetTotalPurchasedHeroes() > 0) {
				return;
			}

			Heroes.onHeroesChanged.AddListener(OnHeroesChanged);
			GoldBank.onGoldChanged.AddListener(OnGoldChanged);

		}

		void OnGoldChanged () {

			AppearTest();

		}

		void AppearTest () {

			if (!GoldBank.CanAfford(heroes.heroes[0].LevelUpCost())) {
				return;
			}

			GoldBank.onGoldChanged.RemoveListener(OnGoldChanged);
			go.SetActive(true);

		}

		void OnHeroesChanged () {

			if (heroes.GetTotalPurchasedHeroes() == 0) {
				return;
			}

			Heroes.onHeroesChanged.RemoveListener(OnHeroesChanged);
			go.GetComponent<Animator>().SetTrigger("Disappear");

		}

	}

	/// <summary>
	/// Shows its prompt on the first enemy spawn. It dismisses the prompt on the next change to the
	/// "Total Kills" stat, whatever the new value is.
	/// </summary>
	class TutorialDestroyBlock {

		GameObject go;
		Stats.Stat statTotalKills;

		public TutorialDestroyBlock (GameObject target, Stats stats) {

			statTotalKills = stats.GetStat("Total Kills");

			if (statTotalKills.value > 0) {
				return;
			}

			go = target;

			statTotalKills.onStatChanged.AddListener(OnKill);
			Arena.onEnemySpawned.AddListener(OnEnemySpawned);

		}

		void OnEnemySpawned () {

			AppearTest();

		}

		/// <summary>
		/// There is no condition here: the first spawn shows the prompt.
		/// </summary>
		void AppearTest () {
			
			Arena.onEnemySpawned.RemoveListener(OnEnemySpawned);
			go.SetActive(true);

		}

		void OnKill (Stats.Stat stat) {

			statTotalKills.onStatChanged.RemoveListener(OnKill);
			go.GetComponent<Animator>().SetTrigger("Disappear");

		}

	}

	/// <summary>
	/// Appears when exactly two heroes are purchased, and is dismissed when the buy-multiple
	/// setting changes.
	/// </summary>
	class TutorialBuyMultiple {

		GameObject go;
		Heroes heroes;

		public TutorialBuyMultiple (GameObject target, Heroes heroes) {

			go = target;
			this.heroes = heroes;

			if (heroes.GetTotalPurchasedHeroes() > 1) {
				return;
			}

			Heroes.onHeroesChanged.AddListener(OnHeroesChanged);
			UIButtonBuyMultiple.onBuyMultipleChanged.AddListener(OnBuyMultipleChanged);

		}

		void OnHeroesChanged () {

			AppearTest();

		}

		void AppearTest () {

			// The count must equal exactly 2, e.g. when going from one purchased hero to two. A
			// change that skips past 2 never shows the prompt.
			if (heroes.GetTotalPurchasedHeroes() != 2) {
				return;
			}

			Heroes.onHeroesChanged.RemoveListener(OnHeroesChanged);
			go.SetActive(true);

		}

		void OnBuyMultipleChanged () {
			
			// Removing the heroes listener here means that changing buy-multiple before owning two
			// heroes also cancels the prompt's later appearance.
			Heroes.onHeroesChanged.RemoveListener(OnHeroesChanged);
			UIButtonBuyMultiple.onBuyMultipleChanged.RemoveListener(OnBuyMultipleChanged);
			go.GetComponent<Animator>().SetTrigger("Disappear");

		}

	}

	/// <summary>
	/// Runs only if no hero was purchased at setup. It appears when exactly one hero is owned, and
	/// any change to idle mode dismisses it.
	/// </summary>
	class TutorialIdleMode {

		GameObject go;
		Heroes heroes;
		ClickerPistol clickerPistol;

		public TutorialIdleMode (GameObject target, Heroes heroes, ClickerPistol clickerPistol) {

			go = target;
			this.heroes = heroes;
			this.clickerPistol = clickerPistol;

			if (heroes.GetTotalPurchasedHeroes() != 0) {
				return;
			}

			Heroes.onHeroesChanged.AddListener(OnHeroesChanged);
			clickerPistol.onIdleModeChanged.AddListener(OnIdleModeChanged);

		}

		void OnHeroesChanged () {

			AppearTest();

		}

		void AppearTest () {

			if (heroes.GetTotalPurchasedHeroes() != 1) {
				return;
			}

			Heroes.onHeroesChanged.RemoveListener(OnHeroesChanged);
			go.SetActive(true);

		}

		void OnIdleModeChanged () {

			// As with buy-multiple, an early idle-mode change cancels the prompt before it ever
			// appears.
			Heroes.onHeroesChanged.RemoveListener(OnHeroesChanged);
			clickerPistol.onIdleModeChanged.RemoveListener(OnIdleModeChanged);
			go.GetComponent<Animator>().SetTrigger("Disappear");

		}

	}

}

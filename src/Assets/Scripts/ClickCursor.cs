/*
 * A ClickerWeapon that also manages the operating-system cursor: the hardware cursor is hidden
 * while the CustomCrosshair setting is on. That choice is re-applied whenever the pistol, launcher
 * or cannon changes idle mode or shows or hides, when the setting flips, and after each left
 * click. The weapon events are relayed through this object's own events, so listeners can
 * subscribe here alone. Its shots raycast only through layer 11 and react only to colliders named
 * RainbowBall.
 */
using UnityEngine;

public class ClickCursor : ClickerWeapon
{
	public ClickerPistol clickerPistol;
	public ClickLauncher clickLauncher;
	public ClickCannon clickCannon;

	// Parameters
	float maxDist = 100;

	private int hitboxMask = 1 << 11;

	protected override string WeaponName() { return "Cursor"; }
	protected override HeroWeapons.WeaponType TargetWeaponType() { return HeroWeapons.WeaponType.Pistol; }
	protected override WeaponAugment.WeaponAugmentType IdleSpeedWeaponAugment() { return WeaponAugment.WeaponAugmentType.Unknown; }
	protected override WeaponAugment.WeaponAugmentType AutoFireWeaponAugment() { return WeaponAugment.WeaponAugmentType.Unknown; }

	protected override void Awake()
	{
		base.Awake();

		// Listen for cursor idle status for each click weapon type
		clickerPistol.onIdleModeChanged.AddListener(this.OnClickWeaponIdleModeChanged);
		clickLauncher.onIdleModeChanged.AddListener(this.OnClickWeaponIdleModeChanged);
		clickCannon.onIdleModeChanged.AddListener(this.OnClickWeaponIdleModeChanged);

		// Cursor idle update to cursor visual
		clickerPistol.onWeaponShowHide.AddListener(this.OnClickWeaponShowHide);
		clickLauncher.onWeaponShowHide.AddListener(this.OnClickWeaponShowHide);
		clickCannon.onWeaponShowHide.AddListener(this.OnClickWeaponShowHide);

		// Listen for settings toggle (hardware cursor on/off)
		Settings.onToggleChanged.AddListener(OnSettingsToggleChanged);
	}

	void OnClickWeaponIdleModeChanged()
	{
		// Update cursor status
		RefreshHardwareCursor();

		// Relay the event
		onIdleModeChanged.Invoke();
	}
	void OnClickWeaponShowHide()
	{
		// Update cursor status
		RefreshHardwareCursor();

		// Relay the event
		onWeaponShowHide.Invoke();
	}
	void OnSettingsToggleChanged(Settings.Setting_Toggle settingToggle, bool isEnabled)
	{
		if (settingToggle == Settings.Setting_Toggle.CustomCrosshair)
			RefreshHardwareCursor();
	}


	void LateUpdate()
	{
		// Reset cursor status
		if (Input.GetMouseButtonDown(0))
			RefreshHardwareCursor();
	}

	void RefreshHardwareCursor()
	{
		Cursor.visible = !Settings.GetToggleValue(Settings.Setting_Toggle.CustomCrosshair);
	}

	protected override void Shoot()
	{
		// Handle all clicker weapon logic
		base.Shoot();

		// Do raycast from camera to screen position
		Ray ray = Camera.main.ScreenPointToRay(crosshairPosition);
		// RaycastAll returns every collider along the ray within maxDist, not just the nearest, so
		// each one on layer 11 is processed.
		RaycastHit[] hits = Physics.RaycastAll(ray, maxDist, hitboxMask);
		foreach (RaycastHit hit in hits)
		{
			ProcessHit(hit);
		}
	}

	void ProcessHit(RaycastHit hit)
	{
		// Only an object named RainbowBall reacts, and its RainbowBall component sits on the
		// collider's parent, not on the collider itself.
		if (hit.collider.gameObject.name == "RainbowBall")
			hit.collider.transform.parent.GetComponent<RainbowBall>().OnRainbowBallClicked();
	}

	public bool ShouldShowArrowCursor()
	{
		// True only when every weapon is idle or inactive; a locked launcher or cannon counts as
		// idle, while the pistol has no lock check.
		return
			((clickerPistol.isIdle || !clickerPistol.weaponIsActive) && 
			(!clickLauncher.isUnlocked || clickLauncher.isIdle || !clickLauncher.weaponIsActive) &&
			(!clickCannon.isUnlocked || clickCannon.isIdle || !clickCannon.weaponIsActive));
	}
}

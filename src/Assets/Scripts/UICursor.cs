/*
 * Places a UI cursor at the weapon's crosshair every LateUpdate and decides whether it is visible.
 * Visibility is recomputed on weapon unlock, idle-mode change and show/hide, and when the
 * CustomCrosshair setting changes. An overlay cursor shows for manual aiming with the custom
 * crosshair on, while a non-overlay cursor shows only while the weapon is idle. Each shot plays an
 * optional scale tween.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UICursor : MonoBehaviour
{
    public ClickerWeapon              clickerWeapon;
    public bool                       isOverlayCursor;
    public bool                       showOnMobile           = true;
    public TweenScale                 tweenScale;
    RectTransform                     rectT;

    void Awake()
    {
        rectT = GetComponent<RectTransform>();
    }

    void Start()
    {
        clickerWeapon.onWeaponUnlocked.AddListener(OnWeaponUnlocked);
        clickerWeapon.onShoot.AddListener(OnShoot);
        clickerWeapon.onIdleModeChanged.AddListener(OnWeaponIdleModeChanged);
        clickerWeapon.onWeaponShowHide.AddListener(OnWeaponShowHide);
        Settings.onToggleChanged.AddListener(OnSettingsToggleChanged);
        RefreshVisible();
    }

    void OnWeaponUnlocked()
    {
        RefreshVisible();
    }

    void OnWeaponIdleModeChanged()
    {
        RefreshVisible();
    }

    void OnWeaponShowHide()
    {
        RefreshVisible();
    }

    void OnShoot()
    {
        // The shoot listener stays registered while the cursor is hidden, hence the activeSelf
        // check.
        if(!gameObject.activeSelf)
        {
            return;
        }
        if(tweenScale != null)
        {
            tweenScale.Play();
        }
    }

    void OnSettingsToggleChanged(Settings.Setting_Toggle settingToggle, bool isEnabled)
    {
        if(settingToggle == Settings.Setting_Toggle.CustomCrosshair)
        {
            RefreshVisible();
        }
    }

    void RefreshVisible()
    {
        // No platform check is made here, so showOnMobile set to false hides the cursor on every
        // platform.
        if(!showOnMobile)
        {
            gameObject.SetActive(false);
            return;
        }

        if(isOverlayCursor)
        {
            // A ClickCursor weapon decides visibility through ShouldShowArrowCursor instead of the
            // unlock, idle and active checks.
            if(clickerWeapon is ClickCursor)
            {
                gameObject.SetActive((clickerWeapon as ClickCursor).ShouldShowArrowCursor()
                                     && Settings.GetToggleValue(Settings.Setting_Toggle.CustomCrosshair));
            }
            else
            {
                gameObject.SetActive(clickerWeapon.isUnlocked
                                     && !clickerWeapon.isIdle
                                     && clickerWeapon.weaponIsActive
                                     && Settings.GetToggleValue(Settings.Setting_Toggle.CustomCrosshair));
            }
        }
        else
        {
            gameObject.SetActive(clickerWeapon.isUnlocked
                                 && clickerWeapon.isIdle
                                 && clickerWeapon.weaponIsActive);
        }

    }

    void LateUpdate()
    {
        // LateUpdate runs after every Update, so this picks up crosshair movement from the same
        // frame.
        rectT.anchoredPosition = clickerWeapon.GetCrosshairPosition();
    }
}

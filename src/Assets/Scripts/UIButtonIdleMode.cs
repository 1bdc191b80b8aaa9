/*
 * Button and hotkey that cycle the click weapon through manual aim, auto aim and disabled. Each
 * step swaps the symbol, and the button hue changes to the "on" colour only in auto aim. The
 * button stays hidden until the weapon is unlocked and enough heroes are bought. It listens for
 * unlock and hero-change events and drops each listener once its condition holds. Awake converts
 * the colours to HSB before Start's RefreshColor reads them.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonIdleMode : MonoBehaviour
{
    public Heroes             heroes;
    public Color              buttonOffColor;
    public Color              buttonOnColor;
    public ClickerWeapon      clickWeapon;
    public KeyCode            toggleKeyCode;
    public GameObject         symbolCrosshairGO;
    public GameObject         symbolDisabledGO;
    
	HSBColor    buttonOffHSBColor;
	HSBColor    buttonOnHSBColor;
    public int  heroesRequired = 1;
    Button      button;
    WeaponMode  weaponMode;

    void Awake()
    {
        button = GetComponent<Button>();
        
        button.onClick.AddListener(OnClickButton);
        
        buttonOffHSBColor   = new HSBColor(buttonOffColor);
        buttonOnHSBColor    = new HSBColor(buttonOnColor);

        clickWeapon.onWeaponUnlocked.AddListener(OnWeaponUnlocked);

        Heroes.onHeroesChanged.AddListener(OnHeroesChanged);
    }

    void Start()
    {
        // Start can only restore manual or auto aim from isIdle; Disabled is never chosen on
        // start.
        weaponMode  = (clickWeapon.isIdle) 
                    ? WeaponMode.AutoAim
                    : WeaponMode.ManualAim;

        RefreshColor();
        RefreshButtonVisibility();
    }

    void Update()
    {
        if(Input.GetKeyDown(toggleKeyCode))
        {
            OnClickButton();
        }
    }

	void OnClickButton()
    {
        // Advances modulo Total, so ManualAim (0) goes to AutoAim (1), then to Disabled (2), then
        // wraps back to 0.
        weaponMode = (WeaponMode)(((int)weaponMode + 1) % (int)WeaponMode.Total);

        switch(weaponMode)
        {
            case WeaponMode.ManualAim:
                symbolCrosshairGO.SetActive(true);
                symbolDisabledGO.SetActive(false);

                // ManualAim follows Disabled in the cycle, so the weapon hidden there is shown
                // again.
                clickWeapon.isIdle = false;
                clickWeapon.Show();
                break;

            case WeaponMode.AutoAim:
                symbolCrosshairGO.SetActive(true);
                symbolDisabledGO.SetActive(false);

                clickWeapon.isIdle = true;
                break;

            case WeaponMode.Disabled:
                symbolCrosshairGO.SetActive(false);
                symbolDisabledGO.SetActive(true);

                clickWeapon.isIdle = false;
                clickWeapon.Hide();
                break;
        }
        RefreshColor();
	}

    void OnHeroesChanged()
    {
        RefreshButtonVisibility();
    }

    void RefreshColor()
    {
        ColorBlock cb       = button.colors;
        HSBColor hsbColor   = new HSBColor(button.colors.normalColor);

        // Only the hue is replaced, so each state colour in the ColorBlock keeps its own
        // saturation and brightness.
        hsbColor.h  = (isIdle) ? buttonOnHSBColor.h : buttonOffHSBColor.h;

        cb.normalColor      = hsbColor.ToColor();
        hsbColor            = new HSBColor(button.colors.highlightedColor);
        hsbColor.h          = (isIdle) ? buttonOnHSBColor.h : buttonOffHSBColor.h;
        cb.highlightedColor = hsbColor.ToColor();
        hsbColor            = new HSBColor(button.colors.pressedColor);
        hsbColor.h          = (isIdle) ? buttonOnHSBColor.h : buttonOffHSBColor.h;
        cb.pressedColor     = hsbColor.ToColor();
        button.colors       = cb;
    }

    void OnWeaponUnlocked()
    {
        RefreshButtonVisibility();
    }

    void RefreshButtonVisibility()
    {
        bool enoughHeroes = (heroes.GetTotalPurchasedHeroes() >= heroesRequired);
        bool unlocked = clickWeapon.isUnlocked;

        // A deactivated GameObject gets no Update calls, so the hotkey works only while the button
        // is visible.
        gameObject.SetActive(unlocked && enoughHeroes);

        // Each listener is removed once its condition is met, so later events stop re-checking it.
        if(unlocked)
        {
            clickWeapon.onWeaponUnlocked.RemoveListener(OnWeaponUnlocked);
        }

        if(enoughHeroes)
        {
            Heroes.onHeroesChanged.RemoveListener(OnHeroesChanged);
        }
    }

    private enum WeaponMode
    {
        ManualAim,
        AutoAim,
        Disabled,
        Total
    }

    /// <summary>
    /// True only when the weapon is idle and the mode is AutoAim; this picks the on or off hue.
    /// </summary>
    bool isIdle
    {
        get { return clickWeapon.isIdle && weaponMode == WeaponMode.AutoAim; }
    }
}

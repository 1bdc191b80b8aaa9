/*
 * Abstract base for a player weapon that moves an on-screen crosshair, turns a gun pivot toward it
 * and fires. Each Update aims in one of two ways: in idle mode it eases toward the screen point of
 * the last enemy reported to OnTargetChanged, and otherwise it follows the first touch or a mouse
 * press. It then shoots on a new tap, on a timer while the AutomaticFire ability is active, and at
 * the auto-fire augment's rate. Subclasses supply the name used as the PlayerPrefs key for idle
 * state and the weapon and augment types. Start reads the augment that Awake fetches, so Awake
 * must run first.
 */
using UnityEngine;
using UnityEngine.Events;

public abstract class ClickerWeapon : MonoBehaviour
{
    public UnityEvent onIdleModeChanged = new UnityEvent();
    public UnityEvent onWeaponUnlocked = new UnityEvent();
    public UnityEvent onWeaponShowHide = new UnityEvent();
    public UnityEvent onShoot = new UnityEvent();

    public Heroes heroes;
    public Transform gunPivot;
    public Transform verticalT;
    public AnimationCurve verticalCurve;
    public Animator animator;
    public AudioClip appearAudioClip;

    private bool _isIdle;
    private bool _weaponIsActive = true;
    /// <summary>
    /// Subclasses can write this field directly, which skips the z flattening done by the property
    /// setter.
    /// </summary>
    protected Vector3 _crosshairPosition = Vector3.zero;
    protected Vector3 autoAimTargetPosition;
    protected float nextFireTime;

    // Used to auto adjust our auto targeting speed to the resolution we're at
    private float autoTargetSpeed = 200.0f;
    /// <summary>
    /// Stays 1 until the first OnTargetChanged for this weapon type, which sets it to screen width
    /// over 1000 (a 2000-pixel-wide screen gives 2).
    /// </summary>
    private float resolutionScale = 1.0f;
    /// <summary>
    /// Starts at zero, so until the first tap UpdateVerticalPosition treats the tap as being at the
    /// bottom of the screen.
    /// </summary>
    private Vector3 lastTapPos = Vector3.zero;

    private WeaponAugment idleSpeedWeaponAugment;
    private WeaponAugment autoFireWeaponAugment;
    /// <summary>
    /// Time.time after which the auto-fire augment fires its next shot.
    /// </summary>
    private float nextWeaponAugmentFireTime;

    protected abstract string WeaponName();
    protected abstract HeroWeapons.WeaponType TargetWeaponType();
    protected abstract WeaponAugment.WeaponAugmentType IdleSpeedWeaponAugment();
    protected abstract WeaponAugment.WeaponAugmentType AutoFireWeaponAugment();
    
    public bool isUnlocked
    {
        get;
        protected set;
    }

    /// <summary>
    /// Appear calls this, so every Show marks the weapon unlocked and raises onWeaponUnlocked
    /// again.
    /// </summary>
    protected void UnlockWeapon()
    {
        isUnlocked = true;
        onWeaponUnlocked.Invoke();
    }

    protected Vector3 crosshairPosition
    {
        get { return _crosshairPosition; }
        set
        {
            if (value == _crosshairPosition)
                return;
            _crosshairPosition = value;
            // z is zeroed after the assignment so the crosshair always stays a flat screen-space
            // point.
            _crosshairPosition.z = 0;
        }
    }

    public Vector3 GetCrosshairPosition()
    {
        return crosshairPosition;
    }

    public bool isIdle
    {
        get { return _isIdle; }
        set
        {
            // Idle mode can't be turned on while no heroes are purchased, and the forced false
            // value is what gets saved.
            if(value && heroes.GetTotalPurchasedHeroes() == 0)
            {
                value = false;
            }
            _isIdle = value;
            // Save idle state as we might want to revisit this weapon later
            PlayerPrefs.SetInt(WeaponName() + "_Idle", _isIdle ? 1 : 0);
            onIdleModeChanged.Invoke();
        }
    }

    public bool weaponIsActive
    {
        get { return _weaponIsActive; }
    }

    protected virtual void Awake()
    {
        // A player can revisit a weapon so we need to remember its idle state
        isIdle = PlayerPrefs.GetInt(WeaponName() + "_Idle", 0) == 1;
        // Integer division centres the crosshair on a whole pixel, for example a width of 1125
        // gives x = 562.
        crosshairPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        autoAimTargetPosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);

        idleSpeedWeaponAugment = WeaponAugments.GetWeaponAugment(IdleSpeedWeaponAugment());
        autoFireWeaponAugment = WeaponAugments.GetWeaponAugment(AutoFireWeaponAugment());
        // Changing the augment resets the augment timer so its next shot comes on the next frame
        // rather than after the old interval.
        autoFireWeaponAugment.onWeaponAugmentChanged.AddListener(OnAutoFireWeaponAugmentChanged);
    }

    protected virtual void Start()
    {
        // The augment value is treated as shots per minute, so a value of 30 gives a 2 second wait
        // before the first augment shot.
        nextWeaponAugmentFireTime = Time.time + (60.0f / (float)autoFireWeaponAugment.GetModValue());
    }

    /// <summary>
    /// A touch moves the aim on every frame it is held, while the mouse moves it only on the frame
    /// the button goes down.
    /// </summary>
    protected void UpdateAimManual()
    {
        // Weapon Aiming
        if(Input.touchCount > 0)
        {
            crosshairPosition = Input.GetTouch(0).position;
        }
        else if(Input.GetMouseButtonDown(0))
        {
            crosshairPosition = Input.mousePosition;
        }
    }

    protected void UpdateAimAuto()
    {
        // Pixels moved this frame: at 60 fps, 0.0167 * 200 * 1.0 is about 3.3 pixels.
        float units = Time.deltaTime * autoTargetSpeed * resolutionScale;
        if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.AutomaticFire))
        {
            // The idle-speed augment only speeds up auto aim while AutomaticFire is active.
            units *= (float)idleSpeedWeaponAugment.GetModValue();
        }
        // MoveTowards never overshoots, so the crosshair settles exactly on the target.
        crosshairPosition = Vector3.MoveTowards(crosshairPosition, autoAimTargetPosition, units);
    }

    protected void OnTargetChanged(HeroWeapons.WeaponType weaponType, BoxEnemy boxEnemy)
    {
        if (weaponType == TargetWeaponType())
        {
            // The screen position is taken once for each event, so if the enemy moves, the aim
            // still heads for where it was until the next event.
            autoAimTargetPosition = Camera.main.WorldToScreenPoint(boxEnemy.transform.position);

            // Original auto target speed was targetted towards an 8 inch iPad, which is a 1000x1000
            // Grab resolution width as a float so we can use the ratio of screen width over the worst case scenario in our calculations
            resolutionScale = Screen.width / 1000.0f;
        }
    }

    protected virtual void Update()
    {
        bool tapThisFrame = false;

        if (isIdle)
        {
            UpdateAimAuto();
        }
        else
        {
            UpdateAimManual();
        }

        // A touch takes priority over the mouse, and only its Began phase counts as a tap, so
        // holding a finger fires once.
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                tapThisFrame = true;
            }
        }
        else if (Input.GetMouseButtonDown(0))
        {
            tapThisFrame = true;
        }

        if (gunPivot != null)
        {
            Ray ray = Camera.main.ScreenPointToRay(crosshairPosition);
            // The ray is extended 100 units so the pivot faces a distant point under the
            // crosshair.
            gunPivot.LookAt(ray.origin + ray.direction * 100);
        }

        // Shooting
        if (tapThisFrame)
        {
            Shoot();
        }

        // Rapid Fire ability
        if (ActiveAbilities.IsAbilityActive(ActiveAbilities.AbilityType.AutomaticFire))
        {
            // Artifacts supplies the delay between automatic shots, and these shots are separate
            // from the tap shot in the same frame.
            if (nextFireTime <= Time.time)
            {
                nextFireTime = Time.time + Artifacts.GetRapidFireDelay();
                Shoot();
            }
        }

        // Weapon Augment
        UpdateWeaponAugmentAutoFire();

        // Update Vertical URP position (for the iPhone cutout)
        UpdateVerticalPosition();
    }

    void OnAutoFireWeaponAugmentChanged()
    {
        // With the strict < check in UpdateWeaponAugmentAutoFire, this makes the next augment shot
        // fire on the first later frame.
        nextWeaponAugmentFireTime = Time.time;
    }

    void UpdateWeaponAugmentAutoFire()
    {
        // Level 0 means the augment isn't owned, so it never fires.
        if(autoFireWeaponAugment.GetLevel() == 0)
        {
            return;
        }

        if(nextWeaponAugmentFireTime < Time.time)
        {
            Shoot();
            nextWeaponAugmentFireTime = Time.time + (60.0f / (float)autoFireWeaponAugment.GetModValue());
        }
    }

    void UpdateVerticalPosition()
    {
        if(verticalT == null)
        {
            return;
        }

        // Update the tap position
        if (Input.touchCount > 0)
        {
            lastTapPos = Input.GetTouch(0).position;
        }
        else if (Input.GetMouseButtonDown(0))
        {
            lastTapPos = Input.mousePosition;
        }

        // A tap at the bottom of the screen gives 1 and one at the top gives 0. The curve value is
        // negated to move verticalT down.
        float heightPercent = 1.0f - (lastTapPos.y / Screen.height);
        verticalT.localPosition = new Vector3(0, -verticalCurve.Evaluate(heightPercent), 0);
    }

    protected virtual void Shoot()
    {
        onShoot.Invoke();
    }

    public void Show()
    {
        StartCoroutine(Appear());
    }

    protected virtual System.Collections.IEnumerator Appear()
    {
        // The weapon is marked unlocked straight away, but it only counts as active after the 0.05
        // second delay.
        UnlockWeapon();

        animator.gameObject.SetActive(true);
        animator.SetTrigger("Appear");

        yield return new WaitForSeconds(0.05f);

        OneShotAudio.Play(appearAudioClip, transform.position, 1, OneShotAudio.AudioQueue.Pickups);

        _weaponIsActive = true;
        onWeaponShowHide.Invoke();
    }

    public void Hide()
    {
        // Unlike Appear, hiding takes effect at once with no delay or sound.
        animator.SetTrigger("Disappear");
        _weaponIsActive = false;
        onWeaponShowHide.Invoke();
    }
}

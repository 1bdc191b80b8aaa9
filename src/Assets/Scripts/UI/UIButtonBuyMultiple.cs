/*
 * Cycles the hero buy mode through x1, until upgrade, until promotion and max on each click or Z
 * key press. It saves the mode in PlayerPrefs and raises a static event so other scripts can
 * react. GetBuyMode reads the mode through a static reference to the instance, which Awake sets
 * along with the event.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

/// <summary>
/// Controls button to switch which buy mode is used.
/// </summary>
public class UIButtonBuyMultiple : MonoBehaviour, IPointerClickHandler
{

    public enum BuyMode
    {
        Single,
        Upgrade,
        Promotion,
        Max,

        /// <summary>
        /// Total counts the modes above it and is used only to wrap the cycle.
        /// </summary>
        Total
    }
    BuyMode buyMode;

    public Text textLabel;
    public Text textHint;
    public Heroes heroes;

    /// <summary>
    /// Both arrays are indexed by BuyMode, so they must hold one entry per mode in enum order.
    /// </summary>
    static string[] LABELS = new string[] { "x1", "xU", "xP", "Max" };
    static string[] HINTS = new string[] { "Buy One", "Until Upgrade", "Until Promotion", "Buy Max" };
    public class BuyMultipleEvent : UnityEvent
    { }
    public static BuyMultipleEvent onBuyMultipleChanged = null;
    static UIButtonBuyMultiple instance;


    void Awake ()
    {
        instance = this;
        buyMode = (BuyMode)PlayerPrefs.GetInt("BuyMode", (int)BuyMode.Single);
        // The event is created in Awake, so listeners added from Start onward find it non-null.
        onBuyMultipleChanged = new BuyMultipleEvent();
    }


    void Start()
    {
        Refresh();
    }


    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Z))
        {
            // eventData is never read, so null is passed for the hotkey.
            OnPointerClick(null);
        }
    }


    public static BuyMode GetBuyMode()
    {
        return instance.buyMode;
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // Wraps after the last mode: Max is 3, 3 + 1 = 4, and 4 % 4 = 0, which is Single.
        buyMode = (BuyMode)(((int)buyMode + 1) % (int)BuyMode.Total);
        PlayerPrefs.SetInt("BuyMode", (int)buyMode);
        Refresh();
        onBuyMultipleChanged.Invoke();
    }


    void Refresh()
    {
        textLabel.text = LABELS[(int)buyMode];
        textHint.text = HINTS[(int)buyMode];
    }
}

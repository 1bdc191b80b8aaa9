/*
 * A button that calls ActiveAbilities.ActivateAll, visible only when at least two abilities are
 * purchased and re-checked on each ability change.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Button to activate all active abilities
/// </summary>
public class UIButtonActivateAll : MonoBehaviour
{
    public Text textCaption;
    public ActiveAbilities activeAbilities;
    
	void Start ()
    {
        Button button = GetComponent<Button>();
        button.onClick.AddListener(OnClickActivateAll);
        textCaption.text = "Activate\nAll";
        activeAbilities.onAbilityChanged.AddListener(OnAbilityChanged);
        RefreshButtonVisibility();
    }

    void OnAbilityChanged()
    {
        RefreshButtonVisibility();
    }


    void RefreshButtonVisibility()
    {
        // The listener added in Start stays attached while the object is inactive, so the button
        // can reappear after a second purchase.
        gameObject.SetActive(ActiveAbilities.GetPurchasedAbilityTotal() >= 2);
    }


    void OnClickActivateAll()
    {
        ActiveAbilities.ActivateAll();
    }
}

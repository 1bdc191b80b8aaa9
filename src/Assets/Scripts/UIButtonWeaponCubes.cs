/*
 * Weapon cube button showing the banked cube count and the spawn wave taken from the
 * WeaponCubeStartWave augment. Both values refresh whenever the bank raises its change event. A
 * click opens the weapon augments pop-up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIButtonWeaponCubes : MonoBehaviour
{
    public Text textWeaponCubesAvailable;
    public Text textWeaponCubesSpawnWave;

    string weaponCubeSpawnWaveTemplate;

    WeaponAugment weaponCubeStartWaveAugment;

    void Start()
    {
        // The label's authored text is kept as the format template for the wave, so it must be
        // read before the first Refresh overwrites it.
        weaponCubeSpawnWaveTemplate = textWeaponCubesSpawnWave.text;

        weaponCubeStartWaveAugment = WeaponAugments.GetWeaponAugment(WeaponAugment.WeaponAugmentType.WeaponCubeStartWave);

        Refresh();

        Button button = GetComponent<Button>();

        button.onClick.AddListener(OnClickWeaponCubesButton);

        WeaponCubeBank.onWeaponCubesChanged.AddListener(OnWeaponCubesChanged);
    }

    void OnWeaponCubesChanged()
    {
        Refresh();
    }

    void Refresh()
    {
        textWeaponCubesAvailable.text = ClickerUtils.FormatULong(WeaponCubeBank.GetTotalWeaponCubes());
        textWeaponCubesSpawnWave.text = string.Format(weaponCubeSpawnWaveTemplate, ((int)weaponCubeStartWaveAugment.GetModValue()).ToString("#,##0"));
    }

    void OnClickWeaponCubesButton()
    {
        UIPopUpWeaponAugments.ShowPopUp();
    }
}

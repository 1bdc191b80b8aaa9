/*
 * Turns on the first N progress objects, where N is a hero's gold-overpowered level, and refreshes
 * on that hero's change event. SetHero must run before any refresh because Refresh reads hero.
 */
using UnityEngine;

public class UIGoldOverpowered : MonoBehaviour
{
    Hero                    hero;
    public GameObject[]     progressGOs;

    public void SetHero(Hero hero)
    {
        this.hero   = hero;
        hero.onGoldOverpoweredChanged.AddListener(OnGoldOverpoweredChanged);

        Refresh();
    }

	void OnGoldOverpoweredChanged()
    {
        Refresh();
    }

    private void Refresh()
    {
        var goldOverpowered = hero.GetGoldOverpoweredLevel();

        for(int i = 0; i < progressGOs.Length; ++i)
        {
            progressGOs[i].SetActive(i < goldOverpowered);
        }
    }
}

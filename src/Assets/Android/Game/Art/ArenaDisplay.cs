/*
 * Every frame, shows either the boss timer to one decimal or the enemies remaining, swapping
 * panels by whether this is a boss arena.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArenaDisplay : MonoBehaviour
{
	public GameObject remainingGO;
	public GameObject bossGO;

	public Text textRemainingValue;
	public Text TextBossValue;

	public Image imageInfinity;

	void Update()
	{
		Refresh();
	}

	void Refresh()
	{
		if (Arena.IsBossArena())
		{
			remainingGO.SetActive(false);
			bossGO.SetActive(true);

			TextBossValue.text = Arena.GetBossTimeRemaining().ToString("0.0");
		}
		else
		{
			remainingGO.SetActive(true);
			bossGO.SetActive(false);

			textRemainingValue.text = Arena.GetEnemiesRemaining().ToString();
			// The count appears only on the highest wave; otherwise the infinity icon replaces it.
			textRemainingValue.enabled = Arena.IsOnHighestWave();
			imageInfinity.enabled = !Arena.IsOnHighestWave();
		}
	}
}

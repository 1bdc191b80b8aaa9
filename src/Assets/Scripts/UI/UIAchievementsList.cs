/*
 * Fills a list with one UIAchievement tile per achievement by cloning a template next to it. It
 * also keeps a percentage and a scrollbar showing how many achievements are unlocked. Every
 * achievement's unlock event triggers a full recount.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Populates UIAchievementsPanel
/// </summary>
public class UIAchievementsList : MonoBehaviour {

    public Achievements achievements;
    public GameObject achievementTemplate;
    public Scrollbar progressScrollbar;
    public Text textProgress;

	void Start ()
    {
        // The template is activated so the clones start active, then hidden again after the loop.
        achievementTemplate.SetActive(true);

		foreach (Achievements.Achievement achievement in achievements.GetAchievements())
        {
            GameObject go = GameObject.Instantiate(achievementTemplate);
            go.transform.SetParent(achievementTemplate.transform.parent, false);
            go.GetComponent<UIAchievement>().SetAchievement(achievement);

            achievement.onAchievementUnlocked.AddListener(OnAchievementUnlocked);
        }

        achievementTemplate.SetActive(false);
        // Null is passed because the handler ignores its argument and only recounts, which gives
        // the starting figure.
        OnAchievementUnlocked(null);
    }


    void OnAchievementUnlocked(Achievements.Achievement unlockedAchievement)
    {
        int numUnlocked = 0;
        foreach (Achievements.Achievement achievement in achievements.GetAchievements())
        {
            if (achievement.HasAchievement())
            {
                numUnlocked++;
            }
        }

        // Seven of twenty unlocked gives 0.35, shown as "35%" and as a scrollbar size of 0.35; the
        // "0" format rounds to the nearest whole number.
        float progress = (float)numUnlocked / (float)achievements.GetAchievements().Length;
        textProgress.text = (progress * 100f).ToString("0") + "%";
        progressScrollbar.size = progress;
    }
}

/*
 * Shows one achievement as a tile with an icon, name, description, progress text and an Animator
 * in a Locked or Unlocked state. SetAchievement must run first: it fills the texts and subscribes
 * to the achievement's unlock event, and OnEnable re-checks the state each time the tile
 * reappears. A static field shared by every tile holds the one hint object that is open. Clicking
 * a tile opens its hint and closes the previous one, clicking the same tile again closes it, and a
 * new touch closes whichever hint is open.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIAchievement : MonoBehaviour, IPointerClickHandler
{
    public Image symbol;
    public Text textName;
    public Text textDescription;
    public Text textProgress;
    public GameObject hintGO;

    Achievements.Achievement achievement;
    Animator animator;
    static GameObject activeHintGO = null;


    public void SetAchievement(Achievements.Achievement achievement)
    {
        this.achievement = achievement;
        symbol.sprite = achievement.sprite;
        textName.text = achievement.name;

        int lastLineBreak = achievement.description.LastIndexOf("\n");
        // Replaces the last line break with a closing tag plus the break, so together with the
        // opening tag below, everything before the last line is white. "Kill 10 bosses\nReward"
        // becomes "<color=#fff>Kill 10 bosses</color>\nReward".
        string desc = achievement.description.Remove(lastLineBreak, 1).Insert(lastLineBreak, "</color>\n");
        textDescription.text = "<color=#fff>" + desc;

        // This is a placeholder until RefreshProgressText fills it when a hint opens.
        textProgress.text = "0 / 0";

        animator = GetComponent<Animator>();
        animator.SetTrigger( achievement.HasAchievement() ? "Unlocked" : "Locked" );

        achievement.onAchievementUnlocked.AddListener(OnAchievementUnlocked);
    }


    void OnEnable()
    {
        // OnEnable can run before SetAchievement has assigned anything, so it waits until there is
        // data.
        if (achievement == null)
            return;

        // Any open hint is closed when a tile is re-enabled.
        if (activeHintGO != null)
        {
            activeHintGO.SetActive(false);
            activeHintGO = null;
        }

        animator.SetTrigger(achievement.HasAchievement() ? "Unlocked" : "Locked");
    }


    void OnAchievementUnlocked(Achievements.Achievement achievement)
    {
        animator.SetTrigger("Unlocked");
    }


    public void RefreshProgressText()
    {
        // An unlocked achievement keeps whatever progress text it already had.
        if (achievement.HasAchievement())
            return;

        textProgress.text = string.Format("{0} / {1}", ClickerUtils.FormatValue( achievement.GetStatProgress() ), ClickerUtils.FormatValue(achievement.GetStatMax()));
    }


    /// <summary>
    /// Manually handle touches, clicking and hovering isnt working on mobile for some reason.
    /// </summary>
	void Update()
    {
        foreach (Touch touch in Input.touches)
        {
            // Only the first touch that began this frame is handled, and it only closes the open
            // hint; hints are opened through OnPointerClick.
            if (touch.phase == TouchPhase.Began)
            {
                // Hide previous hint before showing new one
                if (activeHintGO != null)
                {
                    activeHintGO.SetActive(false);

                    // If touch while hint is active, do nothing.
                    if (activeHintGO == hintGO)
                    {
                        activeHintGO = null;
                        break;
                    }
                }

                break;
            }
        }
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        // Hide previous hint before showing new one
        if (activeHintGO != null)
        {
            activeHintGO.SetActive(false);

            // If mouse click while hint is active, do nothing.
            if (activeHintGO == hintGO)
            {
                activeHintGO = null;
                return;
            }
        }

        // Show new hint
        activeHintGO = hintGO;
        activeHintGO.SetActive(true);
        // Progress is recomputed each time the hint opens rather than tracked continuously.
        RefreshProgressText();
    }


    public void OnPointerEnter(PointerEventData eventData)
    {
        hintGO.SetActive(true);
        RefreshProgressText();
    }


    public void OnPointerExit(PointerEventData eventData)
    {
        hintGO.SetActive(false);
    }
}

/*
 * Builds a rich-text stats list from several static game systems, followed by the entries of a
 * Stats object. The list is rebuilt at start and then every five seconds while its canvas is
 * enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIStats : MonoBehaviour
{
    public Stats stats;
    public Text textStatsList;

    private Canvas canvas;

    void Awake ()
    {
        canvas = GetComponent<Canvas> ();
    }

    void Start ()
    {
        // The string must match the RefreshTimer method name for the repeating call to reach it.
        InvokeRepeating ("RefreshTimer", 0.0f, 5.0f);
        Refresh ();
    }

    void RefreshTimer ()
    {
        // A hidden canvas skips the rebuild; Start still refreshes once regardless of visibility.
        if (!canvas.enabled) {
            return;
        }
        Refresh ();
    }

    void Refresh ()
    {
        // Each line wraps only the value in a white color tag, so the label keeps the text's own
        // color. Critical chance is a fraction shown as a percentage: 0.05 becomes 5.00%.
        string statString = string.Empty;

        // additional stats
        statString += string.Format ("{0}: <color=#fff>{1}%</color>", "Critical Strike Chance", (Skills.GetCriticalChance () * 100.0f).ToString ("0.00"));
        statString += string.Format ("\n{0}: <color=#fff>{1}x</color>", "Critical Strike Multiplier", Skills.GetCriticalMultiplier ().ToString ("0.00"));
        statString += string.Format ("\n{0}: <color=#fff>+{1}</color>", "Achievements Bullet Damage", ClickerUtils.FormatValue (Achievements.GetAdditionalClickDamage ()));
        statString += string.Format ("\n{0}: <color=#fff>{1}x</color>", "Achievements DPS Multiplier", Achievements.GetDPSMultiplier ().ToString ("0.00"));
        statString += string.Format ("\n{0}: <color=#fff>{1}x</color>", "United Front DPS Multiplier", Heroes.GetUnitedFrontMultiplier ().ToString ("0.00"));
        statString += string.Format ("\n{0}: <color=#fff>{1}x</color>", "Team Gold Find Multiplier", Heroes.GetGoldFindMultiplier ().ToString ("0.00"));
        // This line ends with a newline, and each Stats entry below also starts with one, so a
        // blank line separates the two groups.
        statString += string.Format ("\n{0}: <color=#fff>{1} ({2}x DPS)</color>\n", "Current Dimension Shifts", ActiveAbilities.GetDimensionShifts (), ActiveAbilities.GetDimensionShiftMultiplier ().ToString ("0.00"));

        // stats
        foreach (Stats.Stat stat in stats.GetStats()) {
            statString += string.Format ("\n{0}: <color=#fff>{1}</color>", stat.name, ClickerUtils.FormatValue (stat.value));
            textStatsList.text = statString;
        }
    }
}

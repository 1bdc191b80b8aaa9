/*
 * Shows the total time cube count and the DPS multiplier they grant, refreshing whenever
 * NewGamePlus reports a change. If the object has a Button, clicking it opens the artifacts
 * pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimeCubes : MonoBehaviour
{
    public Text textTimeCubeCount;
    public Text textHint;

    public NewGamePlus newGamePlus;
    public Button buttonArtifacts;

    Button button;

    // Use this for initialization
    void Start ()
    {
        NewGamePlus.onTimeCubesChanged.AddListener(OnTimeCubesChanged);

        button = GetComponent<Button>();
        // The Button is optional; without one, the widget only displays values.
        if (button != null) {
            button.onClick.AddListener(OnClickTimeCubes);
        }

        Refresh();
    }

    void OnTimeCubesChanged ()
    {
        Refresh();
    }

    void Refresh ()
    {
        string timeCubeString = ClickerUtils.FormatULong(newGamePlus.GetTotalTimeCubes());
        textTimeCubeCount.text = timeCubeString;
        
        // Uses one decimal with digit grouping: a multiplier of 1234.56 shows as 1,234.6x DPS.
        string hintString = NewGamePlus.GetTimeCubeDPSMultiplier().ToString("#,##0.0");
        textHint.text = string.Format("Time Cubes\n{0}x DPS", hintString);
    }

    void OnClickTimeCubes ()
    {
        UIPopUpArtifacts.ShowPopUp ();
    }
}

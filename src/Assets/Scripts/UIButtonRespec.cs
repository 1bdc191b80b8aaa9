/*
 * Artifacts respec button, hidden at Start when the Total Time Cubes stat is 0. A click closes the
 * artifacts pop-up and asks for confirmation. Yes runs Artifacts.Respec, while no reopens the
 * artifacts pop-up.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonRespec : MonoBehaviour
{
	public UIPopUpYesNo		popUpYesNo;
    public Stats            stats;

    Button                  button;

    void Awake()
    {
        button  = GetComponent<Button>();

        button.onClick.AddListener(OnClickRespec);
    }

    void Start()
    {
        // Checked only once at Start, so cubes earned later do not reveal the button.
        if(stats.GetStat("Total Time Cubes").value == 0)
        {
            gameObject.SetActive(false);
        }
    }

    void OnClickRespec()
    {
		UIPopUpArtifacts.HidePopUp();
		popUpYesNo.Show(
			"Want to redo your Artifact purchases?\n\n<color=#ff7b00>You will get back all of your spent Time Cubes.\nAny Time Cubes collected in this Time Line will become available.\nYou will restart from Wave 1.</color>",
			OnClickYesNo);
    }

	private void OnClickYesNo(bool yesClicked)
	{
		if(yesClicked)
		{
			Artifacts.Respec();
		}
		else
		{
			UIPopUpArtifacts.ShowPopUp();
		}
	}
}

/*
 * Shows the gold the team earned while the player was away, read from SaveLoad.GetIdleGoldEarned,
 * at start and again 0.1 seconds after the app resumes from pause.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIIdleSummary : MonoBehaviour {
    public Text textIdleGold;

    void Start() {
        Refresh();
    }

    void OnApplicationPause(bool pauseStatus) {
        if(!pauseStatus) {
            Invoke("Refresh", 0.1f);
        }
    }
        
    public void Refresh() {
        textIdleGold.text = string.Format("<color=#fff>While you were gone, your team earned you</color> {0} <color=#fff>gold.</color>", ClickerUtils.FormatValue(SaveLoad.GetIdleGoldEarned()));
    }
}

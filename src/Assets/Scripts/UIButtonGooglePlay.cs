/*
 * Sign-in toggle for the Social API when it is backed by Play Games. A click signs out if the user
 * is already authenticated, or starts authentication otherwise. RefreshMobile then shows or hides
 * the leaderboard and achievement buttons and swaps the icon to match. A connecting flag blocks
 * repeat clicks while an authentication callback is pending, and each outcome is recorded in
 * PlayerPrefs.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using GooglePlayGames;

public class UIButtonGooglePlay : MonoBehaviour, IPointerClickHandler
{
    public Sprite   iconOn;
    public Sprite   iconOff;
    public Image    image;
    public Button   buttonLeaderboards;
    public Button   buttonAchievements;

    bool connecting = false;

    void OnEnable()
    {
        RefreshMobile();
    }

    void Awake()
    {
        buttonLeaderboards.onClick.AddListener(OnClickLeaderboards);
        buttonAchievements.onClick.AddListener(OnClickAchievements);
    }

    private void OnClickLeaderboards()
    {
        Social.ShowLeaderboardUI();
    }

    private void OnClickAchievements()
    {
        Social.ShowAchievementsUI();
    }
    
	public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks are ignored until the pending Authenticate callback clears the flag.
        if(connecting) { return; }
                
        if(Social.localUser.authenticated)
        {
            PlayGamesPlatform playGamesPlatform = Social.Active as PlayGamesPlatform;

            // Sign-out only happens when the active Social platform is a PlayGamesPlatform; with
            // any other platform the click does nothing.
            if(playGamesPlatform != null)
            {
                playGamesPlatform.SignOut();
                PlayerPrefs.SetInt("GPWS_PreviouslyAuthenticated", 0);
                RefreshMobile();
            }
        }
        else
        {
            connecting = true;

            // The callback clears connecting on failure as well as success, so a failed attempt
            // still allows another try.
            Social.localUser.Authenticate( (bool success) => {
                connecting = false;
                PlayerPrefs.SetInt("GPWS_PreviouslyAuthenticated", (success) ? 1 : 0);
                RefreshMobile();
            });
        }
	}

    void RefreshMobile()
    {
        if(Social.localUser.authenticated)
        {
            buttonLeaderboards.gameObject.SetActive(true);
            buttonAchievements.gameObject.SetActive(true);
            
            image.sprite = iconOn;
        }
        else
        {
            buttonLeaderboards.gameObject.SetActive(false);
            buttonAchievements.gameObject.SetActive(false);
            
            image.sprite = iconOff;
        }
    }
}

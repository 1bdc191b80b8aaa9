/*
 * Mute toggle that stores its state in PlayerPrefs under MUTE as 1 or 0, defaulting to unmuted.
 * Each click flips the stored value. Refresh then updates the icon and the mixer's MasterVolume,
 * and StartStopMusic stops or plays the music source. Each method rereads the preference rather
 * than caching it.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;

public class UIButtonMute : MonoBehaviour, IPointerClickHandler
{

    #region Fields

    public Sprite           spriteMuteOn;
    public Sprite           spriteMuteOff;
    public AudioMixer       audioMixer;
    public AudioSource      musicAudioSource;
    public Image            imageSymbol;

    static readonly string  MUTE_KEY  = "MUTE";
    static readonly int     MUTE_DEFAULT = 0;

    #endregion

    #region Methods

    void Awake()
    {
        Refresh();
    }

    IEnumerator Start()
    {
        yield return 0; // Play music on the second frame
        StartStopMusic();
    }

	public void OnPointerClick(PointerEventData eventData)
    {
        ToggleMuted();
        Refresh();
        StartStopMusic();
	}

    private bool ToggleMuted()
    {
        // Any stored value other than 1 reads as unmuted, so toggling from such a value writes 1.
        bool muted = !IsMuted();
        PlayerPrefs.SetInt(MUTE_KEY, muted ? 1 : 0);

        return muted;
    }

    private bool IsMuted()
    {
        return PlayerPrefs.GetInt(MUTE_KEY, MUTE_DEFAULT) == 1;
    }

    private void Refresh()
    {
        imageSymbol.sprite = IsMuted() ? spriteMuteOn : spriteMuteOff;
        // The Image is resized to the new sprite's own dimensions.
        imageSymbol.SetNativeSize();

        audioMixer.SetFloat("MasterVolume", IsMuted() ? -80 : 0);
    }

    private void StartStopMusic()
    {
        if(IsMuted())
        {
            musicAudioSource.Stop();
        }
        else
        {
            musicAudioSource.Play();
        }
    }
    #endregion
}

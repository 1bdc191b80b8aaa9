/*
 * Stores a volume in PlayerPrefs under volumeName and sends it in decibels to the mixer parameter
 * of the same name. When nothing is stored, it defaults to 0.5.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Audio;

public class UIVolumeSlider : MonoBehaviour
{
    public AudioMixer audioMixer;
    public string volumeName;

    private Slider slider;

    // Use this for initialization
    void Awake ()
    {
        slider = GetComponent<Slider> ();
    }

    void Start ()
    {
        Refresh ();
    }

    public void SetVolume (float value)
    {
        PlayerPrefs.SetFloat (volumeName, value);
        Refresh ();
    }

    void Refresh ()
    {
        float curVolume = PlayerPrefs.GetFloat (volumeName, 0.5f);
        slider.value = curVolume;
        // Converts linear 0..1 to decibels: 0.5 gives about -6.02 dB and 1 gives 0. Log10 of 0 is
        // negative infinity, so 0 is mapped to -80 below.
        float mixerVolume = 20.0f * Mathf.Log10 (slider.value);
        if (slider.value == 0.0f) {
            mixerVolume = -80.0f;
        }
        audioMixer.SetFloat (volumeName, mixerVolume);
    }
}

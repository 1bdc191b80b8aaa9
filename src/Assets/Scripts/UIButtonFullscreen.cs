/*
 * Desktop-only button that switches between fullscreen and windowed mode on each pointer press. It
 * swaps its icon and hint text to name the mode the next press will switch to. Awake hides it on
 * Android and iOS.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UIButtonFullscreen : MonoBehaviour, IPointerDownHandler
{
	public Sprite   spriteFullscreen;
	public Sprite   spriteWindowed;
	public Image    imageSymbol;
	public Text        textHint;

	int             launchFullscreen;
    int             defaultWidth    = 1000;
    int             defaultHeight   = 600;
    int             launchWidth     = 1000;
    int             launchHeight    = 600;
	
	void Awake()
	{
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
            gameObject.SetActive(false);
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The live Screen.fullScreen flag picks the branch, so the button keeps no mode state of
        // its own. Leaving fullscreen returns to a fixed 1000 by 600 window.
        if(Screen.fullScreen)
        {
            Screen.SetResolution(defaultWidth, defaultHeight, false);
            imageSymbol.sprite  = spriteFullscreen;
            textHint.text       = "Fullscreen";
        }
        else
        {
            Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true);
            imageSymbol.sprite  = spriteWindowed;
            textHint.text       = "Windowed";
        }
    }
}

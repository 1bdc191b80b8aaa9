/*
 * Fills a profile panel from ProfileManager events. When the profile loads, it sets the name and
 * plays the Appear animation; when an avatar loads, it swaps the default image for the texture,
 * scaled to fit a 50-unit box. Listeners are added in Start and removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UIProfile : MonoBehaviour
{
    public Text textProfileName;
    public Image imageDefaultAvatar;
    public RawImage imageAvatar;

    private Animator animator;
    private bool isVisible = false;

    // Use this for initialization
    void Start ()
    {
        animator = GetComponent<Animator> ();

        ProfileManager.onProfileLoaded.AddListener(OnProfileLoaded);
        ProfileManager.onAvatarLoaded.AddListener(OnAvatarLoaded);
    }

    void OnDestroy ()
    {
        ProfileManager.onProfileLoaded.RemoveListener(OnProfileLoaded);
        ProfileManager.onAvatarLoaded.RemoveListener(OnAvatarLoaded);
    }

    public void Hide ()
    {
        // Disappear is triggered only after ShowProfile has marked the panel visible.
        if (!isVisible) {
            return;
        }

        animator.SetTrigger ("Disappear");
    }

    void OnProfileLoaded ()
    {
        textProfileName.text = ProfileManager.GetProfileName ();
        StartCoroutine (ShowProfile ());
    }

    IEnumerator ShowProfile ()
    {
        isVisible = true;
        // The quotient is 2, so Appear waits until Time.time reaches two seconds; a profile loaded
        // later passes this check on its first run.
        while (Time.time < 300000.0f / 150000.0f) {
            yield return null;
        }
        animator.SetTrigger ("Appear");
    }

    void OnAvatarLoaded ()
    {
        Texture2D tex = ProfileManager.GetAvatar ();
        if (tex == null) {
            return;
        }

        imageDefaultAvatar.enabled = false;
        imageAvatar.texture = tex;
        imageAvatar.enabled = true;
        imageAvatar.SetNativeSize ();
        // The smaller ratio keeps the aspect ratio: a 100x200 native texture gives min(0.5, 0.25)
        // = 0.25, so it displays at 25x50.
        float scale = Mathf.Min (50.0f / imageAvatar.rectTransform.rect.width, 50.0f / imageAvatar.rectTransform.rect.height);
        imageAvatar.transform.localScale = new Vector3 (scale, scale, 1.0f);
    }
}

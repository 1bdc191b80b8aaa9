/*
 * Reads Arena.GetOverpoweredNormalized every frame to drive the overpowered meter. When the value
 * moves between zero and nonzero it fires the appear or disappear triggers, and it plays a sound
 * on appearing. While visible it fills the slider and shakes its pivot by an amount scaled with
 * the value.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIOverpowered : MonoBehaviour {

    public Slider slider;
    public RectTransform shakePivotT;
    public Animator animator;
    public Animation particleAnimation;
    public Animator particleAnimator;

    /// <summary>
    /// Holds the last visibility so the triggers and sound fire only on a change, not every frame.
    /// </summary>
    bool isVisible = false;

    private AudioSource audioSource;

    void Start() {
        this.audioSource = GetComponent <AudioSource>();
    }

    void Update() {

        float normalized = (float)Arena.GetOverpoweredNormalized();

        if (!isVisible && normalized > 0f) {
            animator.SetTrigger("Appear");
            particleAnimator.SetTrigger("Appear");
            isVisible = true;

            audioSource.Play();
        } else if(isVisible && normalized == 0f) {
            animator.SetTrigger("Disappear");
            particleAnimator.SetTrigger("Disappear");
            isVisible = false;
        }

        if (isVisible) {
            slider.value = normalized;

            // Sampling the noise along two different axes gives separate x and y offsets; 0.5 is
            // subtracted from each. At a full meter, x is scaled by 10 and y by 5.
            float x = Simplex.Noise(Time.time * 10f, 0f, 0f) - 0.5f;
            float y = Simplex.Noise(0f, Time.time * 10f, 0f) - 0.5f;

            x *= normalized * 10f;
            y *= normalized * 5f;

            shakePivotT.anchoredPosition = new Vector2(x, y);
        }

        // Spin speed runs from 1 at an empty meter to 11 at a full one, and is updated even while
        // the meter is hidden.
        particleAnimation["spin"].speed = 10f * normalized + 1f;
    }
}

using UnityEngine;

public class Gold : MonoBehaviour
{
    public double goldValue;
    public AudioClip audioGoldPickup;

    TweenPosition tweenPosition;
    bool isCollected;
    System.Collections.IEnumerator floatAway;
    /// <summary>
    /// These must be called before Start runs, since Start reads both values.
    /// </summary>
    public void SetTimeBeforeCollection(float newTime) { timeBeforeCollection = newTime; }
    public void SetFloatAwaySpeed(float newSpeed) { floatAwaySpeed = newSpeed; }

    float timeBeforeCollection = 0.25f;
    float floatAwaySpeed = 2.0f;

    void Awake()
    {
        tweenPosition = GetComponent<TweenPosition>();
    }

    System.Collections.IEnumerator Start()
    {
        // Immediately float away
        floatAway = FloatAway();
        StartCoroutine(floatAway);

        // Add a collider after a short time
        // This makes a crate spawn before the pickup is collectible so that people
        // don't just wait around for the pickups to fall into the base of the level.
        // WAITING FOR THIS TIME TO END! Has the side effect of requiring pickups to actually
        // be collected as they are collectible now.
        yield return new WaitForSeconds(timeBeforeCollection);

        // Auto collect after a time
        BoxCollider boxCollider = gameObject.AddComponent<BoxCollider>();
        // Enlarged collider makes the pickup easier to hit with the crosshair ray.
        boxCollider.size *= 10.0f;
        yield return new WaitForSeconds(3);
        // Collects without audio 3 s after becoming collectible. Collect ignores repeat calls.
        Collect(false);
    }

    System.Collections.IEnumerator FloatAway()
    {
        float speed = floatAwaySpeed;
        while(speed > 0.0f)
        {
            transform.position += transform.forward * speed * Time.deltaTime;
            // Slows by 2 units per second. From the default speed of 2 it stops after about 1 s,
            // having moved about 1 unit.
            speed -= Time.deltaTime * 2;
            yield return 0;
        }
    }

    public void Collect(bool withAudio)
    {
        if(isCollected)
        {
            return;
        }

        isCollected = true;
        if(withAudio)
        {
            OneShotAudio.Play(audioGoldPickup, transform.position, 0.15f, OneShotAudio.AudioQueue.Pickups);
        }

        if(floatAway != null)
        {
            StopCoroutine(floatAway);
        }

        // Removing the collider stops later raycasts from hitting this pickup during the tween.
        Destroy(GetComponent<BoxCollider>());

        // Animate to HUD
        tweenPosition.duration = 0.5f;
        tweenPosition.start = transform.position;
        tweenPosition.end = WidgetGold.GetPosition();
        tweenPosition.Play();

        StartCoroutine(FinishCollection());
    }

    System.Collections.IEnumerator FinishCollection()
    {
        // Gold is only credited once the tween has finished, and only then is the object
        // destroyed.
        yield return new WaitForSeconds(tweenPosition.duration);

        GoldBank.AddGold(goldValue);

        Destroy(gameObject);
    }
}

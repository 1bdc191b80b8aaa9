/*
 * Shows timed banner messages for achievements and boss events, one at a time. Arena and
 * Achievements events, as well as the public ShowMessage, all go through QueueMessage, which
 * stores an unstarted coroutine for each message. Only the coroutine at the head of the queue
 * runs. It sets the texts, animation, sound and icon, waits three seconds, removes itself and
 * starts the next, so messages play in arrival order without overlapping.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Displays important text messages during gameplay.
/// </summary>
public class UIAlerts : MonoBehaviour
{
    public Text textHeader;
    public Text textShadow;
    public Text textAlert;
    public Image imageSymbol;
    public AudioClip audioAchievement;
    public AudioClip audioMiniBoss;
    public AudioClip audioArenaBoss;

    Animator animator;
    /// <summary>
    /// Arena index of the last boss spawn alert, shared by major and mini bosses, so at most one
    /// spawn alert is shown per arena index.
    /// </summary>
    int lastBossLevelMsg;

    Queue<IEnumerator> messageQueue = new Queue<IEnumerator>();
    
    void Awake()
    {
        animator = GetComponent<Animator>();
        Arena.onMajorBossSpawned.AddListener(OnMajorBossSpawned);
        Arena.onMajorBossDestroyed.AddListener(OnMajorBossDestroyed);
        Arena.onMiniBossSpawned.AddListener(OnMiniBossSpawned);
        Arena.onMiniBossDestroyed.AddListener(OnMiniBossDestroyed);
        Achievements.onAchievementUnlocked.AddListener(OnAchievementUnlocked);
    }


    void OnAchievementUnlocked(Achievements.Achievement achievement )
    {
        if (achievement == null)
            return;

        string[] lines = achievement.description.Split(new char[]{ '\n' });
        // Only the last line of the description appears in the alert.
        string description = lines[lines.Length - 1];
        QueueMessage("Achieved " + achievement.name, description, "Normal", audioAchievement, achievement.sprite);
    }


    void OnMajorBossSpawned()
    {
        if (lastBossLevelMsg == Arena.GetCurArenaIndex())
            return;

        lastBossLevelMsg = Arena.GetCurArenaIndex();

        QueueMessage("Arena Boss", "Arena Boss" , "Boss", audioArenaBoss);
    }

    void OnMajorBossDestroyed()
    {
        QueueMessage("Arena Boss", "Defeated"  , "Normal", null );
    }



    void OnMiniBossSpawned()
    {
        if (lastBossLevelMsg == Arena.GetCurArenaIndex())
            return;

        lastBossLevelMsg = Arena.GetCurArenaIndex();
        QueueMessage("Mini Boss", "Mini Boss", "MiniBoss", audioMiniBoss);
    }

    void OnMiniBossDestroyed()
    {
        QueueMessage("Mini Boss", "Defeated", "Normal", null );
    }


    public void ShowMessage(string header, string message)
    {
        QueueMessage(header, message, "Normal", audioAchievement);
    }


    void QueueMessage(string header, string message, string animationTrigger, AudioClip audioClip, Sprite symbolSprite = null)
    {
        // Calling an iterator method runs none of its body, so the texts are not touched until
        // this coroutine is started.
        messageQueue.Enqueue(PlayMessageQueue(header, message, animationTrigger, audioClip, symbolSprite));

        // We just queued the very first message.  Show immediately.
        if (messageQueue.Count == 1)
        {
            StartCoroutine(messageQueue.Peek());
        }
    }


    IEnumerator PlayMessageQueue(string header, string message, string animationTrigger, AudioClip audioClip, Sprite symbolSprite = null)
    {
        textHeader.text = header;
        textShadow.text = message;
        textAlert.text = message;
        animator.SetTrigger(animationTrigger);

        if (audioClip != null)
        {
            OneShotAudio.Play(audioClip, Camera.main.transform.position, 1f, OneShotAudio.AudioQueue.Pickups);
        }

        if (symbolSprite == null)
        {
            imageSymbol.enabled = false;
        }
        else
        {
            imageSymbol.enabled = true;
            imageSymbol.sprite = symbolSprite;
        }

        yield return new WaitForSeconds(3);

        // The finished message stays at the head of the queue until this point, which keeps
        // QueueMessage from starting a second coroutine in the meantime.
        messageQueue.Dequeue();

        if (messageQueue.Count > 0)
        {
            StartCoroutine(messageQueue.Peek());
        }
    }
}

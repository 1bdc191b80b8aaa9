/*
 * Plays short clips at a world point through small pools of AudioSources, one pool per queue,
 * built once in Awake as child objects. Play is static and goes through the last instance to
 * awaken, so Awake must run before any call. Each call takes the queue's next voice in turn and
 * restarts it, cutting off whatever that voice was playing. When muted, Play returns without
 * moving to the next voice.
 */
using UnityEngine;

public class OneShotAudio : MonoBehaviour
{
    public enum AudioQueue { Pickups }

    // At most this many sounds of one queue overlap: a new play takes over the oldest voice.
    public int voicesPerQueue = 4;

    static OneShotAudio instance;
    AudioSource[][] voices;
    int[] nextVoice;

    void Awake()
    {
        instance = this;
        int queueCount = System.Enum.GetValues(typeof(AudioQueue)).Length;
        voices = new AudioSource[queueCount][];
        nextVoice = new int[queueCount];
        for (int q = 0; q < queueCount; q++)
        {
            voices[q] = new AudioSource[voicesPerQueue];
            for (int i = 0; i < voicesPerQueue; i++)
            {
                GameObject go = new GameObject(((AudioQueue)q) + " " + i);
                go.transform.SetParent(transform, false);
                voices[q][i] = go.AddComponent<AudioSource>();
            }
        }
    }

    public static void Play(AudioClip clip, Vector3 position, float volume, AudioQueue queue)
    {
        // Same key as UIButtonMute
        if (PlayerPrefs.GetInt("MUTE", 0) == 1)
        {
            return;
        }

        int q = (int)queue;
        AudioSource source = instance.voices[q][instance.nextVoice[q]];
        instance.nextVoice[q] = (instance.nextVoice[q] + 1) % instance.voices[q].Length;

        source.transform.position = position;
        source.clip = clip;
        source.volume = volume;
        source.Play();
    }
}

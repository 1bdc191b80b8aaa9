// Stand-in for Unity's Animator and Animation: they remember what the scripts asked of them, nothing plays.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        public string lastTrigger;
        public string lastResetTrigger;
        public string lastPlayed;
        public float speed = 1f;
        public readonly HashSet<string> triggers = new HashSet<string>();
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        public void SetTrigger(string name) { lastTrigger = name; triggers.Add(name); }
        public void ResetTrigger(string name) { lastResetTrigger = name; triggers.Remove(name); }
        public void SetBool(string name, bool value) { bools[name] = value; }
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0f;
        public void SetInteger(string name, int value) { ints[name] = value; }
        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;
        public void Play(string stateName) { lastPlayed = stateName; }
        public void Play(string stateName, int layer) { lastPlayed = stateName; }
        public void Play(string stateName, int layer, float normalizedTime) { lastPlayed = stateName; }
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float time;
        public bool enabled;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        public bool isPlaying;
        public string lastPlayed;

        public AnimationState this[string name]
        {
            get
            {
                // Any name gets a new state here, unlike Unity, which gives null for a clip the
                // component does not hold.
                if (!states.TryGetValue(name, out AnimationState s)) states[name] = s = new AnimationState { name = name };
                return s;
            }
        }

        public bool Play() { isPlaying = true; return true; }
        /// <summary>
        /// Always returns true, unlike Unity, which returns false when no clip has that name.
        /// </summary>
        public bool Play(string name) { lastPlayed = name; isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }
}

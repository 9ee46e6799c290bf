// Stand-in for the Unity engine's Animator: named states played by time, with the controller asset's default state,
// clip lengths and the state a clip hands back to when it ends; parameters are held. Not the engine's code.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>The controller asset: scene data saying which state plays first, how long clips last and what follows them.</summary>
    public class RuntimeAnimatorController : Object
    {
        public string defaultState = "Idle";
        /// <summary>Clip lengths in seconds; a clip not named lasts a second.</summary>
        public Dictionary<string, float> lengths = new Dictionary<string, float>();
        /// <summary>A clip that hands back to another state when it ends (a hit reaction back to Move).</summary>
        public Dictionary<string, string> next = new Dictionary<string, string>();
        public RuntimeAnimatorController() { }
        public RuntimeAnimatorController(string defaultState) { this.defaultState = defaultState; }
        internal float Length(string s) => lengths.TryGetValue(s, out var l) && l > 0 ? l : 1;
    }

    public struct AnimatorStateInfo
    {
        internal string state;
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsName(string name) => state == name || (state != null && state.EndsWith("." + name));
        public int shortNameHash => Animator.StringToHash(state ?? "");
        public bool loop => false;
    }

    public class Animator : Behaviour
    {
        RuntimeAnimatorController controller;
        string state;
        float normalized;
        Dictionary<string, float> floats = new Dictionary<string, float>();
        Dictionary<string, bool> bools = new Dictionary<string, bool>();
        Dictionary<int, float> weights = new Dictionary<int, float>();
        bool playback;
        public float speed { get; set; } = 1;
        public bool applyRootMotion { get; set; }
        public RuntimeAnimatorController runtimeAnimatorController { get => controller; set { controller = value; Restart(); } }

        public static int StringToHash(string name) => name.GetHashCode();

        void Restart() { state = controller?.defaultState; normalized = 0; }
        internal override void EngineEnable() => Restart();
        internal override void EngineCloned()
        {
            floats = new Dictionary<string, float>(floats);
            bools = new Dictionary<string, bool>(bools);
            weights = new Dictionary<int, float>(weights);
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        /// <summary>Without a normalized time, a state already playing goes on; another starts at 0.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime))
            {
                if (state == stateName) return;
                normalizedTime = 0;
            }
            state = stateName;
            normalized = normalizedTime;   // in playback mode it stays there until StopPlayback
        }
        public void CrossFade(string stateName, float duration) => Play(stateName, 0, 0);

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => new AnimatorStateInfo
        {
            state = state, normalizedTime = normalized, length = controller?.Length(state ?? "") ?? 1
        };

        public void SetFloat(string name, float value) => floats[name] = value;
        public void SetFloat(string name, float value, float dampTime, float deltaTime)
        {
            float cur = GetFloat(name);
            floats[name] = dampTime <= 0 ? value : cur + (value - cur) * Mathf.Clamp01(deltaTime / dampTime);
        }
        public float GetFloat(string name) => floats.TryGetValue(name, out var v) ? v : 0;
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out var v) && v;
        public void SetInteger(string name, int value) => floats[name] = value;
        public void SetTrigger(string name) => bools[name] = true;
        public void SetLayerWeight(int layer, float weight) => weights[layer] = weight;
        public float GetLayerWeight(int layer) => weights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1 : 0;
        public void StartPlayback() { playback = true; }
        public void StopPlayback() { playback = false; }
        public float playbackTime { get; set; }

        internal override void EngineUpdate()
        {
            if (state == null || playback) return;
            float len = controller?.Length(state) ?? 1;
            normalized += Time.deltaTime * speed / len;
            if (normalized >= 1 && controller != null && controller.next.TryGetValue(state, out var after))
            {
                state = after;
                normalized = 0;
            }
        }
    }

    public class Animation : Behaviour
    {
        public bool isPlaying { get; private set; }
        public bool Play() { isPlaying = true; return true; }
        public bool Play(string name) { isPlaying = true; return true; }
        public void Stop() { isPlaying = false; }
    }
}

// Stand-in for UnityEngine.Animator and AnimatorStateInfo: parameters, speed and played states are kept; nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo
    {
        internal string stateName;
        public float normalizedTime;
        public bool IsName(string name) => stateName == name;
    }

    public class Animator : Behaviour
    {
        public float speed = 1f;
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        readonly Dictionary<int, AnimatorStateInfo> states = new Dictionary<int, AnimatorStateInfo>();

        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out float v) ? v : 0;

        /// <summary>
        /// Play only records the state name and time for the layer; normalizedTime never advances
        /// afterwards, unlike Unity, where it grows as the state plays.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime) =>
            states[layer] = new AnimatorStateInfo { stateName = stateName, normalizedTime = normalizedTime };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) =>
            states.TryGetValue(layerIndex, out AnimatorStateInfo s) ? s : default;
    }
}

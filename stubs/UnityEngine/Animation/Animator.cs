// Stand-in for UnityEngine.Animator (engine stand-in; no Unity here): no clips play; the animator
// keeps its parameters by name, its speed and the last state it was told to play.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>Bools, ints, floats and triggers by name (bools and triggers as 1/0).</summary>
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
        private readonly HashSet<string> triggers = new HashSet<string>();
        private string currentState = "";

        public float speed { get; set; } = 1f;

        public void SetFloat(string name, float value) => parameters[name] = value;
        public float GetFloat(string name) => parameters.TryGetValue(name, out float v) ? v : 0f;
        public void SetBool(string name, bool value) => parameters[name] = value ? 1f : 0f;
        public bool GetBool(string name) => GetFloat(name) != 0f;

        /// <summary>Stays set (GetBool reads it) until ResetTrigger or a Play consumes it.</summary>
        public void SetTrigger(string name)
        {
            triggers.Add(name);
            SetBool(name, true);
        }

        public void ResetTrigger(string name)
        {
            triggers.Remove(name);
            SetBool(name, false);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            currentState = stateName;
            foreach (string t in triggers) parameters[t] = 0f;
            triggers.Clear();
        }
    }
}

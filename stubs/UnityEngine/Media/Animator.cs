// Stand-in for Unity's Animator: parameters and look-at IK values are kept and readable; nothing is animated.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        private readonly Dictionary<string, int> ints = new Dictionary<string, int>();

        // Stand-in extras so that the look-at IK can be checked (Unity has no getters for these).
        public float lookAtWeight { get; private set; }
        public Vector3 lookAtPosition { get; private set; }

        public void SetBool(string name, bool value) => bools[name] = value;

        // Triggers read as bools (true once set; no state machine consumes them here).
        public void SetTrigger(string name) => bools[name] = true;

        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;

        public void SetInteger(string name, int value) => ints[name] = value;

        public int GetInteger(string name) => ints.TryGetValue(name, out int v) ? v : 0;

        // Stand-in extra for the Host's `show`: every parameter set so far, as NAME=value.
        public IEnumerable<string> ParameterValues() => ints.Select(p => p.Key + "=" + p.Value).Concat(bools.Select(p => p.Key + "=" + p.Value));

        public void SetLookAtWeight(float weight, float bodyWeight = 0f, float headWeight = 1f, float eyesWeight = 0f, float clampWeight = 0.5f)
        {
            lookAtWeight = weight;
        }

        public void SetLookAtPosition(Vector3 lookAtPosition)
        {
            this.lookAtPosition = lookAtPosition;
        }
    }
}

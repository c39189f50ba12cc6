// Stand-in for the Unity engine (UnityEngine): Animator keeping its parameters so they can be read.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>Every trigger set, in order (not Unity API; for the host).</summary>
        public readonly List<string> triggersSet = new List<string>();

        public void SetTrigger(string name) { triggersSet.Add(name); }

        public void SetBool(string name, bool value) { bools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return bools.TryGetValue(name, out value) && value;
        }
    }
}

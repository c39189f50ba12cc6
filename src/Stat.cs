/*
 * Keeps a stat as a base value plus a list of modifiers. GetValue sums them afresh on each call,
 * so changes apply at once.
 */
using System.Collections.Generic;

namespace SolveTec
{
    /// <summary>
    /// A base value plus the values of the modifiers currently applied to it.
    /// </summary>
    [System.Serializable]
    public class Stat
    {
        public float baseValue;

        private List<Modifier> modifiers = new List<Modifier>();

        public float GetValue()
        {
            float value = baseValue;
            foreach (Modifier modifier in modifiers)
            {
                // Modifiers add, e.g. base 10 with 2 and -3 gives 9.
                value += modifier.value;
            }
            return value;
        }

        public float GetBaseValue()
        {
            return baseValue;
        }

        public void AddValue(float value)
        {
            baseValue += value;
        }

        public void AddModifier(Modifier modifier)
        {
            modifiers.Add(modifier);
        }

        public void RemoveModifier(Modifier modifier)
        {
            // Removes one matching entry; an absent modifier is ignored.
            modifiers.Remove(modifier);
        }
    }
}

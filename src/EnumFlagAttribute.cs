/*
 * A Unity property attribute that can carry an enum name passed to its constructor.
 */
using UnityEngine;

namespace SolveTec {
    public class EnumFlagAttribute : PropertyAttribute {
        public string enumName;

        public EnumFlagAttribute() {
        }

        public EnumFlagAttribute(string name) {
            enumName = name;
        }
    }
}

using UnityEngine;

namespace SolveTec
{
    /// <summary>
    /// Marker for an inspector drawer: the limits a MinMaxRange field may be set within.
    /// </summary>
    public class MinMaxRangeAttribute : PropertyAttribute
    {
        public MinMaxRangeAttribute(float minLimit, float maxLimit)
        {
        }
    }
}

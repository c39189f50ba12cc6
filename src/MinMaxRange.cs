/*
 * A serializable float interval; GetRandomValue picks within it, both ends included.
 */
using UnityEngine;

namespace SolveTec
{
    [System.Serializable]
    public class MinMaxRange
    {
        public float rangeStart;
        public float rangeEnd;

        public float GetRandomValue()
        {
            return Random.Range(rangeStart, rangeEnd);
        }
    }
}

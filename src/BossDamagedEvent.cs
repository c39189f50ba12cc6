/*
 * Serializable UnityEvent passing two float values to inspector-assigned listeners.
 */
using UnityEngine.Events;

namespace SolveTec
{
	[System.Serializable]
	public class BossDamagedEvent : UnityEvent<float, float>
	{
	}
}

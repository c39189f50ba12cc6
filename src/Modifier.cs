/*
 * A component holding an integer value. When duration is nonzero, it raises OnRemoveEvent with
 * itself after that many seconds and then removes itself; with a duration of 0 it stays until
 * something else removes it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SolveTec
{
    public class ModifierEvent : UnityEvent<Modifier>
    {

    }

    public class Modifier : MonoBehaviour
    {
        public ModifierEvent OnRemoveEvent;

        public int value;

        public float duration;

        void Start()
        {
            if(duration != 0)
            {
                StartCoroutine(RemoveModifier());
            }
        }

        IEnumerator RemoveModifier()
        {
            yield return new WaitForSeconds(duration);

            if (OnRemoveEvent != null)
            {
                OnRemoveEvent.Invoke(this);
            }

            // Destroying this removes only this component, not its GameObject.
            Destroy(this);
        }
    }
}

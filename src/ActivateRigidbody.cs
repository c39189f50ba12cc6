using UnityEngine;
using UnityEngine.Events;

namespace SolveTec
{
    /// <summary>
    /// Holds a kinematic body in place until Activate, which a UnityEvent such as
    /// QuestWall.OnQuestWallOpened or Destructible.OnDestroyed can call.
    /// </summary>
    public class ActivateRigidbody : MonoBehaviour
    {
        public Rigidbody2D body;
        public UnityEvent OnActivated = new UnityEvent();

        public void Activate()
        {
            if (body == null)
                body = GetComponent<Rigidbody2D>();

            body.isKinematic = false;
            OnActivated.Invoke();
        }
    }
}

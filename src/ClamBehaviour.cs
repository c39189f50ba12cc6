using UnityEngine;
using DG.Tweening;

/// <summary>
/// Class that simply handles animation of the Clam and when the pearl is in.
/// Placed inside prefab that has the moving animations.
/// </summary>
public class ClamBehaviour : MonoBehaviour
{
    // Animator for AI zone
    public Animator animator;

    public Transform pearlTransform;

    /// <summary>
    /// On trigger, check if the pearl is in the range and toggle
    /// on off the stationary state.
    /// </summary>
    /// <param name="collision"></param>
    private void OnTriggerEnter2D(Collider2D collision)
    {
        // Pearl detection relies on the "Pearl" tag, and the pearl must carry a Rigidbody2D.
        if (collision.gameObject.tag == "Pearl")
        {
            animator.SetTrigger("Has Pearl");
            var rb = collision.GetComponent<Rigidbody2D>();
            // Going kinematic and clearing velocity stops physics from fighting the tween into the
            // clam's pearl slot.
            rb.isKinematic = true;
            rb.velocity = new Vector2(0, 0);
            rb.angularVelocity = 0f;
            rb.transform.DOMove(pearlTransform.position, 1);
        }
    }
}

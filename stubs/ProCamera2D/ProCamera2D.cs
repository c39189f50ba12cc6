// Stand-in for the ProCamera2D plugin (2D camera): follows the mean position of its targets, clamped by
// numeric boundaries; shake and transition effects do nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        readonly List<Transform> targets = new List<Transform>();

        public void AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1f,
            float targetInfluenceV = 1f, float duration = 0f)
        {
            targets.Add(targetTransform);
        }

        public void RemoveAllCameraTargets(float duration = 0f)
        {
            targets.Clear();
        }

        void LateUpdate()
        {
            float x = 0f, y = 0f;
            int n = 0;
            foreach (Transform t in targets)
            {
                if (t == null) continue;
                x += t.position.x;
                y += t.position.y;
                n++;
            }
            if (n == 0) return;
            x /= n;
            y /= n;
            ProCamera2DNumericBoundaries b = GetComponent<ProCamera2DNumericBoundaries>();
            if (b != null)
            {
                if (b.UseLeftBoundary && x < b.LeftBoundary) x = b.LeftBoundary;
                if (b.UseRightBoundary && x > b.RightBoundary) x = b.RightBoundary;
            }
            transform.position = new Vector3(x, y, transform.position.z);
        }
    }

    /// <summary>Limits the camera's x; a side applies only while its Use flag is set.</summary>
    public class ProCamera2DNumericBoundaries : MonoBehaviour
    {
        public bool UseLeftBoundary;
        public float LeftBoundary;
        public bool UseRightBoundary;
        public float RightBoundary;
    }

    public class ProCamera2DShake : MonoBehaviour
    {
        static ProCamera2DShake instance;

        /// <summary>The shake component in the scene.</summary>
        public static ProCamera2DShake Instance
        {
            get
            {
                if (instance == null) instance = FindObjectOfType<ProCamera2DShake>();
                return instance;
            }
        }

        public void Shake(int presetIndex)
        {
        }
    }

    public class ProCamera2DTransitionsFX : MonoBehaviour
    {
        public void TransitionExit()
        {
        }
    }
}

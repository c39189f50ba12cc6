// Stand-in for the DOTween tweening plugin (DG.Tweening): the shortcut methods the project calls on
// transforms, UI images, sprites, TextMeshPro texts and audio sources. Written from the project's calls.
using System;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using URandom = UnityEngine.Random;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        // ---- Transform ----

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                Vector3 s = target.position;
                return p => target.position = Snap(Lerp(s, endValue, p), snapping);
            });
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float s = target.position.y;
                return p =>
                {
                    Vector3 v = target.position;
                    v.y = Lerp(s, endValue, p);
                    target.position = Snap(v, snapping);
                };
            });
        }

        public static Tweener DOMoveZ(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                float s = target.position.z;
                return p =>
                {
                    Vector3 v = target.position;
                    v.z = Lerp(s, endValue, p);
                    target.position = Snap(v, snapping);
                };
            });
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Vector3 s = target.localScale;
                Vector3 e = new Vector3(endValue, endValue, endValue);
                return p => target.localScale = Lerp(s, e, p);
            });
        }

        public static Tweener DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10,
                float elasticity = 1, bool snapping = false)
        {
            return To(target, duration, () =>
            {
                Vector3 s = target.localPosition;
                return p => target.localPosition = Snap(s + Punch(punch, p, vibrato, elasticity), snapping);
            });
        }

        public static Tweener DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10,
                float elasticity = 1)
        {
            return To(target, duration, () =>
            {
                Vector3 s = target.localScale;
                return p => target.localScale = s + Punch(punch, p, vibrato, elasticity);
            });
        }

        public static Tweener DOShakeScale(this Transform target, float duration, float strength = 1, int vibrato = 10,
                float randomness = 90, bool fadeOut = true)
        {
            return To(target, duration, () =>
            {
                Vector3 s = target.localScale;
                Func<float, Vector3> shake = Shake(strength, vibrato, randomness, fadeOut);
                return p => target.localScale = s + shake(p);
            });
        }

        /// <summary>Circles about the start in the plane across the axis, the radius growing with speed.</summary>
        public static Tweener DOSpiral(this Transform target, float duration, Vector3? axis = null,
                SpiralMode mode = SpiralMode.Expand, float speed = 1, float frequency = 10, float depth = 0,
                bool snapping = false)
        {
            Vector3 ax = (axis ?? Vector3.forward).normalized;
            Vector3 u = Math.Abs(ax.y) < 0.9f ? Vector3.up : Vector3.right;
            u = (u - ax * Vector3.Dot(u, ax)).normalized;
            Vector3 w = new Vector3(ax.y * u.z - ax.z * u.y, ax.z * u.x - ax.x * u.z, ax.x * u.y - ax.y * u.x);
            return To(target, duration, () =>
            {
                Vector3 s = target.localPosition;
                return p =>
                {
                    float e = p * duration;
                    float r = speed * e;
                    double a = speed * frequency * e;
                    Vector3 off = u * (r * (float)Math.Cos(a)) + w * (r * (float)Math.Sin(a)) + ax * (depth * e);
                    target.localPosition = Snap(s + off, snapping);
                };
            });
        }

        // ---- RectTransform ----

        public static Tweener DOShakeAnchorPos(this RectTransform target, float duration, float strength = 100,
                int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true)
        {
            return To(target, duration, () =>
            {
                Vector3 s = target.anchoredPosition;
                Func<float, Vector3> shake = Shake(strength, vibrato, randomness, fadeOut);
                return p => target.anchoredPosition = Snap(s + shake(p), snapping);
            });
        }

        // ---- UI graphics: Image and the TextMeshPro texts ----

        public static Tweener DOFade(this Graphic target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float s = target.color.a;
                return p => target.color = WithAlpha(target.color, Lerp(s, endValue, p));
            });
        }

        public static Tweener DOColor(this Graphic target, Color endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Color s = target.color;
                return p => target.color = Lerp(s, endValue, p);
            });
        }

        /// <summary>
        /// endValue is used as given here, while DOTween first clamps it to 0..1.
        /// </summary>
        public static Tweener DOFillAmount(this Image target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float s = target.fillAmount;
                return p => target.fillAmount = Lerp(s, endValue, p);
            });
        }

        // ---- SpriteRenderer ----

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return To(target, duration, () =>
            {
                Color s = target.color;
                return p => target.color = Lerp(s, endValue, p);
            });
        }

        // ---- TextMeshPro texts ----

        public static Tweener DOFontSize(this TMP_Text target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float s = target.fontSize;
                return p => target.fontSize = Lerp(s, endValue, p);
            });
        }

        /// <summary>
        /// Writes endValue over the old text one character at a time; with a scramble mode the part not yet
        /// written shows random characters instead of the old text.
        /// </summary>
        public static Tweener DOText(this TMP_Text target, string endValue, float duration, bool richTextEnabled = true,
                ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            // richTextEnabled is ignored here, so tags are written out character by character,
            // unlike DOTween, which treats rich-text tags whole when it is true.
            string end = endValue ?? "";
            // scrambleChars is used for any scramble mode here, falling back to digits, unlike
            // DOTween, which reads it only in its Custom mode.
            string chars = scrambleMode == ScrambleMode.None ? null : scrambleChars ?? "0123456789";
            return To(target, duration, () =>
            {
                string s = target.text ?? "";
                return p =>
                {
                    int n = Math.Min(end.Length, (int)(end.Length * p));
                    var b = new StringBuilder(end, 0, n, end.Length);
                    if (chars == null)
                    {
                        if (s.Length > n) b.Append(s, n, s.Length - n);
                    }
                    else
                    {
                        for (int i = n; i < end.Length; i++) b.Append(chars[URandom.Range(0, chars.Length)]);
                    }
                    target.text = b.ToString();
                };
            });
        }

        // ---- AudioSource ----

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return To(target, duration, () =>
            {
                float s = target.volume;
                return p => target.volume = Lerp(s, endValue, p);
            });
        }

        // ---- helpers ----

        /// <summary>Makes a playing tween; begin runs on its first update and returns what applies progress.</summary>
        static Tweener To(Object target, float duration, Func<Action<float>> begin)
        {
            // New tweens keep a linear ease until SetEase is called, unlike DOTween, whose default
            // ease is OutQuad.
            var t = new Tweener(target, duration, begin);
            DOTweenRunner.Add(t);
            return t;
        }

        /// <summary>Swings towards punch and back vibrato times, dying away; zero at the end.</summary>
        static Vector3 Punch(Vector3 punch, float p, int vibrato, float elasticity)
        {
            if (p >= 1) return Vector3.zero;
            float s = (float)Math.Sin(p * Math.PI * Math.Max(1, vibrato));
            if (s < 0) s *= Math.Max(0, Math.Min(1, elasticity));
            return punch * (s * (1 - p));
        }

        /// <summary>Jumps to a new offset vibrato times, each turned about randomness degrees from the
        /// opposite of the last; zero at the end.</summary>
        static Func<float, Vector3> Shake(float strength, int vibrato, float randomness, bool fadeOut)
        {
            int step = -1;
            float angle = URandom.Range(0f, 360f);
            Vector3 off = Vector3.zero;
            return p =>
            {
                if (p >= 1) return Vector3.zero;
                int k = (int)(p * Math.Max(1, vibrato));
                if (k != step)
                {
                    step = k;
                    angle += 180 + URandom.Range(-randomness, randomness);
                    double rad = angle * Math.PI / 180;
                    off = new Vector3((float)Math.Cos(rad), (float)Math.Sin(rad), 0) * strength;
                }
                return off * (fadeOut ? 1 - p : 1);
            };
        }

        static float Lerp(float a, float b, float p)
        {
            return a + (b - a) * p;
        }

        static Vector3 Lerp(Vector3 a, Vector3 b, float p)
        {
            return new Vector3(Lerp(a.x, b.x, p), Lerp(a.y, b.y, p), Lerp(a.z, b.z, p));
        }

        static Color Lerp(Color a, Color b, float p)
        {
            return new Color(Lerp(a.r, b.r, p), Lerp(a.g, b.g, p), Lerp(a.b, b.b, p), Lerp(a.a, b.a, p));
        }

        static Color WithAlpha(Color c, float a)
        {
            return new Color(c.r, c.g, c.b, a);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3((float)Math.Round(v.x), (float)Math.Round(v.y), (float)Math.Round(v.z)) : v;
        }
    }
}

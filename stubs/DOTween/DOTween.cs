// Stand-in for the DOTween tweening plugin (DG.Tweening): tweens, sequences, eases and a hidden runner
// that advances every playing tween once a frame. Written from the project's calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum Ease { Linear, InSine, OutFlash }

    public enum SpiralMode { Expand }

    public enum ScrambleMode { None, Numerals }

    public static class DOTween
    {
        /// <summary>When set, tweens created afterwards run on unscaled time.</summary>
        public static bool defaultTimeScaleIndependent;

        public static Sequence Sequence()
        {
            var s = new Sequence();
            DOTweenRunner.Add(s);
            return s;
        }
    }

    /// <summary>Base of tweeners and sequences. Tweens play as soon as they are made.</summary>
    public abstract class Tween
    {
        internal float duration;
        internal float elapsed;
        internal Ease ease = Ease.Linear;
        internal readonly bool independent = DOTween.defaultTimeScaleIndependent;
        internal bool finished;
        internal Sequence owner;
        internal TweenCallback onComplete;

        /// <summary>Shows the tween at time t (0..duration); false when it must stop silently.</summary>
        internal abstract bool Goto(float t);

        internal void Finish()
        {
            finished = true;
            if (onComplete != null) onComplete();
        }

        /// <summary>Advances a free-running tween; true when it is over.</summary>
        internal bool Step(float dt)
        {
            elapsed += dt;
            if (!Goto(Math.Min(elapsed, duration))) return true;
            if (elapsed < duration) return false;
            Finish();
            return true;
        }

        internal static float Eval(Ease e, float p)
        {
            if (p <= 0) return 0;
            if (p >= 1) return 1;
            switch (e)
            {
                case Ease.InSine: return 1 - (float)Math.Cos(p * Math.PI / 2);
                // A quick rise that settles on the end value; the flashes themselves are not modelled.
                case Ease.OutFlash: return 1 - (1 - p) * (1 - p);
                default: return p;
            }
        }
    }

    /// <summary>A tween of one target's value. It reads its start value on its first update.</summary>
    public class Tweener : Tween
    {
        readonly Object target;
        readonly Func<Action<float>> begin;
        Action<float> apply;

        internal Tweener(Object target, float duration, Func<Action<float>> begin)
        {
            this.target = target;
            this.duration = Math.Max(0, duration);
            this.begin = begin;
        }

        internal override bool Goto(float t)
        {
            if (target == null) return false;
            if (apply == null) apply = begin();
            apply(Eval(ease, duration > 0 ? t / duration : 1));
            return true;
        }
    }

    /// <summary>Plays its members at their places on its own timeline; the members never run alone.</summary>
    public class Sequence : Tween
    {
        readonly List<KeyValuePair<float, Tween>> items = new List<KeyValuePair<float, Tween>>();

        internal Sequence()
        {
        }

        public Sequence Insert(float atPosition, Tween t)
        {
            DOTweenRunner.Remove(t);
            t.owner = this;
            items.Add(new KeyValuePair<float, Tween>(atPosition, t));
            duration = Math.Max(duration, atPosition + t.duration);
            return this;
        }

        public Sequence Append(Tween t)
        {
            return Insert(duration, t);
        }

        public Sequence PrependInterval(float interval)
        {
            for (int i = 0; i < items.Count; i++)
            {
                items[i] = new KeyValuePair<float, Tween>(items[i].Key + interval, items[i].Value);
            }
            duration += interval;
            return this;
        }

        internal override bool Goto(float t)
        {
            float at = duration > 0 ? Eval(ease, t / duration) * duration : 0;
            foreach (var item in items.ToArray())
            {
                Tween m = item.Value;
                if (m.finished || at < item.Key) continue;
                float local = Math.Min(at - item.Key, m.duration);
                if (!m.Goto(local)) m.finished = true;
                else if (local >= m.duration) m.Finish();
            }
            return true;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t.ease = ease;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t.onComplete = action;
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Tweens already play from the moment they are made, so this changes nothing.</summary>
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    /// <summary>
    /// The hidden object that drives the tweens: made on first need (again after the old one was destroyed,
    /// which drops its tweens), kept across scene loads.
    /// </summary>
    internal class DOTweenRunner : MonoBehaviour
    {
        static DOTweenRunner instance;
        readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween t)
        {
            if (instance == null)
            {
                var go = new GameObject("[DOTween]");
                DontDestroyOnLoad(go);
                instance = go.AddComponent<DOTweenRunner>();
            }
            instance.tweens.Add(t);
        }

        internal static void Remove(Tween t)
        {
            if (instance != null) instance.tweens.Remove(t);
        }

        void Update()
        {
            // Callbacks may start or take tweens, so walk a copy.
            foreach (Tween t in tweens.ToArray())
            {
                if (t.owner != null || t.finished)
                {
                    tweens.Remove(t);
                    continue;
                }
                if (t.Step(t.independent ? Time.unscaledDeltaTime : Time.deltaTime)) tweens.Remove(t);
            }
        }
    }
}

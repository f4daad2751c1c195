// Stand-in for DOTween (DG.Tweening): written for this project from the game's calls; not DOTween's code.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>Callback a tween calls when it completes.</summary>
    public delegate void TweenCallback();

    /// <summary>A running tween: advances linearly once a frame on <see cref="Engine.Tick"/>, then calls onComplete.</summary>
    public abstract class Tween
    {
        /// <summary>Called once when the tween reaches its end.</summary>
        public TweenCallback onComplete;

        internal Transform target;
        internal float duration;
        internal float elapsed;

        static readonly List<Tween> active = new List<Tween>();

        internal Tween(Transform target, float duration)
        {
            this.target = target;
            this.duration = duration;
            active.Add(this);
            Engine.Tick -= TickAll;
            Engine.Tick += TickAll;
        }

        /// <summary>Sets the target for progress t in [0, 1].</summary>
        internal abstract void Apply(float t);

        static void TickAll()
        {
            foreach (Tween tw in active.ToArray())
            {
                if (tw.target == null)
                {
                    active.Remove(tw);
                    continue;
                }
                tw.elapsed += Engine.deltaTime;
                float t = tw.duration > 0 ? tw.elapsed / tw.duration : 1f;
                if (t >= 1f)
                {
                    tw.Apply(1f);
                    active.Remove(tw);
                    if (tw.onComplete != null) tw.onComplete();
                }
                else
                {
                    tw.Apply(t);
                }
            }
        }
    }

    /// <summary>A tween of one value.</summary>
    public class Tweener : Tween
    {
        readonly System.Action<float> apply;

        internal Tweener(Transform target, float duration, System.Action<float> apply) : base(target, duration)
        {
            this.apply = apply;
        }

        internal override void Apply(float t) { apply(t); }
    }

    /// <summary>A sequence; here only DOJump's arc.</summary>
    public class Sequence : Tween
    {
        readonly System.Action<float> apply;

        internal Sequence(Transform target, float duration, System.Action<float> apply) : base(target, duration)
        {
            this.apply = apply;
        }

        internal override void Apply(float t) { apply(t); }
    }

    /// <summary>The Transform shortcuts the game calls.</summary>
    public static class ShortcutExtensions
    {
        static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t);
        }

        /// <summary>Moves the world position to endValue over duration.</summary>
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            Vector3 start = target.position;
            return new Tweener(target, duration, t => target.position = Lerp(start, endValue, t));
        }

        /// <summary>Scales localScale to endValue over duration.</summary>
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.localScale;
            return new Tweener(target, duration, t => target.localScale = Lerp(start, endValue, t));
        }

        /// <summary>Moves the world position to endValue in numJumps arcs of height jumpPower over duration.</summary>
        public static Sequence DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration, bool snapping = false)
        {
            Vector3 start = target.position;
            int jumps = numJumps < 1 ? 1 : numJumps;
            return new Sequence(target, duration, t =>
            {
                Vector3 p = Lerp(start, endValue, t);
                float s = t * jumps;
                float f = t >= 1f ? 0f : s - (float)System.Math.Floor(s);
                p.y += jumpPower * 4f * f * (1f - f);
                target.position = p;
            });
        }
    }
}

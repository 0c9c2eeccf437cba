// DOTween stand-in (DG.Tweening): the shortcuts that src/ calls. A tween runs in the engine's frame
// on scaled time, from the value at its start to the end value, linearly (the library's own default
// ease is not copied), sets the end value, then calls OnComplete. Kill stops it without OnComplete;
// a tween whose target is destroyed is killed.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum AxisConstraint { None, X, Y }

    public abstract class Tween
    {
        internal UnityEngine.Object target;
        internal float duration, elapsed;
        internal bool active = true;
        internal TweenCallback onComplete;

        public Tween OnComplete(TweenCallback action) { onComplete = action; return this; }
        internal abstract void Apply(float t);
    }

    public static class DOTween
    {
        internal static readonly List<Tween> tweens = new List<Tween>();

        /// A tween started inside an OnComplete advances in the same pass.
        internal static void Update(float dt)
        {
            for (int i = 0; i < tweens.Count; i++)
            {
                Tween t = tweens[i];
                if (!t.active) continue;
                if (!t.target) { t.active = false; continue; }
                t.elapsed += dt;
                bool done = t.elapsed >= t.duration;
                t.Apply(done ? 1 : t.elapsed / t.duration);
                if (!done) continue;
                t.active = false;
                if (t.onComplete != null) t.onComplete();
            }
            tweens.RemoveAll(t => !t.active);
        }

        internal static Tween To(UnityEngine.Object target, Func<Vector3> getter, Action<Vector3> setter, Vector3 end, float duration, AxisConstraint axis = AxisConstraint.None)
        {
            var t = new TweenerCore(getter, setter, end, new VectorOptions { axisConstraint = axis }) { target = target, duration = duration };
            tweens.Add(t);
            return t;
        }
    }

    public static class TweenExtensions
    {
        /// Also on a null tween.
        public static void Kill(this Tween t) { if (t != null) t.active = false; }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.position, v => t.position = v, endValue, duration);
        }
        public static Tween DOMoveX(this Transform t, float endValue, float duration)
        {
            return DOTween.To(t, () => t.position, v => t.position = v, new Vector3(endValue, 0, 0), duration, AxisConstraint.X);
        }
        public static Tween DOMoveY(this Transform t, float endValue, float duration)
        {
            return DOTween.To(t, () => t.position, v => t.position = v, new Vector3(0, endValue, 0), duration, AxisConstraint.Y);
        }
        public static Tween DOScale(this Transform t, Vector3 endValue, float duration)
        {
            return DOTween.To(t, () => t.localScale, v => t.localScale = v, endValue, duration);
        }
        public static Tween DOScaleY(this Transform t, float endValue, float duration)
        {
            return DOTween.To(t, () => t.localScale, v => t.localScale = v, new Vector3(0, endValue, 0), duration, AxisConstraint.Y);
        }
        public static Tween DOFieldOfView(this Camera c, float endValue, float duration)
        {
            return DOTween.To(c, () => new Vector3(c.fieldOfView, 0, 0), v => c.fieldOfView = v.x, new Vector3(endValue, 0, 0), duration);
        }
        public static Tween DOFade(this Image image, float endValue, float duration)
        {
            return DOTween.To(image, () => new Vector3(image.color.a, 0, 0), v => image.color.a = v.x, new Vector3(endValue, 0, 0), duration);
        }
        /// <summary>
        /// Euler angles are interpolated one by one on the transform, while DOTween turns a
        /// Rigidbody by the shortest way by default: from 350 to 10 degrees this turns 340 degrees
        /// back, not 20 forward.
        /// </summary>
        public static Tween DORotate(this Rigidbody rb, Vector3 endValue, float duration)
        {
            return DOTween.To(rb, () => rb.transform.eulerAngles, v => rb.transform.eulerAngles = v, endValue, duration);
        }
    }
}

namespace DG.Tweening.Core
{
    /// The one kind of tween that the stand-in runs: between two Vector3 values, on the axis that its
    /// options name.
    public class TweenerCore : Tween
    {
        readonly Func<Vector3> getter;
        readonly Action<Vector3> setter;
        readonly Vector3 from, to;
        readonly VectorOptions options;

        internal TweenerCore(Func<Vector3> getter, Action<Vector3> setter, Vector3 end, VectorOptions options)
        {
            this.getter = getter;
            this.setter = setter;
            this.options = options;
            // The start value is read when the tween is made, while DOTween reads it when the
            // tween first plays, so here the first Apply undoes any move of the target between the
            // two.
            from = getter();
            to = end;
            if (options.axisConstraint == AxisConstraint.X) to = new Vector3(end.x, from.y, from.z);
            if (options.axisConstraint == AxisConstraint.Y) to = new Vector3(from.x, end.y, from.z);
        }

        internal override void Apply(float t)
        {
            Vector3 v = Vector3.LerpUnclamped(from, to, t), now = getter();
            if (options.axisConstraint == AxisConstraint.X) now.x = v.x;
            else if (options.axisConstraint == AxisConstraint.Y) now.y = v.y;
            else now = v;
            setter(now);
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    public struct VectorOptions { public AxisConstraint axisConstraint; }
}

// A small working replacement of the DOTween calls the scripts make (DG.Tweening): tweens of a float, vector, colour
// or rotation that advance once a frame by Time.deltaTime, with delay, ease, loops and a completion callback.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// This stub has only these five of DOTween's many ease types.
    /// </summary>
    public enum Ease { Unset, Linear, OutQuad, InOutExpo, OutCirc }

    public enum LoopType { Restart, Yoyo }

    public abstract class Tween
    {
        internal object target;
        internal float duration, delay, elapsed;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType;
        internal TweenCallback onComplete;
        internal bool started, killed;

        internal abstract void Begin();
        internal abstract void Apply(float t);

        // Returns false once the tween has ended.
        internal bool Advance(float dt)
        {
            elapsed += dt;
            if (elapsed < delay) return true;
            if (!started) { started = true; Begin(); }
            float p = duration > 0 ? (elapsed - delay) / duration : float.MaxValue;
            int loop = (int)p;
            if (loops != -1 && loop >= loops)
            {
                Apply(loopType == LoopType.Yoyo && loops % 2 == 0 ? 0 : 1);
                return false;
            }
            float t = p - loop;
            if (loopType == LoopType.Yoyo && loop % 2 == 1) t = 1 - t;
            Apply(Evaluate(t));
            return true;
        }

        private float Evaluate(float t)
        {
            switch (ease)
            {
                case Ease.Linear:    return t;
                case Ease.InOutExpo: return t <= 0 ? 0 : t >= 1 ? 1 : t < 0.5f ? MathF.Pow(2, 20 * t - 10) / 2 : (2 - MathF.Pow(2, -20 * t + 10)) / 2;
                case Ease.OutCirc:   return MathF.Sqrt(1 - (t - 1) * (t - 1));
                default:             return 1 - (1 - t) * (1 - t);
            }
        }
    }

    public class Tweener : Tween { internal override void Begin() { } internal override void Apply(float t) { } }

    internal class Tweener<T> : Tweener
    {
        private readonly Func<T> getter;
        private readonly Action<T> setter;
        private readonly Func<T, T, float, T> lerp;
        private readonly T end;
        private T start;

        internal Tweener(object target, Func<T> getter, Action<T> setter, Func<T, T, float, T> lerp, T end, float duration)
        {
            this.target = target; this.getter = getter; this.setter = setter; this.lerp = lerp; this.end = end; this.duration = duration;
        }

        // Starts from the target's value when its delay ends.
        internal override void Begin() => start = getter();
        internal override void Apply(float t) => setter(lerp(start, end, t));
    }

    public static class DOTween
    {
        private static readonly List<Tween> tweens = new List<Tween>();

        /// <summary>
        /// This does nothing here, whereas DOTween sizes its tween pools from these counts.
        /// </summary>
        public static void SetTweensCapacity(int tweenersCapacity, int sequencesCapacity) { }

        internal static T Add<T>(T tween) where T : Tween
        {
            tweens.Add(tween);
            return tween;
        }

        internal static int Kill(object target)
        {
            int count = 0;
            foreach (Tween t in tweens.FindAll(t => t.target == target)) { t.killed = true; tweens.Remove(t); count++; }
            return count;
        }

        internal static void Clear() => tweens.Clear();

        /// <summary>
        /// Tweens move only when the host calls Step, whereas DOTween updates its tweens by itself
        /// every frame.
        /// </summary>
        internal static void Step()
        {
            foreach (Tween t in tweens.ToArray())
            {
                if (t.killed || t.Advance(Time.deltaTime)) continue;
                tweens.Remove(t);
                t.killed = true;
                t.onComplete?.Invoke();
            }
        }
    }

    public static class ShortcutExtensions
    {
        private static Tweener<float> Float(object target, Func<float> get, Action<float> set, float end, float duration) =>
            DOTween.Add(new Tweener<float>(target, get, set, (a, b, t) => a + (b - a) * t, end, duration));

        private static Tweener<Vector3> Vector(Transform target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            DOTween.Add(new Tweener<Vector3>(target, get, set, (a, b, t) => a + (b - a) * t, end, duration));

        private static Tweener<Quaternion> Rotation(Transform target, Func<Quaternion> get, Action<Quaternion> set, Quaternion end, float duration) =>
            DOTween.Add(new Tweener<Quaternion>(target, get, set, Quaternion.Slerp, end, duration));

        public static Tweener DOFade(this AudioSource target, float endValue, float duration) =>
            Float(target, () => target.volume, v => target.volume = v, endValue, duration);

        public static Tweener DOColor(this Material target, Color endValue, float duration) =>
            DOTween.Add(new Tweener<Color>(target, () => target.color, c => target.color = c, (a, b, t) => new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t), endValue, duration));

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tweener DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        /// <summary>
        /// The snapping argument is ignored here; in DOTween, true rounds the tweened value to
        /// whole numbers.
        /// </summary>
        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false) =>
            Float(target, () => target.localPosition.x, x => target.localPosition = new Vector3(x, target.localPosition.y, target.localPosition.z), endValue, duration);

        // The shortest way to the end rotation, as DOTween's default RotateMode.Fast.
        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration) =>
            target.DOLocalRotateQuaternion(Quaternion.Euler(endValue), duration);

        public static Tweener DOLocalRotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            Rotation(target, () => target.localRotation, q => target.localRotation = q, endValue, duration);

        public static Tweener DORotateQuaternion(this Transform target, Quaternion endValue, float duration) =>
            Rotation(target, () => target.rotation, q => target.rotation = q, endValue, duration);

        // Stops the target's tweens without completing them.
        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target);
        public static int DOKill(this Material target, bool complete = false) => DOTween.Kill(target);
    }

    public static class TweenSettingsExtensions
    {
        public static T SetDelay<T>(this T t, float delay) where T : Tween { t.delay = delay; return t; }
        public static T SetEase<T>(this T t, Ease ease) where T : Tween { t.ease = ease == Ease.Unset ? Ease.OutQuad : ease; return t; }
        public static T SetLoops<T>(this T t, int loops, LoopType loopType) where T : Tween { t.loops = loops; t.loopType = loopType; return t; }
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }
    }
}

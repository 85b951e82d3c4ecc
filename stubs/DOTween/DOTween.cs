// Stand-in for DOTween (the DG.Tweening tweening library). Not the real library: a small plain
// replacement with the members the game calls. Tweens play as soon as they are made and advance
// each frame by Time.deltaTime, driven by one hidden MonoBehaviour.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// Only some easings are here; DOTween's own Ease also has Unset, the Sine, Expo, Circ and
    /// Elastic families, Flash and others.
    /// </summary>
    public enum Ease
    {
        Linear, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic,
        InBack, OutBack, InOutBack, InBounce, OutBounce, InOutBounce
    }

    public enum RotateMode { Fast, FastBeyond360, WorldAxisAdd, LocalAxisAdd }

    public abstract class Tween
    {
        // Frame times are sums of 1/60 s; this absorbs their rounding at the end of a tween.
        internal const float Epsilon = 1e-4f;

        internal float duration;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal TweenCallback onComplete;
        internal bool started, complete, killed, sequenced;
        float elapsed;
        int loopShown;

        public void Kill()
        {
            killed = true;
            OnKill();
        }

        public bool IsPlaying() { return !killed && !complete; }

        internal virtual void OnKill() { }

        // A new loop begins.
        internal virtual void OnRestart() { }

        internal virtual bool TargetAlive { get { return true; } }

        // Takes the start values, the first time the tween is played.
        internal abstract void Startup();

        // Shows the tween at a time within one loop, from 0 to duration.
        internal abstract void Render(float time);

        // The length a tween takes inside a sequence: endless loops count as one.
        internal float SequencedDuration { get { return loops > 1 ? duration * loops : duration; } }

        internal void EnsureStarted()
        {
            if (started) return;
            started = true;
            Startup();
        }

        // Shows the tween at a time counted over all its loops (restarting at each loop).
        internal void RenderLooped(float total)
        {
            if (duration <= 0f || total >= SequencedDuration)
            {
                Render(duration);
                return;
            }
            int loop = (int)(total / duration);
            if (loop != loopShown)
            {
                loopShown = loop;
                OnRestart();
            }
            Render(total - loop * duration);
        }

        internal void Complete()
        {
            complete = true;
            if (onComplete != null) onComplete();
        }

        // Moves a free-standing tween on by dt; true once it has finished.
        internal bool Advance(float dt)
        {
            EnsureStarted();
            elapsed += dt;
            if (loops < 0)
            {
                if (duration > 0f && elapsed >= duration)
                {
                    elapsed %= duration;
                    OnRestart();
                }
                Render(duration > 0f ? elapsed : 0f);
                return false;
            }
            if (elapsed + Epsilon < duration * loops)
            {
                RenderLooped(elapsed);
                return false;
            }
            Render(duration);
            Complete();
            return true;
        }
    }

    public abstract class Tweener : Tween
    {
        internal UnityEngine.Object target;

        internal override bool TargetAlive { get { return target != null; } }

        // From(): jumps to the given value now and tweens back to the current one.
        internal abstract void SwapToFrom();
    }

    sealed class ValueTweener<T> : Tweener
    {
        readonly Func<T> getter;
        readonly Action<T> setter;
        readonly T endValue;
        readonly Func<T, T, T> resolveEnd;
        readonly Func<T, T, float, T> lerp;
        T from, to;
        bool fromSet;

        internal ValueTweener(UnityEngine.Object target, float duration, Func<T> getter, Action<T> setter, T endValue,
            Func<T, T, T> resolveEnd, Func<T, T, float, T> lerp)
        {
            this.target = target;
            this.duration = duration;
            this.getter = getter;
            this.setter = setter;
            this.endValue = endValue;
            this.resolveEnd = resolveEnd;
            this.lerp = lerp;
        }

        internal override void Startup()
        {
            if (fromSet) return;
            from = getter();
            to = resolveEnd(from, endValue);
        }

        internal override void SwapToFrom()
        {
            T current = getter();
            from = resolveEnd(current, endValue);
            to = current;
            fromSet = true;
            setter(from);
        }

        internal override void Render(float time)
        {
            float p = duration > 0f ? EaseMath.Evaluate(ease, time / duration) : 1f;
            setter(lerp(from, to, p));
        }
    }

    /// <summary>
    /// Only Append is offered here; DOTween's own sequences also have Join, Insert, Prepend,
    /// AppendInterval and callback steps.
    /// </summary>
    public sealed class Sequence : Tween
    {
        sealed class Entry
        {
            internal Tween tween;
            internal float start;
            internal bool done;
        }

        readonly List<Entry> entries = new List<Entry>();

        // A sequence's ease runs over its whole timeline; it is Linear unless set.
        internal Sequence() { ease = Ease.Linear; }

        public Sequence Append(Tween tween)
        {
            if (tween == null || tween == this || tween.sequenced) return this;
            tween.sequenced = true;
            entries.Add(new Entry { tween = tween, start = duration });
            duration += tween.SequencedDuration;
            return this;
        }

        internal override void OnKill()
        {
            foreach (Entry entry in entries) entry.tween.Kill();
        }

        internal override void Startup() { }

        internal override void Render(float time)
        {
            float t = duration > 0f ? duration * Mathf.Clamp01(EaseMath.Evaluate(ease, time / duration)) : 0f;
            foreach (Entry entry in entries)
            {
                Tween tween = entry.tween;
                if (entry.done || tween.killed) continue;
                if (t < entry.start) break;
                if (!tween.TargetAlive)
                {
                    tween.killed = true;
                    continue;
                }
                tween.EnsureStarted();
                float local = t - entry.start;
                if (local + Epsilon < tween.SequencedDuration)
                {
                    tween.RenderLooped(local);
                    continue;
                }
                tween.Render(tween.duration);
                entry.done = true;
                tween.Complete();
            }
        }

        // A new loop of the sequence: the parts go back to their start, the first part last.
        internal override void OnRestart()
        {
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                Entry entry = entries[i];
                if (entry.tween.started && !entry.tween.killed && entry.tween.TargetAlive) entry.tween.Render(0f);
                entry.done = false;
                entry.tween.complete = false;
            }
        }
    }

    /// <summary>
    /// DOTween's own DOTween class also has a public To(getter, setter, endValue, duration), Init
    /// and KillAll; here only Sequence is public and To is internal, taking a target and resolver
    /// arguments.
    /// </summary>
    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            TweenDriver.Add(sequence);
            return sequence;
        }

        internal static Tweener To<T>(UnityEngine.Object target, float duration, Func<T> getter, Action<T> setter, T endValue,
            Func<T, T, T> resolveEnd, Func<T, T, float, T> lerp)
        {
            var tweener = new ValueTweener<T>(target, duration, getter, setter, endValue, resolveEnd, lerp);
            TweenDriver.Add(tweener);
            return tweener;
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            if (t != null) t.ease = ease;
            return t;
        }

        // -1 loops forever; each loop restarts from the start value.
        public static T SetLoops<T>(this T t, int loops) where T : Tween
        {
            if (t != null) t.loops = loops == 0 ? 1 : loops;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t != null) t.onComplete = action;
            return t;
        }

        public static T From<T>(this T t) where T : Tweener
        {
            if (t != null && !t.killed && t.TargetAlive) t.SwapToFrom();
            return t;
        }

        // Tweens here start playing when they are made and are never paused, so there is nothing to resume.
        public static T Play<T>(this T t) where T : Tween
        {
            return t;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () => target.localScale, v => target.localScale = v,
                new Vector3(endValue, endValue, endValue), (start, end) => end, LerpVector);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () => target.localPosition.y, v =>
            {
                Vector3 p = target.localPosition;
                p.y = v;
                target.localPosition = p;
            }, endValue, (start, end) => end, LerpFloat);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            Func<Vector3, Vector3, Vector3> resolve;
            // WorldAxisAdd is handled like LocalAxisAdd here, adding the value to
            // localEulerAngles; DOTween itself rotates about the world axes in that mode.
            if (mode == RotateMode.LocalAxisAdd || mode == RotateMode.WorldAxisAdd) resolve = (start, by) => start + by;
            else if (mode == RotateMode.FastBeyond360) resolve = (start, end) => end;
            else resolve = (start, end) => start + new Vector3(DeltaAngle(start.x, end.x), DeltaAngle(start.y, end.y), DeltaAngle(start.z, end.z));
            return DOTween.To(target, duration, () => target.localEulerAngles, v => target.localEulerAngles = v, endValue, resolve, LerpVector);
        }

        public static Tweener DOFade(this Image target, float endValue, float duration) { return Fade(target, endValue, duration); }

        public static Tweener DOFade(this Text target, float endValue, float duration) { return Fade(target, endValue, duration); }

        static Tweener Fade(Graphic target, float endValue, float duration)
        {
            return DOTween.To(target, duration, () => target.color.a, v =>
            {
                Color c = target.color;
                c.a = v;
                target.color = c;
            }, endValue, (start, end) => end, LerpFloat);
        }

        static float LerpFloat(float a, float b, float p) { return a + (b - a) * p; }

        static Vector3 LerpVector(Vector3 a, Vector3 b, float p) { return a + (b - a) * p; }

        static float DeltaAngle(float from, float to)
        {
            float d = (to - from) % 360f;
            if (d > 180f) d -= 360f;
            if (d <= -180f) d += 360f;
            return d;
        }
    }

    static class EaseMath
    {
        const float Overshoot = 1.70158f;

        internal static float Evaluate(Ease ease, float p)
        {
            p = Mathf.Clamp01(p);
            switch (ease)
            {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.OutQuad: return p * (2f - p);
                case Ease.InOutQuad: return p < 0.5f ? 2f * p * p : 1f - 2f * (1f - p) * (1f - p);
                case Ease.InCubic: return p * p * p;
                case Ease.OutCubic: return 1f - (1f - p) * (1f - p) * (1f - p);
                case Ease.InOutCubic: return p < 0.5f ? 4f * p * p * p : 1f - 4f * (1f - p) * (1f - p) * (1f - p);
                case Ease.InBack: return p * p * ((Overshoot + 1f) * p - Overshoot);
                case Ease.OutBack:
                {
                    float q = p - 1f;
                    return q * q * ((Overshoot + 1f) * q + Overshoot) + 1f;
                }
                case Ease.InOutBack:
                {
                    float s = Overshoot * 1.525f;
                    float q = p * 2f;
                    if (q < 1f) return 0.5f * (q * q * ((s + 1f) * q - s));
                    q -= 2f;
                    return 0.5f * (q * q * ((s + 1f) * q + s) + 2f);
                }
                case Ease.InBounce: return 1f - OutBounce(1f - p);
                case Ease.OutBounce: return OutBounce(p);
                case Ease.InOutBounce: return p < 0.5f ? 0.5f * (1f - OutBounce(1f - 2f * p)) : 0.5f * OutBounce(2f * p - 1f) + 0.5f;
                default: return p;
            }
        }

        static float OutBounce(float p)
        {
            if (p < 1f / 2.75f) return 7.5625f * p * p;
            if (p < 2f / 2.75f)
            {
                p -= 1.5f / 2.75f;
                return 7.5625f * p * p + 0.75f;
            }
            if (p < 2.5f / 2.75f)
            {
                p -= 2.25f / 2.75f;
                return 7.5625f * p * p + 0.9375f;
            }
            p -= 2.625f / 2.75f;
            return 7.5625f * p * p + 0.984375f;
        }
    }

    // The hidden object that moves every free-standing tween on, once a frame.
    sealed class TweenDriver : MonoBehaviour
    {
        static TweenDriver current;
        static readonly List<Tween> tweens = new List<Tween>();

        internal static void Add(Tween tween)
        {
            if (current == null)
            {
                tweens.Clear();
                current = EngineHost.Hidden<TweenDriver>("[DOTween]");
            }
            tweens.Add(tween);
        }

        void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween tween in tweens.ToArray())
            {
                bool finished;
                if (tween.killed || tween.complete || tween.sequenced) finished = true;
                else if (!tween.TargetAlive)
                {
                    tween.killed = true;
                    finished = true;
                }
                else
                {
                    try { finished = tween.Advance(dt); }
                    catch (Exception e)
                    {
                        EngineHost.HandleException(e);
                        tween.killed = true;
                        finished = true;
                    }
                }
                if (finished) tweens.Remove(tween);
            }
        }
    }
}

namespace DG.Tweening.Plugins.Options
{
    // The game imports this namespace without using anything from it.
    public struct NoOptions { }
}

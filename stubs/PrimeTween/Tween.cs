// Stand-in for PrimeTween's Tween (no Unity here): a handle to a tween on a transform or a custom value,
// run by the shared TweenRunner; the start value is read when the tween starts, after its delay.
using System;
using UnityEngine;

namespace PrimeTween
{
    public readonly struct Tween
    {
        private readonly TweenCore core;

        private Tween(TweenCore core) => this.core = core;

        public bool isAlive => core != null && core.Alive;

        /// <summary>Stops where it is, without calling OnComplete.</summary>
        public void Stop()
        {
            if (core != null) core.Alive = false;
        }

        /// <summary>Jumps to the end value and calls OnComplete.</summary>
        public void Complete() => core?.Complete();

        public Tween OnComplete(Action onComplete)
        {
            if (isAlive) core.Completed += onComplete;
            return this;
        }

        /// <summary>
        /// Only end-value overloads exist here, and each extra cycle restarts from the start value.
        /// PrimeTween also has start-value and TweenSettings overloads and a cycleMode argument
        /// (Yoyo, Rewind, Incremental).
        /// </summary>
        public static Tween Position(Transform target, Vector3 endValue, float duration, Ease ease = Ease.Default, int cycles = 1,
            float startDelay = 0f, bool useUnscaledTime = false)
            => Vector(target, t => t.position, (t, v) => t.position = v, endValue, duration, ease, cycles, startDelay, useUnscaledTime);

        public static Tween LocalPosition(Transform target, Vector3 endValue, float duration, Ease ease = Ease.Default, int cycles = 1,
            float startDelay = 0f, bool useUnscaledTime = false)
            => Vector(target, t => t.localPosition, (t, v) => t.localPosition = v, endValue, duration, ease, cycles, startDelay, useUnscaledTime);

        public static Tween Scale(Transform target, Vector3 endValue, float duration, Ease ease = Ease.Default, int cycles = 1,
            float startDelay = 0f, bool useUnscaledTime = false)
            => Vector(target, t => t.localScale, (t, v) => t.localScale = v, endValue, duration, ease, cycles, startDelay, useUnscaledTime);

        public static Tween Custom(float startValue, float endValue, float duration, Action<float> onValueChange, Ease ease = Ease.Default,
            int cycles = 1, float startDelay = 0f, bool useUnscaledTime = false)
        {
            if (onValueChange == null) return default;
            var core = Make(duration, ease, cycles, startDelay, useUnscaledTime);
            core.Apply = t => onValueChange(TweenCore.Lerp(startValue, endValue, t));
            TweenRunner.Add(core);
            return new Tween(core);
        }

        private static Tween Vector(Transform target, Func<Transform, Vector3> get, Action<Transform, Vector3> set, Vector3 endValue,
            float duration, Ease ease, int cycles, float startDelay, bool useUnscaledTime)
        {
            if (target == null)
            {
                Debug.LogError("[PrimeTween] The tween's target is null or destroyed.");
                return default;
            }
            var core = Make(duration, ease, cycles, startDelay, useUnscaledTime);
            Vector3 start = default;
            core.Target = target;
            core.HasTarget = true;
            core.Begin = () => start = get(target);
            core.Apply = t => set(target, TweenCore.Lerp(start, endValue, t));
            TweenRunner.Add(core);
            return new Tween(core);
        }

        private static TweenCore Make(float duration, Ease ease, int cycles, float startDelay, bool useUnscaledTime)
            => new TweenCore
            {
                Duration = duration,
                Delay = startDelay,
                Cycles = cycles,
                Unscaled = useUnscaledTime,
                Ease = t => Easing.Evaluate(ease, t)
            };
    }
}

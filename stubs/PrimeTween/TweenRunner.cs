// Stand-in for the update loop of PrimeTween and DOTween (no Unity here): a hidden runner object whose
// Update advances every live tween by the frame's scaled or unscaled time. Shared by both stand-ins.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace PrimeTween
{
    /// <summary>
    /// One tween: waits its delay, reads its start value (Begin), then applies the eased progress each
    /// frame; on its last frame it applies exactly 1 and calls Completed once.
    /// </summary>
    internal sealed class TweenCore
    {
        private const float Epsilon = 1e-4f;

        internal Object Target;
        internal bool HasTarget;
        internal float Duration, Delay;
        internal int Cycles = 1;
        internal bool Unscaled;
        internal Func<float, float> Ease = t => t;
        internal Action Begin;
        internal Action<float> Apply;
        internal Action Completed;
        internal bool Alive = true;
        internal int CreatedFrame;
        private bool started;
        private float elapsed;
        private int cyclesDone;

        internal void Advance(float dt)
        {
            if (HasTarget && !Target)
            {
                Alive = false;
                return;
            }
            elapsed += dt;
            if (!started)
            {
                if (elapsed < Delay - Epsilon) return;
                elapsed = Mathf.Max(0f, elapsed - Delay);
                Start();
            }
            while (Alive && elapsed >= Duration - Epsilon)
            {
                if (Cycles >= 0 && ++cyclesDone >= Cycles)
                {
                    Complete();
                    return;
                }
                // Another cycle (restart): back to the start value.
                elapsed = Duration > 0f ? elapsed - Duration : 0f;
                if (Duration <= 0f) return;
            }
            Apply(Ease(elapsed / Duration));
        }

        private void Start()
        {
            started = true;
            Begin?.Invoke();
        }

        /// <summary>Jumps to the end value and calls Completed.</summary>
        internal void Complete()
        {
            if (!Alive) return;
            if (HasTarget && !Target)
            {
                Alive = false;
                return;
            }
            if (!started) Start();
            Alive = false;
            Apply(1f);
            Completed?.Invoke();
        }

        internal static float Lerp(float a, float b, float t) => t == 1f ? b : a + (b - a) * t;

        internal static Vector3 Lerp(Vector3 a, Vector3 b, float t) => t == 1f ? b : Vector3.LerpUnclamped(a, b, t);
    }

    internal sealed class TweenRunner : MonoBehaviour
    {
        private static readonly List<TweenCore> tweens = new List<TweenCore>();
        private static TweenRunner runner;

        static TweenRunner() => Host.OnReset(() =>
        {
            tweens.Clear();
            runner = null;
        });

        /// <summary>Starts running the tween from the next frame on.</summary>
        internal static void Add(TweenCore tween)
        {
            if (!runner)
            {
                var go = new GameObject("[Tween Runner]") { hideFlags = HideFlags.HideAndDontSave };
                DontDestroyOnLoad(go);
                runner = go.AddComponent<TweenRunner>();
            }
            tween.CreatedFrame = Time.frameCount;
            tweens.Add(tween);
        }

        /// <summary>Stops the live tweens on the target, without calling their completion.</summary>
        internal static void Kill(Object target)
        {
            foreach (TweenCore tween in tweens)
            {
                if (tween.HasTarget && tween.Target == target) tween.Alive = false;
            }
        }

        private void Update()
        {
            foreach (TweenCore tween in tweens.ToArray())
            {
                if (!tween.Alive || tween.CreatedFrame == Time.frameCount) continue;
                try
                {
                    tween.Advance(tween.Unscaled ? Time.unscaledDeltaTime : Time.deltaTime);
                }
                catch (Exception e)
                {
                    tween.Alive = false;
                    Debug.LogException(e);
                }
            }
            tweens.RemoveAll(t => !t.Alive);
        }
    }
}

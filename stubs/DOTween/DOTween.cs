// Stand-in for DOTween (DG.Tweening; no Unity here): DOFade on an AudioSource's volume, OnComplete and DOKill,
// run by the shared tween runner with DOTween's default OutQuad ease on scaled time.
using UnityEngine;
using PrimeTween;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal TweenCore Core;
    }

    public class Tweener : Tween
    {
    }

    public static class ShortcutExtensions
    {
        /// <summary>Fades the volume from its value when the tween starts to endValue.</summary>
        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            float start = 0f;
            var core = new TweenCore
            {
                Target = target,
                HasTarget = true,
                Duration = duration,
                Ease = t => Easing.Evaluate(PrimeTween.Ease.OutQuad, t)
            };
            core.Begin = () => start = target.volume;
            core.Apply = t => target.volume = TweenCore.Lerp(start, endValue, t);
            TweenRunner.Add(core);
            return new Tweener { Core = core };
        }

        /// <summary>Kills the target's running tweens without completing them.</summary>
        public static void DOKill(this Component target) => TweenRunner.Kill(target);
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Sets the callback run when the tween completes (replacing any earlier one).</summary>
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            if (t?.Core != null) t.Core.Completed = action == null ? null : () => action();
            return t;
        }
    }
}

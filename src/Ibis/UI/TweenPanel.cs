using PrimeTween;
using UnityEngine;

namespace Ibis.UI
{
    /// <summary>
    /// A panel shown and hidden by fading its CanvasGroup's alpha, or at once.
    /// </summary>
    [RequireComponent(typeof(CanvasGroup))]
    public class TweenPanel : MonoBehaviour
    {
        [SerializeField] private float duration = 0.5f;

        private CanvasGroup canvasGroup;
        private Tween fade;

        private void Awake()
        {
            Setup();
        }

        private void Setup()
        {
            if (canvasGroup == null)
            {
                canvasGroup = GetComponent<CanvasGroup>();
            }
        }

        public void Show()
        {
            FadeTo(1f);
        }

        public void Hide()
        {
            FadeTo(0f);
        }

        public void ShowInstant()
        {
            SetAlpha(1f);
        }

        public void HideInstant()
        {
            SetAlpha(0f);
        }

        /// <summary>
        /// Starts from the current alpha, so a fade that interrupts another carries on from where
        /// that one stopped.
        /// </summary>
        private void FadeTo(float alpha)
        {
            Setup();
            fade.Stop();
            fade = Tween.Custom(canvasGroup.alpha, alpha, duration: duration, ease: Ease.Linear,
                onValueChange: value => canvasGroup.alpha = value);
        }

        private void SetAlpha(float alpha)
        {
            Setup();
            fade.Stop();
            canvasGroup.alpha = alpha;
        }
    }
}

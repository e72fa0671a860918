/*
 * Changes the volume of one audio bus through the AudioManager singleton, either at once or over
 * time. A play scales the inspector target volume by the feedback intensity. It then either sets
 * the bus directly or starts a coroutine on the owning player that steps the volume from a start
 * value to the target along a curve. The tween's start value, elapsed time and coroutine handle
 * live in private fields, so only one tween per feedback runs at a time. Stopping the feedback
 * cancels that coroutine.
 */
using System.Collections;
using MoreMountains.Feedbacks;
using TorriVel.Framework.Feedbacks;
using UnityEngine;

namespace TorriVel.Framework.Feedbacks
{
    [AddComponentMenu("")]
    [FeedbackPath("Audio/FMOD Bus Volume")]
    [FeedbackHelp("Controls the volume of FMOD audio buses through AudioManager. Use this for fading music, muting SFX during cutscenes, etc.")]
    public class MMF_FMODBusVolume : MMF_Feedback
    {
        /// <summary>
        /// Picks which bus is driven; Custom routes to a bus by the path in CustomBusPath instead
        /// of one of the fixed AudioManager setters.
        /// </summary>
        public enum AudioBus
        {
            Master,
            Music,
            SFX,
            Ambience,
            Custom
        }

        public static bool FeedbackTypeAuthorized = true;

        [MMFInspectorGroup("Bus Target", true, 12)]
        [Tooltip("El bus de audio a controlar.")]
        public AudioBus TargetBus = AudioBus.Master;

        /// <summary>
        /// Used only when TargetBus is Custom, both for setting the volume and for reading the
        /// tween's start value.
        /// </summary>
        [Tooltip("Ruta del bus personalizado (ej: 'bus:/SFX/Weapons').")]
        [MMFEnumCondition("TargetBus", (int)AudioBus.Custom)]
        public string CustomBusPath = "bus:/";

        [MMFInspectorGroup("Volume", true, 57)]
        [Tooltip("Volumen objetivo (0-1).")]
        [Range(0f, 1f)]
        public float TargetVolume = 1f;

        [MMFInspectorGroup("Tween", true, 58)]
        [Tooltip("Si es true, interpola el volumen gradualmente.")]
        public bool UseTween = false;

        [Tooltip("Duración de la interpolación.")]
        [MMFCondition("UseTween", true)]
        public float TweenDuration = 1f;

        [Tooltip("Curva de animación para la interpolación.")]
        [MMFCondition("UseTween", true)]
        public AnimationCurve TweenCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        [Tooltip("Si es true, usa un valor inicial personalizado.")]
        [MMFCondition("UseTween", true)]
        public bool UseCustomStartValue = false;

        [Tooltip("Valor inicial personalizado.")]
        [MMFCondition("UseCustomStartValue", true)]
        [Range(0f, 1f)]
        public float CustomStartValue = 1f;

        private float tweenStartVolume;
        private float tweenElapsedTime;
        private Coroutine tweenCoroutine;

        /// <summary>
        /// Reports the tween length to the player so its timing accounts for the fade; an instant
        /// set reports zero.
        /// </summary>
        public override float FeedbackDuration => UseTween ? TweenDuration : 0f;

        // ===== PLAY =====
        protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (!Active || !FeedbackTypeAuthorized) return;

            #region Comprobacion de Instancia

            if (AudioManager.Instance == null)
            {
                Debug.LogWarning("[MMF_FMODBusVolume] AudioManager not found!");
                return;
            }

            #endregion

            // Intensity scales the target and is not clamped here, e.g. TargetVolume 0.8 at
            // intensity 0.5 sends 0.4, while intensity 1.5 would send 1.2.
            float targetVol = TargetVolume * feedbacksIntensity;

            if (UseTween)
            {
                StartTween(targetVol);
                return;
            }
            SetBusVolume(targetVol);
        }

        /// <summary>
        /// Routes one volume value to the setter that matches TargetBus. The tween calls it every
        /// frame, so it checks the singleton again in case the manager goes away mid-fade.
        /// </summary>
        private void SetBusVolume(float volume)
        {
            #region Comprobacion de Instancia

            if (AudioManager.Instance == null) return;

            #endregion

            switch (TargetBus)
            {
                case AudioBus.Master:
                    AudioManager.Instance.SetMasterVolume(volume);
                    break;
                case AudioBus.Music:
                    AudioManager.Instance.SetMusicVolume(volume);
                    break;
                case AudioBus.SFX:
                    AudioManager.Instance.SetSFXVolume(volume);
                    break;
                case AudioBus.Ambience:
                    AudioManager.Instance.SetAmbienceVolume(volume);
                    break;
                case AudioBus.Custom:
                    AudioManager.Instance.SetBusVolume(CustomBusPath, volume);
                    break;
            }
        }

        /// <summary>
        /// Supplies the tween's start value when no custom start is set. It returns 1 when there is
        /// no AudioManager, and the switch fallback also gives 1 for any value outside the enum.
        /// </summary>
        private float GetCurrentBusVolume()
        {
            #region Comprobacion de Instancia

            if (AudioManager.Instance == null) return 1f;

            #endregion

            return TargetBus switch
                   {
                       AudioBus.Master    => AudioManager.Instance.MasterVolume,
                       AudioBus.Music     => AudioManager.Instance.MusicVolume,
                       AudioBus.SFX       => AudioManager.Instance.SFXVolume,
                       AudioBus.Ambience  => AudioManager.Instance.AmbienceVolume,
                       AudioBus.Custom    => AudioManager.Instance.GetBusVolume(CustomBusPath),
                       _                  => 1f
                   };
        }

        private void StartTween(float targetVolume)
        {
            // Cancels a fade still running from an earlier play so two coroutines don't write the
            // same bus in alternating frames.
            if (tweenCoroutine != null) Owner.StopCoroutine(tweenCoroutine);

            // The start value is captured once, here, so a later play begins from wherever the bus
            // currently sits, including partway through a cancelled fade.
            tweenStartVolume = UseCustomStartValue ? CustomStartValue : GetCurrentBusVolume();
            tweenElapsedTime = 0f;

            tweenCoroutine = Owner.StartCoroutine(TweenCoroutine(targetVolume));
        }

        /// <summary>
        /// Each frame adds scaled deltaTime, so a time scale of zero pauses the fade. Example:
        /// start 1, target 0.4, duration 2, ease-in-out curve; at 1 s normalized time is 0.5, the
        /// curve gives 0.5, and the bus is set to 0.7.
        /// </summary>
        private IEnumerator TweenCoroutine(float targetVolume)
        {
            // With a TweenDuration of zero or less the loop never runs and the division below is
            // never reached; the target is applied straight away after the loop.
            while (tweenElapsedTime < TweenDuration)
            {
                tweenElapsedTime += Time.deltaTime;
                float normalizedTime = Mathf.Clamp01(tweenElapsedTime / TweenDuration);
                float curveValue = TweenCurve.Evaluate(normalizedTime);

                float currentValue = Mathf.Lerp(tweenStartVolume, targetVolume, curveValue);
                SetBusVolume(currentValue);

                yield return null;
            }

            // Writes the exact target after the loop, since the last frame's value depends on how
            // far deltaTime overshot.
            SetBusVolume(targetVolume);
            tweenCoroutine = null;
        }

        /// <summary>
        /// Stopping only halts the coroutine and leaves the bus at whatever value the last frame
        /// set; instant sets have nothing to undo.
        /// </summary>
        protected override void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (tweenCoroutine != null)
            {
                Owner.StopCoroutine(tweenCoroutine);
                tweenCoroutine = null;
            }
        }
    }
}

/*
 * Sets one named FMOD parameter on an ExtendedEventEmitter, on a StudioEventEmitter, or globally,
 * by numeric value or by label. Initialization can fill in a missing emitter of the selected kind
 * from the owner or its children. A play picks the value: a label is applied at once, while a
 * number may be randomized between MinValue and MaxValue and either set directly or tweened. The
 * tween runs as a coroutine on the owning player and steps from a start value to the target,
 * calling the same setter each frame. Tween state sits in private fields shared by StartTween, the
 * coroutine and the stop handler, and IsPlayingTween exposes it.
 */
using System.Collections;
using FMODUnity;
using MoreMountains.Feedbacks;
using TorriVel.Framework.Audio;
using TorriVel.Framework.Feedbacks;
using UnityEngine;

namespace TorriVel.Framework.Feedbacks
{
    [AddComponentMenu("")]
    [FeedbackPath("Audio/FMOD Set Parameter")]
    [FeedbackHelp("Sets a parameter on an FMOD event emitter or globally. Use this for dynamic audio changes like music intensity, environment states, etc.")]
    public class MMF_FMODParameter : MMF_Feedback
    {
        /// <summary>
        /// Global writes go through AudioManager when it exists and fall back to the FMOD Studio
        /// system otherwise, so global parameters still work without the manager.
        /// </summary>
        public enum ParameterTargetType
        {
            ExtendedEmitter,
            StudioEventEmitter,
            GlobalParameter
        }

        /// <summary>
        /// Label values bypass randomization and tweening entirely, since only numeric values can
        /// be interpolated.
        /// </summary>
        public enum ParameterValueType
        {
            Float,
            Label
        }

        public static bool FeedbackTypeAuthorized = true;

        [MMFInspectorGroup("Target", true, 12)]
        [Tooltip("Tipo de objetivo para el parámetro.")]
        public ParameterTargetType TargetType = ParameterTargetType.ExtendedEmitter;

        [Tooltip("El ExtendedEventEmitter objetivo.")]
        [MMFEnumCondition("TargetType", (int)ParameterTargetType.ExtendedEmitter)]
        public ExtendedEventEmitter TargetExtendedEmitter;

        [Tooltip("El StudioEventEmitter objetivo.")]
        [MMFEnumCondition("TargetType", (int)ParameterTargetType.StudioEventEmitter)]
        public StudioEventEmitter TargetStudioEmitter;

        [Tooltip("Si es true, buscará el emitter en el Owner.")]
        public bool FindInOwner = true;

        [MMFInspectorGroup("Parameter", true, 57)]
        [Tooltip("Nombre del parámetro FMOD.")]
        public string ParameterName;

        [Tooltip("Tipo de valor del parámetro.")]
        public ParameterValueType ValueType = ParameterValueType.Float;

        [Tooltip("Valor numérico del parámetro.")]
        [MMFEnumCondition("ValueType", (int)ParameterValueType.Float)]
        public float ParameterValue = 0f;

        [Tooltip("Label del parámetro (para parámetros discretos).")]
        [MMFEnumCondition("ValueType", (int)ParameterValueType.Label)]
        public string ParameterLabel;

        [MMFInspectorGroup("Randomization", true, 58)]
        [Tooltip("Si es true, randomiza el valor entre min y max.")]
        [MMFEnumCondition("ValueType", (int)ParameterValueType.Float)]
        public bool RandomizeValue = false;

        [Tooltip("Valor mínimo para randomización.")]
        [MMFCondition("RandomizeValue", true)]
        public float MinValue = 0f;

        [Tooltip("Valor máximo para randomización.")]
        [MMFCondition("RandomizeValue", true)]
        public float MaxValue = 1f;

        [MMFInspectorGroup("Tween", true, 59)]
        [Tooltip("Si es true, interpola el valor gradualmente.")]
        [MMFEnumCondition("ValueType", (int)ParameterValueType.Float)]
        public bool UseTween = false;

        [Tooltip("Duración de la interpolación.")]
        [MMFCondition("UseTween", true)]
        public float TweenDuration = 1f;

        [Tooltip("Curva de animación para la interpolación.")]
        [MMFCondition("UseTween", true)]
        public AnimationCurve TweenCurve = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

        [Tooltip("Valor inicial para la interpolación (si no se usa el valor actual).")]
        [MMFCondition("UseTween", true)]
        public bool UseCustomStartValue = false;

        [Tooltip("Valor inicial personalizado.")]
        [MMFCondition("UseCustomStartValue", true)]
        public float CustomStartValue = 0f;

        public override float FeedbackDuration => UseTween ? TweenDuration : 0f;

        /// <summary>
        /// Tells the player that this feedback's output varies between plays whenever randomization
        /// is on.
        /// </summary>
        public override bool HasRandomness => RandomizeValue;

        /// <summary>
        /// True from StartTween until the coroutine finishes or the feedback is stopped; instant
        /// sets never change it.
        /// </summary>
        public bool IsPlayingTween => isTweening;

        private float tweenStartValue;
        private float tweenTargetValue;
        private float tweenElapsedTime;
        private bool isTweening;
        private Coroutine tweenCoroutine;

        /// <summary>
        /// Only the emitter type matching TargetType is searched for, and only when that field is
        /// empty. Changing TargetType after initialization therefore does not trigger a new search.
        /// </summary>
        protected override void CustomInitialization(MMF_Player owner)
        {
            base.CustomInitialization(owner);

            if (FindInOwner && owner != null)
            {
                if (TargetType == ParameterTargetType.ExtendedEmitter && TargetExtendedEmitter == null)
                {
                    TargetExtendedEmitter = owner.GetComponent<ExtendedEventEmitter>();
                    if (TargetExtendedEmitter == null)
                    {
                        TargetExtendedEmitter = owner.GetComponentInChildren<ExtendedEventEmitter>();
                    }
                }
                else if (TargetType == ParameterTargetType.StudioEventEmitter && TargetStudioEmitter == null)
                {
                    TargetStudioEmitter = owner.GetComponent<StudioEventEmitter>();
                    if (TargetStudioEmitter == null)
                    {
                        TargetStudioEmitter = owner.GetComponentInChildren<StudioEventEmitter>();
                    }
                }
            }
        }

        // ===== PLAY =====
        protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (!Active || !FeedbackTypeAuthorized) return;

            #region Comprobacion de ParameterName

            if (string.IsNullOrEmpty(ParameterName))
            {
                Debug.LogWarning("[MMF_FMODParameter] No parameter name specified!");
                return;
            }

            #endregion

            // The label branch returns before any value is chosen, so RandomizeValue and UseTween
            // have no effect on labels.
            if (ValueType == ParameterValueType.Label)
            {
                SetParameterByLabel();
                return;
            }

            // A new value is drawn on every play, e.g. Min 0.2 and Max 0.8 can give 0.2, 0.8 or
            // anything between. Feedback intensity is not applied to the value.
            float targetValue = RandomizeValue ? Random.Range(MinValue, MaxValue) : ParameterValue;

            if (UseTween)
            {
                StartTween(targetValue);
            }
            else
            {
                SetParameterValue(targetValue);
            }
        }

        /// <summary>
        /// Each target silently does nothing when its emitter is missing, so a tween toward a
        /// missing emitter runs its full duration without writing anything.
        /// </summary>
        private void SetParameterValue(float value)
        {
            switch (TargetType)
            {
                case ParameterTargetType.ExtendedEmitter:
                    if (TargetExtendedEmitter != null)
                    {
                        TargetExtendedEmitter.SetParameter(ParameterName, value, false);
                    }
                    break;

                case ParameterTargetType.StudioEventEmitter:
                    if (TargetStudioEmitter != null)
                    {
                        TargetStudioEmitter.SetParameter(ParameterName, value);
                    }
                    break;

                case ParameterTargetType.GlobalParameter:
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.SetGlobalParameter(ParameterName, value);
                    }
                    else
                    {
                        // Fallback used only when no AudioManager exists; it goes straight to the
                        // FMOD Studio system.
                        RuntimeManager.StudioSystem.setParameterByName(ParameterName, value);
                    }
                    break;
            }
        }

        /// <summary>
        /// Needs a non-empty label on top of the name checked in the play method.
        /// </summary>
        private void SetParameterByLabel()
        {
            #region Comprobacion de ParameterLabel

            if (string.IsNullOrEmpty(ParameterLabel))
            {
                Debug.LogWarning("[MMF_FMODParameter] No parameter label specified!");
                return;
            }

            #endregion

            switch (TargetType)
            {
                case ParameterTargetType.ExtendedEmitter:
                    if (TargetExtendedEmitter != null)
                    {
                        TargetExtendedEmitter.SetParameterByLabel(ParameterName, ParameterLabel);
                    }
                    break;

                case ParameterTargetType.StudioEventEmitter:
                    // The StudioEventEmitter path writes to its current EventInstance, so nothing
                    // happens unless that instance is valid, for example before the emitter has
                    // started its event.
                    if (TargetStudioEmitter != null && TargetStudioEmitter.EventInstance.isValid())
                    {
                        TargetStudioEmitter.EventInstance.setParameterByNameWithLabel(ParameterName, ParameterLabel);
                    }
                    break;

                case ParameterTargetType.GlobalParameter:
                    if (AudioManager.Instance != null)
                    {
                        AudioManager.Instance.SetGlobalParameterByLabel(ParameterName, ParameterLabel);
                    }
                    else
                    {
                        RuntimeManager.StudioSystem.setParameterByNameWithLabel(ParameterName, ParameterLabel);
                    }
                    break;
            }
        }

        /// <summary>
        /// Gives the tween its start value when no custom one is set. A missing emitter or an
        /// invalid StudioEventEmitter instance falls through to 0, so the tween then starts from 0
        /// and not from the real value.
        /// </summary>
        private float GetCurrentParameterValue()
        {
            switch (TargetType)
            {
                case ParameterTargetType.ExtendedEmitter:
                    if (TargetExtendedEmitter != null)
                    {
                        return TargetExtendedEmitter.GetParameter(ParameterName);
                    }
                    break;

                case ParameterTargetType.StudioEventEmitter:
                    if (TargetStudioEmitter != null && TargetStudioEmitter.EventInstance.isValid())
                    {
                        // The status returned by the FMOD call is ignored; the out value is
                        // returned as it stands.
                        TargetStudioEmitter.EventInstance.getParameterByName(ParameterName, out float value);
                        return value;
                    }
                    break;

                case ParameterTargetType.GlobalParameter:
                    if (AudioManager.Instance != null)
                    {
                        return AudioManager.Instance.GetGlobalParameter(ParameterName);
                    }
                    else
                    {
                        RuntimeManager.StudioSystem.getParameterByName(ParameterName, out float value);
                        return value;
                    }
            }
            return 0f;
        }

        private void StartTween(float targetValue)
        {
            // Cancels a tween still running so the new one alone writes the parameter; the start
            // value below is then read from wherever the old tween left it.
            if (tweenCoroutine != null) Owner.StopCoroutine(tweenCoroutine);

            tweenStartValue = UseCustomStartValue ? CustomStartValue : GetCurrentParameterValue();
            // The target is stored in a field and not passed to the coroutine, so the final write
            // after the loop uses the value chosen on this play.
            tweenTargetValue = targetValue;
            tweenElapsedTime = 0f;
            isTweening = true;

            tweenCoroutine = Owner.StartCoroutine(TweenCoroutine());
        }

        private IEnumerator TweenCoroutine()
        {
            // A duration of zero or less skips the loop and its division and goes straight to the
            // final write. Example: start 0, target 1, duration 2; at 0.5 s the normalized time is
            // 0.25 and the eased curve value is fed to Lerp.
            while (tweenElapsedTime < TweenDuration)
            {
                tweenElapsedTime += Time.deltaTime;
                float normalizedTime = Mathf.Clamp01(tweenElapsedTime / TweenDuration);
                float curveValue = TweenCurve.Evaluate(normalizedTime);

                float currentValue = Mathf.Lerp(tweenStartValue, tweenTargetValue, curveValue);
                SetParameterValue(currentValue);

                yield return null;
            }

            // Asegurar valor final
            SetParameterValue(tweenTargetValue);
            // Cleared only after the final value is written, so IsPlayingTween stays true through
            // the last frame of the tween.
            isTweening = false;
            tweenCoroutine = null;
        }

        /// <summary>
        /// Stopping halts the tween where it is, without writing the target, and resets the flag
        /// that the coroutine would otherwise clear.
        /// </summary>
        protected override void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (tweenCoroutine != null)
            {
                Owner.StopCoroutine(tweenCoroutine);
                tweenCoroutine = null;
                isTweening = false;
            }
        }
    }
}

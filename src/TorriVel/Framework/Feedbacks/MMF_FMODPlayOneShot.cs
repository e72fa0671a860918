/*
 * Plays an FMOD event once, as a MoreMountains feedback, with no handle kept afterwards.
 * CustomPlayFeedback returns early when the feedback is inactive or its type is unauthorized, and
 * it logs a warning when no event is assigned. It then chooses a position and plays the sound in
 * one of two ways. When volume or parameters must be set, it creates an instance, configures it,
 * starts it and releases it; otherwise it calls RuntimeManager.PlayOneShot.
 */
using UnityEngine;
using MoreMountains.Feedbacks;
using FMODUnity;

namespace TorriVel.Framework.Feedbacks
{
    /// <summary>
    /// Feedback de MMFeedbacks que reproduce un evento FMOD como one-shot.
    /// Perfecto para sonidos fire-and-forget que no necesitan control posterior.
    /// </summary>
    [AddComponentMenu("")]
    [FeedbackPath("Audio/FMOD Play One Shot")]
    [FeedbackHelp("Plays an FMOD event as a one-shot sound. Perfect for sound effects that don't need to be controlled after playing.")]
    public class MMF_FMODPlayOneShot : MMF_Feedback
    {
        /// <summary>
        /// This static flag covers every instance of this feedback type; while it is false,
        /// CustomPlayFeedback returns before playing anything.
        /// </summary>
        public static bool FeedbackTypeAuthorized = true;

        #region Inspector Fields

        [MMFInspectorGroup("FMOD Event", true, 57)]
        [Tooltip("La referencia al evento FMOD a reproducir.")]
        public EventReference EventReference;

        [MMFInspectorGroup("Position", true, 58)]
        [Tooltip("Si es true, usa la posición del transform especificado. Si es false, usa la posición del feedback.")]
        public bool UseTargetTransform;

        /// <summary>
        /// This is only checked when the target transform is not used; with its default of true,
        /// the owner's position replaces the position passed in.
        /// </summary>
        [Tooltip("Si es true, usa la posición del Owner del MMF_Player.")]
        public bool UseOwnerPosition = true;

        /// <summary>
        /// If this is null while UseTargetTransform is on, position falls back to the owner or to
        /// the position argument.
        /// </summary>
        [Tooltip("Transform desde donde se reproducirá el sonido (para audio 3D).")]
        [MMFCondition("UseTargetTransform", true)]
        public Transform TargetTransform;

        /// <summary>
        /// A non-null but empty array still takes the simple PlayOneShot path; entries with a null
        /// or empty name are skipped.
        /// </summary>
        [MMFInspectorGroup("Parameters", true, 59)]
        [Tooltip("Parámetros opcionales para enviar al evento.")]
        public FMODParameterValue[] Parameters;

        [MMFInspectorGroup("Volume", true, 60)]
        [Tooltip("Si es true, permite modificar el volumen del one-shot.")]
        public bool ModifyVolume;

        /// <summary>
        /// This value is ignored while RandomizeVolume is on.
        /// </summary>
        [Tooltip("Volumen del evento (0-1).")]
        [MMFCondition("ModifyVolume", true)]
        [Range(0f, 1f)]
        public float Volume = 1f;

        [Tooltip("Si es true, randomiza el volumen entre los valores min y max.")]
        [MMFCondition("ModifyVolume", true)]
        public bool RandomizeVolume;

        [Tooltip("Volumen mínimo para randomización.")]
        [MMFCondition("RandomizeVolume", true)]
        [Range(0f, 1f)]
        public float MinVolume = 0.8f;

        [Tooltip("Volumen máximo para randomización.")]
        [MMFCondition("RandomizeVolume", true)]
        [Range(0f, 1f)]
        public float MaxVolume = 1f;

        #endregion

        #region Properties

        /// <summary>
        /// One-shot feedbacks no tienen duración definida (fire and forget).
        /// </summary>
        public override float FeedbackDuration => 0f;

        /// <summary>
        /// Indica si el feedback tiene elementos aleatorios.
        /// </summary>
        public override bool HasRandomness => true;

        #endregion

        #region Feedback Implementation

        /// <summary>
        /// Reproduce el evento FMOD de forma no-loopeable.
        /// </summary>
        protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1f)
        {
            // Validación de estado
            if (!Active || !FeedbackTypeAuthorized)
            {
                return;
            }

            // Validar EventReference
            if (EventReference.IsNull)
            {
                Debug.LogWarning("[MMF_FMODPlayOneShot] No EventReference assigned!");
                return;
            }

            // Determinar posición
            Vector3 playPosition = position;
            // Precedence is target transform, then owner, then the position argument; for example,
            // an unset TargetTransform with an owner present plays at the owner.
            if (UseTargetTransform && TargetTransform != null)
            {
                playPosition = TargetTransform.position;
            }
            else if (UseOwnerPosition && Owner != null)
            {
                playPosition = Owner.transform.position;
            }

            // Reproducir según configuración
            if (ModifyVolume || (Parameters != null && Parameters.Length > 0))
            {
                // Crear instancia manual si necesitamos control
                FMOD.Studio.EventInstance instance = RuntimeManager.CreateInstance(EventReference);
                // The 3D attributes are set before start() so the event begins at the chosen
                // position.
                instance.set3DAttributes(RuntimeUtils.To3DAttributes(playPosition));

                // Aplicar volumen si está configurado
                if (ModifyVolume)
                {
                    float finalVolume = RandomizeVolume 
                        ? UnityEngine.Random.Range(MinVolume, MaxVolume) 
                        : Volume;
                    // For example, a randomized 0.9 with intensity 0.5 gives 0.45; the PlayOneShot
                    // branch never applies intensity.
                    finalVolume *= feedbacksIntensity;
                    instance.setVolume(finalVolume);
                }

                // Aplicar parámetros
                if (Parameters != null)
                {
                    foreach (var param in Parameters)
                    {
                        if (!string.IsNullOrEmpty(param.Name))
                        {
                            instance.setParameterByName(param.Name, param.Value);
                        }
                    }
                }

                instance.start();
                // Releasing right after start lets FMOD free the instance when it finishes, so the
                // sound cannot be stopped later.
                instance.release();
            }
            else
            {
                // One-shot simple usando PlayOneShot estático
                RuntimeManager.PlayOneShot(EventReference, playPosition);
            }
        }

        #endregion
    }
}

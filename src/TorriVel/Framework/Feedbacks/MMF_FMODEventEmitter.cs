/*
 * Drives one ExtendedEventEmitter from a feedback player, running a single action per play: play,
 * stop, pause, resume, toggle pause, mute or unmute. At initialization, when no emitter is
 * assigned, it can find one on the owner or its children. On each play it may first set the
 * emitter's instance volume scaled by intensity, then runs the chosen action. For Play it also
 * pushes the configured parameters. When the player stops this feedback, only the Play action is
 * undone, by stopping the emitter with fadeout.
 */
using MoreMountains.Feedbacks;
using TorriVel.Framework.Audio;
using TorriVel.Framework.Feedbacks;
using UnityEngine;

namespace TorriVel.Framework.Feedbacks
{
    [AddComponentMenu("")]
    [FeedbackPath("Audio/FMOD Event Emitter Control")]
    [FeedbackHelp("Controls an ExtendedEventEmitter component. Use this for looping sounds, music, or any audio that needs to be controlled over time.")]
    public class MMF_FMODEventEmitter : MMF_Feedback
    {
        /// <summary>
        /// Stop calls the emitter's parameterless Stop, while StopWithFadeout passes AllowFadeout
        /// through, so that option decides between fading out and stopping immediately.
        /// </summary>
        public enum EmitterActions
        {
            Play,
            Stop,
            StopWithFadeout,
            Pause,
            Resume,
            TogglePause,
            Mute,
            Unmute
        }

        public static bool FeedbackTypeAuthorized = true;

        [MMFInspectorGroup("Target", true, 12)]
        [Tooltip("El ExtendedEventEmitter a controlar.")]
        public ExtendedEventEmitter TargetEmitter;

        [Tooltip("Si es true, buscará el emitter en el Owner si no está asignado.")]
        public bool FindInOwner = true;

        [MMFInspectorGroup("Action", true, 57)]
        [Tooltip("La acción a realizar en el emitter.")]
        public EmitterActions Action = EmitterActions.Play;

        [Tooltip("Para StopWithFadeout: si permite fadeout o para inmediatamente.")]
        [MMFEnumCondition("Action", (int)EmitterActions.StopWithFadeout)]
        public bool AllowFadeout = true;

        [MMFInspectorGroup("Volume", true, 58)]
        [Tooltip("Si es true, modifica el volumen al ejecutar la acción.")]
        public bool SetVolume = false;

        [Tooltip("Volumen a establecer (0-1).")]
        [MMFCondition("SetVolume", true)]
        [Range(0f, 1f)]
        public float Volume = 1f;

        [MMFInspectorGroup("Parameters On Play", true, 59)]
        [Tooltip("Parámetros a establecer cuando se reproduce.")]
        [MMFEnumCondition("Action", (int)EmitterActions.Play)]
        public FMODParameterValue[] ParametersOnPlay;

        public override float FeedbackDuration => 0f;

        /// <summary>
        /// The search runs once at initialization and only when nothing is assigned. The owner's
        /// own object is tried before its children, so an emitter on the owner wins over one lower
        /// in the hierarchy.
        /// </summary>
        protected override void CustomInitialization(MMF_Player owner)
        {
            base.CustomInitialization(owner);

            if (TargetEmitter == null && FindInOwner && owner != null)
            {
                TargetEmitter = owner.GetComponent<ExtendedEventEmitter>();
                if (TargetEmitter == null)
                {
                    TargetEmitter = owner.GetComponentInChildren<ExtendedEventEmitter>();
                }
            }
        }

        // ===== PLAY =====
        protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (!Active || !FeedbackTypeAuthorized) return;

            #region Comprobacion de Instancia y Emitter

            // Covers both an unassigned field and a failed search at initialization; the play is
            // skipped with a warning.
            if (TargetEmitter == null)
            {
                Debug.LogWarning("[MMF_FMODEventEmitter] No ExtendedEventEmitter assigned!");
                return;
            }

            #endregion

            // Establecer volumen si está configurado
            if (SetVolume)
            {
                TargetEmitter.InstanceVolume = Volume * feedbacksIntensity;
            }

            switch (Action)
            {
                case EmitterActions.Play:
                    TargetEmitter.Play();
                    // Parameters are pushed right after Play, on the same play call, and only for
                    // the Play action.
                    ApplyParametersOnPlay();
                    break;

                case EmitterActions.Stop:
                    TargetEmitter.Stop();
                    break;

                case EmitterActions.StopWithFadeout:
                    TargetEmitter.Stop(AllowFadeout);
                    break;

                case EmitterActions.Pause:
                    TargetEmitter.SetPaused(true);
                    break;

                case EmitterActions.Resume:
                    TargetEmitter.SetPaused(false);
                    break;

                case EmitterActions.TogglePause:
                    TargetEmitter.TogglePause();
                    break;

                case EmitterActions.Mute:
                    TargetEmitter.Mute();
                    break;

                case EmitterActions.Unmute:
                    TargetEmitter.Unmute();
                    break;
            }
        }

        /// <summary>
        /// Entries with a null or empty name are skipped one by one, so a half-filled array still
        /// applies its valid entries.
        /// </summary>
        private void ApplyParametersOnPlay()
        {
            #region Comprobacion de Parameters

            if (ParametersOnPlay == null) return;

            #endregion

            foreach (FMODParameterValue param in ParametersOnPlay)
            {
                if (!string.IsNullOrEmpty(param.Name))
                {
                    TargetEmitter.SetParameter(param.Name, param.Value, false);
                }
            }
        }

        /// <summary>
        /// Only a feedback configured to Play stops the emitter here, always allowing fadeout. The
        /// other actions leave the emitter as they set it, so a stopped player does not, for
        /// example, undo a pause.
        /// </summary>
        protected override void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (TargetEmitter != null && Action == EmitterActions.Play)
            {
                TargetEmitter.Stop(true);
            }
        }
    }
}

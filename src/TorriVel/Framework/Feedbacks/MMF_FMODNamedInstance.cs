/*
 * Manages FMOD event instances that the AudioManager keeps under a string name. Each play first
 * needs the manager and a non-empty InstanceName. It then starts or reuses the named instance with
 * optional parameters, stops it, releases it, or sets parameters on an instance that already
 * exists. When the player stops a PlayOrCreate feedback, the named instance is stopped with
 * fadeout.
 */
using MoreMountains.Feedbacks;
using TorriVel.Framework.Feedbacks;
using FMODUnity;
using UnityEngine;

namespace TorriVel.Framework.Feedbacks
{
    [AddComponentMenu("")]
    [FeedbackPath("Audio/FMOD Named Instance")]
    [FeedbackHelp("Controls named FMOD event instances through AudioManager. Use this for background music, persistent ambience, or any audio you need to reference by name.")]
    public class MMF_FMODNamedInstance : MMF_Feedback
    {
        public enum NamedInstanceAction
        {
            PlayOrCreate,
            Stop,
            Release,
            SetParameter
        }

        public static bool FeedbackTypeAuthorized = true;

        /// <summary>
        /// This name is the only key linking feedbacks, so a Stop or SetParameter feedback must use
        /// the same string as the PlayOrCreate that started the sound.
        /// </summary>
        [MMFInspectorGroup("Instance", true, 12)]
        [Tooltip("Nombre único de la instancia.")]
        public string InstanceName = "BGM_Main";

        /// <summary>
        /// Only read by PlayOrCreate; the other actions work on the name alone.
        /// </summary>
        [Tooltip("Referencia al evento FMOD (requerido para PlayOrCreate).")]
        public EventReference EventReference;

        [MMFInspectorGroup("Action", true, 57)]
        [Tooltip("Acción a realizar en la instancia.")]
        public NamedInstanceAction Action = NamedInstanceAction.PlayOrCreate;

        /// <summary>
        /// Read only by the Stop action; the stop issued when the player stops this feedback always
        /// allows fadeout.
        /// </summary>
        [Tooltip("Si permite fadeout al detener.")]
        [MMFEnumCondition("Action", (int)NamedInstanceAction.Stop)]
        public bool AllowFadeout = true;

        [MMFInspectorGroup("Parameters", true, 58)]
        [Tooltip("Parámetros a establecer (para PlayOrCreate y SetParameter).")]
        [MMFEnumCondition("Action", (int)NamedInstanceAction.PlayOrCreate, (int)NamedInstanceAction.SetParameter)]
        public FMODParameterValue[] Parameters;

        public override float FeedbackDuration => 0f;

        protected override void CustomPlayFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (!Active || !FeedbackTypeAuthorized) return;

            #region Comprobacion de instancia de Audio

            if (AudioManager.Instance == null)
            {
                Debug.LogWarning("[MMF_FMODNamedInstance] AudioManager not found!");
                return;
            }

            #endregion

            #region Comprobacion de InstanceName

            if (string.IsNullOrEmpty(InstanceName))
            {
                Debug.LogWarning("[MMF_FMODNamedInstance] No instance name specified!");
                return;
            }

            #endregion

            // Both guards above run first for every action, so an empty name or a missing manager
            // never reaches these calls.
            switch (Action)
            {
                case NamedInstanceAction.PlayOrCreate:
                    PlayOrCreateInstance();
                    break;
                case NamedInstanceAction.Stop:
                    AudioManager.Instance.StopNamedInstance(InstanceName, AllowFadeout);
                    break;
                case NamedInstanceAction.Release:
                    AudioManager.Instance.ReleaseNamedInstance(InstanceName);
                    break;
                case NamedInstanceAction.SetParameter:
                    SetInstanceParameters();
                    break;
            }
        }

        /// <summary>
        /// Parameters go only to the instance the manager returns, and only when it is valid. An
        /// invalid result skips them silently, unlike the missing EventReference case, which warns.
        /// </summary>
        private void PlayOrCreateInstance()
        {
            if (EventReference.IsNull)
            {
                Debug.LogWarning("[MMF_FMODNamedInstance] No EventReference assigned for PlayOrCreate!");
                return;
            }

            FMOD.Studio.EventInstance instance = AudioManager.Instance.PlayNamedInstance(InstanceName, EventReference);

            if (Parameters != null && instance.isValid())
            {
                foreach (FMODParameterValue param in Parameters)
                {
                    if (!string.IsNullOrEmpty(param.Name))
                    {
                        instance.setParameterByName(param.Name, param.Value);
                    }
                }
            }
        }

        private void SetInstanceParameters()
        {
            // Only an instance already registered under this name is touched; nothing is created.
            // An invalid handle is reported and the parameters are dropped.
            FMOD.Studio.EventInstance instance = AudioManager.Instance.GetNamedInstance(InstanceName);

            if (!instance.isValid())
            {
                Debug.LogWarning($"[MMF_FMODNamedInstance] Instance '{InstanceName}' not found or invalid!");
                return;
            }

            if (Parameters != null)
            {
                foreach (FMODParameterValue param in Parameters)
                {
                    if (!string.IsNullOrEmpty(param.Name))
                    {
                        instance.setParameterByName(param.Name, param.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Applies only to PlayOrCreate, so stopping a Stop, Release or SetParameter feedback has
        /// no effect on the instance.
        /// </summary>
        protected override void CustomStopFeedback(Vector3 position, float feedbacksIntensity = 1)
        {
            if (Action == NamedInstanceAction.PlayOrCreate && AudioManager.Instance != null)
            {
                AudioManager.Instance.StopNamedInstance(InstanceName, true);
            }
        }
    }
}

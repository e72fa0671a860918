using System;
using FMOD.Studio;
using FMODUnity;
using UnityEngine;
using UnityUtils;

namespace TorriVel.Framework.Audio
{
    /// <summary>
    /// StudioEventEmitter con capacidades adicionales: control de volumen y timeline.
    /// </summary>
    [AddComponentMenu("TorriVel/Audio/Extended Event Emitter")]
    public class ExtendedEventEmitter : StudioEventEmitter
    {
        #region Events
        
        public event Action OnPlayStarted;
        public event Action OnPlayStopped;
        
        #endregion
        
        #region Inspector Fields
        
        [Header("Extended Settings")]
        [SerializeField] 
        [Range(0f, 1f)]
        private float instanceVolume = 1f;
        
        [SerializeField] 
        private bool registerInAudioManager = true;
        
        [SerializeField] 
        private bool excludeFromGlobalStop = false;
        
        [SerializeField] 
        private bool debugMode = false;
        
        #endregion
        
        #region Private Fields
        
        private string registrationKey;
        private float savedVolume = 1f;
        private bool isPaused;
        
        #endregion
        
        #region Properties
        
        /// <summary>
        /// Volumen de esta instancia (0-1).
        /// </summary>
        public float InstanceVolume
        {
            get => instanceVolume;
            set 
            { 
                instanceVolume = Mathf.Clamp01(value); 
                ApplyVolume(); 
            }
        }
        
        /// <summary>
        /// Si está pausado.
        /// </summary>
        public bool IsPaused => isPaused;
        
        /// <summary>
        /// Si esta instancia debe excluirse del Global STOP.
        /// </summary>
        public bool ExcludeFromGlobalStop => excludeFromGlobalStop;
        
        /// <summary>
        /// Clave de registro en el AudioManager.
        /// </summary>
        public string RegistrationKey => registrationKey;
        
        #endregion
        
        #region Unity Lifecycle
        
        /// <summary>
        /// Registration runs after base.Start, since it needs a valid EventInstance and is skipped
        /// without one.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            
            // Registrar en AudioManager si está configurado
            if (registerInAudioManager)
            {
                RegisterWithAudioManager();
            }
        }
        
        /// <summary>
        /// Unregistering before base teardown keeps the manager from holding an emitter whose
        /// instance is being released.
        /// </summary>
        protected override void OnDestroy()
        {
            UnregisterFromAudioManager();
            base.OnDestroy();
        }
        
        #endregion
        
        #region Playback Control Overrides
        
        /// <summary>
        /// Inicia la reproducción del evento y aplica configuraciones.
        /// </summary>
        public new void Play()
        {
            // Volume is reapplied after base.Play, which may create a fresh instance that would
            // otherwise start at full volume.
            base.Play();
            ApplyVolume();
            isPaused = false;
            
            // Re-registrar en caso de que no estuviera registrado
            if (registerInAudioManager)
            {
                // Registration is retried here because at Start the instance may not have existed
                // yet, which left the key unset.
                RegisterWithAudioManager();
            }
            
            OnPlayStarted?.Invoke();
            LogDebug("Play iniciado");
        }
        
        /// <summary>
        /// Cambia el evento de este emitter por uno nuevo y lo reproduce.
        /// </summary>
        /// <param name="eventReference">Referencia del nuevo evento.</param>
        public void Play(EventReference eventReference)
        {
            // Detener el evento actual si está reproduciéndose
            if (EventInstance.isValid())
            {
                // The old event is stopped first so the instance being replaced does not keep
                // sounding.
                Stop();
            }
            
            // Asignar el nuevo evento
            EventReference = eventReference;
            
            // Iniciar reproducción
            Play();
        }
        
        /// <summary>
        /// Detiene la reproducción con fadeout configurable.
        /// </summary>
        public new void Stop()
        {
            // Fires OnPlayStopped even if nothing was playing.
            base.Stop();
            isPaused = false;
            OnPlayStopped?.Invoke();
            LogDebug("Stop");
        }
        
        /// <summary>
        /// Detiene la reproducción con o sin fadeout.
        /// </summary>
        /// <param name="allowFadeout">Si true, permite fadeout. Si false, stop inmediato.</param>
        public void Stop(bool allowFadeout)
        {
            // OnPlayStopped and the pause reset still happen when the instance is invalid.
            if (EventInstance.isValid())
            {
                var stopMode = allowFadeout ? FMOD.Studio.STOP_MODE.ALLOWFADEOUT : FMOD.Studio.STOP_MODE.IMMEDIATE;
                EventInstance.stop(stopMode);
                
                if (!allowFadeout)
                {
                    // Only an immediate stop releases here; with fadeout the instance stays alive
                    // until it fades.
                    EventInstance.release();
                }
            }
            
            isPaused = false;
            OnPlayStopped?.Invoke();
            LogDebug($"Stop con fadeout: {allowFadeout}");
        }
        
        /// <summary>
        /// Pausa o reanuda la reproducción.
        /// </summary>
        public void SetPaused(bool paused)
        {
            // With no valid instance the call does nothing, and isPaused keeps its old value.
            if (EventInstance.isValid())
            {
                EventInstance.setPaused(paused);
                isPaused = paused;
                LogDebug($"Paused: {paused}");
            }
        }
        
        /// <summary>
        /// Alterna entre pausado y reproducción.
        /// </summary>
        public void TogglePause() => SetPaused(!isPaused);
        
        #endregion
        
        #region Volume Control
        
        /// <summary>
        /// Aplica el volumen actual a la instancia de FMOD.
        /// </summary>
        private void ApplyVolume()
        {
            if (EventInstance.isValid())
            {
                EventInstance.setVolume(instanceVolume);
            }
        }
        
        /// <summary>
        /// Establece el volumen inmediatamente.
        /// </summary>
        public void SetVolumeImmediate(float volume)
        {
            instanceVolume = Mathf.Clamp01(volume);
            ApplyVolume();
        }
        
        /// <summary>
        /// Guarda el volumen actual y silencia.
        /// </summary>
        public void Mute()
        {
            // A second Mute keeps the volume saved by the first, so Unmute restores it.
            if (instanceVolume > 0f) savedVolume = instanceVolume;
            SetVolumeImmediate(0f);
        }
        
        /// <summary>
        /// Restaura el volumen guardado.
        /// </summary>
        public void Unmute() => SetVolumeImmediate(savedVolume);
        
        #endregion
        
        #region Timeline Control
        
        /// <summary>
        /// Establece un parámetro del evento FMOD para este emitter específico.
        /// </summary>
        /// <param name="name">Nombre del parámetro.</param>
        /// <param name="value">Valor del parámetro.</param>
        /// <param name="ignoreSeekSpeed">Si ignorar la velocidad de seek.</param>
        public new void SetParameter(string name, float value, bool ignoreSeekSpeed = false)
        {
            base.SetParameter(name, value, ignoreSeekSpeed);
            LogDebug($"SetParameter: {name} = {value}");
        }
        
        /// <summary>
        /// Establece un parámetro por ID del evento FMOD.
        /// </summary>
        /// <param name="id">ID del parámetro.</param>
        /// <param name="value">Valor del parámetro.</param>
        /// <param name="ignoreSeekSpeed">Si ignorar la velocidad de seek.</param>
        public new void SetParameter(FMOD.Studio.PARAMETER_ID id, float value, bool ignoreSeekSpeed = false)
        {
            // Unlike the name overload, this one writes no debug log.
            base.SetParameter(id, value, ignoreSeekSpeed);
        }
        
        /// <summary>
        /// Establece un parámetro discreto usando su nombre de label.
        /// Ideal para parámetros como Surface, Material, EnemyType, etc.
        /// </summary>
        public void SetParameterByLabel(string parameterName, string label)
        {
            if (EventInstance.isValid())
            {
                var result = EventInstance.setParameterByNameWithLabel(parameterName, label);
                if (result != FMOD.RESULT.OK)
                {
                    Debug.LogWarning($"[ExtendedEmitter] Error al setear '{parameterName}' con label '{label}': {result}");
                }
                else
                {
                    LogDebug($"SetParameterByLabel: {parameterName} = {label}");
                }
            }
        }
        
        /// <summary>
        /// Establece un parámetro discreto usando su ID y nombre de label.
        /// </summary>
        public void SetParameterByLabel(FMOD.Studio.PARAMETER_ID parameterId, string label)
        {
            if (EventInstance.isValid())
            {
                var result = EventInstance.setParameterByIDWithLabel(parameterId, label);
                if (result != FMOD.RESULT.OK)
                {
                    Debug.LogWarning($"[ExtendedEmitter] Error al setear parámetro (ID) con label '{label}': {result}");
                }
            }
        }
        
        /// <summary>
        /// Obtiene el valor actual de un parámetro.
        /// </summary>
        /// <param name="parameterName">Nombre del parámetro.</param>
        /// <returns>Valor actual del parámetro.</returns>
        public float GetParameter(string parameterName)
        {
            if (EventInstance.isValid())
            {
                // The FMOD result is not checked, so an unknown name returns whatever the out
                // value holds, typically 0.
                EventInstance.getParameterByName(parameterName, out float value);
                return value;
            }
            return 0f;
        }
        
        /// <summary>
        /// Obtiene el valor actual de un parámetro por ID.
        /// </summary>
        /// <param name="parameterId">ID del parámetro.</param>
        /// <returns>Valor actual del parámetro.</returns>
        public float GetParameter(FMOD.Studio.PARAMETER_ID parameterId)
        {
            if (EventInstance.isValid())
            {
                EventInstance.getParameterByID(parameterId, out float value);
                return value;
            }
            return 0f;
        }
        
        /// <summary>
        /// Obtiene la posición actual del timeline en milisegundos.
        /// </summary>
        public int GetTimelinePosition()
        {
            if (EventInstance.isValid())
            {
                EventInstance.getTimelinePosition(out int position);
                return position;
            }
            return 0;
        }
        
        /// <summary>
        /// Mueve el timeline a una posición específica.
        /// </summary>
        /// <param name="positionMs">Posición en milisegundos.</param>
        public void SetTimelinePosition(int positionMs)
        {
            if (EventInstance.isValid())
            {
                EventInstance.setTimelinePosition(positionMs);
                LogDebug($"SetTimelinePosition: {positionMs}ms");
            }
        }
        
        /// <summary>
        /// Obtiene la posición del timeline normalizada (0-1).
        /// </summary>
        public float GetTimelinePositionNormalized()
        {
            if (EventInstance.isValid())
            {
                // Obtener la duración del evento
                if (EventDescription.isValid())
                {
                    EventDescription.getLength(out int length);
                    if (length > 0)
                    {
                        // Example: at 1500 ms in a 6000 ms event this returns 0.25. Events with
                        // length 0 give 0.
                        return (float)GetTimelinePosition() / length;
                    }
                }
            }
            return 0f;
        }
        
        /// <summary>
        /// Mueve el timeline a una posición normalizada (0-1).
        /// </summary>
        /// <param name="normalizedPosition">Posición normalizada (0-1).</param>
        public void SetTimelinePositionNormalized(float normalizedPosition)
        {
            if (EventInstance.isValid())
            {
                if (EventDescription.isValid())
                {
                    EventDescription.getLength(out int length);
                    // No clamping, so values outside 0-1 produce positions outside the event, e.g.
                    // 1.5 on a 4000 ms event asks for 6000 ms.
                    int positionMs = Mathf.RoundToInt(normalizedPosition * length);
                    SetTimelinePosition(positionMs);
                }
            }
        }
        
        #endregion
        
        #region Utility Methods
        
        /// <summary>
        /// Obtiene el estado actual de reproducción.
        /// </summary>
        public PLAYBACK_STATE GetPlaybackState()
        {
            if (EventInstance.isValid())
            {
                EventInstance.getPlaybackState(out PLAYBACK_STATE state);
                return state;
            }
            // An invalid instance reports STOPPED, not an error.
            return PLAYBACK_STATE.STOPPED;
        }
        
        /// <summary>
        /// Verifica si la instancia es válida y está lista para usar.
        /// </summary>
        public bool IsInstanceValid() => EventInstance.isValid();
        
        /// <summary>
        /// Obtiene información de debug de la instancia actual.
        /// </summary>
        public string GetDebugInfo()
        {
            if (!EventInstance.isValid())
                return "Instance inválida";
            
            EventInstance.getPlaybackState(out PLAYBACK_STATE state);
            EventInstance.getVolume(out float volume);
            EventInstance.getPaused(out bool paused);
            
            return $"State: {state}, Volume: {volume:F2}, Paused: {paused}, Timeline: {GetTimelinePosition()}ms";
        }
        
        #endregion
        
        #region Private Methods
        
        private void RegisterWithAudioManager()
        {
            if (AudioManager.Instance != null)
            {
                if (EventInstance.isValid())
                {
                    // The key combines object ID and event GUID, so the same emitter with another
                    // event gets a different key.
                    registrationKey = $"ExtEmitter_{GetInstanceID()}_{EventReference.Guid}";
                    AudioManager.Instance.RegisterEmitter(this);
                    LogDebug($"Registrado en AudioManager: {registrationKey}");
                }
            }
        }
        
        private void UnregisterFromAudioManager()
        {
            // An emitter that never got a key was never registered, so nothing is removed.
            if (!string.IsNullOrEmpty(registrationKey))
            {
                // TryGetExistingInstance avoids creating a manager during shutdown just to
                // unregister.
                if (AudioManager.TryGetExistingInstance(out AudioManager audioManager))
                {
                    audioManager.UnregisterEmitter(this);
                    LogDebug($"Desregistrado de AudioManager: {registrationKey}");
                }
            }
        }
        
        private void LogDebug(string message)
        {
            if (debugMode)
            {
                Debug.Log($"[ExtendedEmitter:{gameObject.name}] {message}");
            }
        }
        
        #endregion
    }
}

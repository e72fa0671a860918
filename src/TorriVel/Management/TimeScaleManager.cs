using TorriVel.Framework;
using UnityEngine;
using UnityUtils;

namespace TorriVel.Management
{
    /// <summary>
    /// Gestor centralizado para controlar el TimeScale del juego.
    /// Maneja la pausa y reanudación del juego de forma segura con un umbral configurable.
    /// </summary>
    public class TimeScaleManager : Singleton<TimeScaleManager>
    {
        private float defaultTimeScale = 1f;
        /// <summary>
        /// SetTimeScale snaps any value with a magnitude at or below this to 0. For example,
        /// SetTimeScale(0.03f) pauses the game.
        /// </summary>
        private float freezeThreshold = 0.05f; // Umbral para considerar el tiempo como "congelado"

        private EventBinding<SceneLoadCompletedEvent> sceneLoadedBinding;

        public float DefaultTimeScale => defaultTimeScale;
        /// <summary>
        /// This is an exact check. Only SetTimeScale snaps small values, so a timeScale of 0.03 set
        /// elsewhere does not count as paused.
        /// </summary>
        public bool IsGamePaused => Time.timeScale <= 0f;

        protected override void Awake()
        {
            base.Awake();
            ResetTimeScale();
        }

        private void OnEnable()
        {
            // A new binding is registered on every enable and removed in OnDisable, so re-enabling
            // does not register twice.
            sceneLoadedBinding = new EventBinding<SceneLoadCompletedEvent>(OnSceneLoadCompleted);
            EventBus<SceneLoadCompletedEvent>.Register(sceneLoadedBinding);
        }

        private void OnDisable()
        {
            if (sceneLoadedBinding != null)
            {
                EventBus<SceneLoadCompletedEvent>.Deregister(sceneLoadedBinding);
            }
        }

        /// <summary>
        /// Establece el TimeScale del juego.
        /// El método interpreta 0f (o cualquier valor dentro del umbral) como juego en pausa.
        /// </summary>
        /// <param name="newTimeScale">El nuevo valor para Time.timeScale</param>
        public void SetTimeScale(float newTimeScale)
        {
            // Values within Mathf.Approximately of the current scale change nothing and log
            // nothing.
            if (Mathf.Approximately(newTimeScale, Time.timeScale))
            {
                return;
            }

            if (IsApproximatelyZero(newTimeScale))
            {
                newTimeScale = 0f;
                Debug.Log("[TimeScaleManager] Juego pausado.");
            }
            else if (IsApproximatelyZero(Time.timeScale) && !IsApproximatelyZero(newTimeScale))
            {
                // Estamos reanudando el juego
                Debug.Log("[TimeScaleManager] Juego reanudado.");
            }

            Time.timeScale = newTimeScale;
        }

        private bool IsApproximatelyZero(float value)
        {
            return Mathf.Abs(value) <= freezeThreshold;
        }

        /// <summary>
        /// Resetea el TimeScale al valor por defecto.
        /// </summary>
        public void ResetTimeScale()
        {
            // This writes Time.timeScale directly, skipping the threshold and the logs in
            // SetTimeScale.
            Time.timeScale = defaultTimeScale;
        }

        /// <summary>
        /// Resetea el TimeScale con un delay en segundos.
        /// </summary>
        /// <param name="delay">Tiempo en segundos antes de resetear</param>
        public void ResetTimeScale(float delay)
        {
            // Invoke counts scaled time, so while timeScale is 0 the reset does not fire.
            Invoke(nameof(ResetTimeScale), delay);
        }

        /// <summary>
        /// Callback cuando se carga una escena.
        /// Resetea el TimeScale para garantizar que el juego comience normal.
        /// </summary>
        private void OnSceneLoadCompleted(SceneLoadCompletedEvent evt)
        {
            // Failed loads leave the time scale as it was.
            if (evt.success)
            {
                ResetTimeScale();
                Debug.Log($"[TimeScaleManager] TimeScale reseteado después de cargar: {evt.sceneName}");
            }
        }
    }
}

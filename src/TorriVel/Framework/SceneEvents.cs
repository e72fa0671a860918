namespace TorriVel.Framework
{
    /// <summary>
    /// Evento emitido cuando una escena comienza a cargar.
    /// </summary>
    public struct SceneLoadStartedEvent : IEvent
    {
        public string sceneName;
        /// <summary>
        /// The sync path raises a single progress event of 1, while the async path raises one every
        /// frame.
        /// </summary>
        public bool useAsyncLoading;

        public SceneLoadStartedEvent(string sceneName, bool useAsyncLoading)
        {
            this.sceneName = sceneName;
            this.useAsyncLoading = useAsyncLoading;
        }
    }
    
    /// <summary>
    /// Evento emitido con el progreso de carga (solo para carga async).
    /// </summary>
    public struct SceneLoadProgressEvent : IEvent
    {
        public string sceneName;
        public float progress; // 0.0 a 1.0
        /// <summary>
        /// Unity's load progress stops at 0.9 until activation, so 0.9 maps to 1. For example, a
        /// progress of 0.45 gives 0.5, and 0.9 or more gives 1.
        /// </summary>
        public float normalizedProgress; // 0.0 a 1.0 mapeado desde 0.9 interno de Unity

        public SceneLoadProgressEvent(string sceneName, float progress)
        {
            this.sceneName = sceneName;
            this.progress = progress;
            // Unity reporta progreso de 0.0 a 0.9 en la carga de escena en la práctica
            this.normalizedProgress = progress >= 0.9f ? 1f : progress / 0.9f;
        }
    }

    /// <summary>
    /// Evento emitido cuando la carga de escena se completa exitosamente.
    /// </summary>
    public struct SceneLoadCompletedEvent : IEvent
    {
        public string sceneName;
        public bool success;
        public string errorMessage;

        /// <summary>
        /// The error message defaults to empty, so successful loads carry no error text.
        /// </summary>
        public SceneLoadCompletedEvent(string sceneName, bool success, string errorMessage = "")
        {
            this.sceneName = sceneName;
            this.success = success;
            this.errorMessage = errorMessage;
        }
    }

    /// <summary>
    /// Evento emitido cuando debe mostrarse la pantalla de carga.
    /// </summary>
    public struct ShowLoadingScreenEvent : IEvent
    {
        public string sceneName;
        
        public ShowLoadingScreenEvent(string sceneName)
        {
            this.sceneName = sceneName;
        }
    }

    /// <summary>
    /// Evento emitido cuando debe ocultarse la pantalla de carga.
    /// </summary>
    public struct HideLoadingScreenEvent : IEvent
    {
        /// <summary>
        /// The number of seconds listeners should wait before hiding the screen. The default is 0.
        /// </summary>
        public float delaySeconds;
        
        public HideLoadingScreenEvent(float delaySeconds = 0f)
        {
            this.delaySeconds = delaySeconds;
        }
    }
}

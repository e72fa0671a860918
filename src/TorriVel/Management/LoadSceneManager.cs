using SaintsField;
using TorriVel.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityUtils;

namespace TorriVel.Management
{
    /// <summary>
    /// Manages scene loading with optional asynchronous loading and event notifications.
    /// Attach to a persistent GameObject (not in a scene that will also be unloaded) to handle loading operations.
    /// </summary>
    public class LoadSceneManager : Singleton<LoadSceneManager>
    {
        [Tooltip("Delay before loading the scene, to allow for transition animations.")]
        [SerializeField] private float loadDelay = 0.5f;
        
        [Tooltip("Minimum time the loading screen stays visible (even if loading finishes faster).")]
        [SerializeField] private float minimumLoadTime = 1.0f;

        [Tooltip("Use asynchronous loading and report progress.")]
        [SerializeField] private bool useAsyncLoading = true;

        /// <summary>
        /// While activation is held, Unity keeps the load short of done with progress near 0.9, so
        /// the progress loop keeps running until AllowSceneActivation is called.
        /// </summary>
        [Tooltip("If true, scene activation waits until loading completes and you call AllowSceneActivation.")]
        [SerializeField] private bool controlSceneActivation = false;

        [Tooltip("Delay before hiding the loading screen after scene loads.")]
        [SerializeField] private float hideLoadingScreenDelay = 0.3f;

        [Tooltip("Scene to load by default if no scene name is provided.")]
        [SerializeField] private SceneReference defaultScene;

        private GlobalConfig globalConfig;

        private Coroutine _loadCoroutine;
        private AsyncOperation _currentAsyncOperation;
        private float _loadStartTime;
        /// <summary>
        /// This is the non-Core scene that the next load unloads. Core is always kept.
        /// </summary>
        private Scene _currentGameScene;

        protected override void Awake()
        {
            base.Awake();
            globalConfig = Resources.Load<GlobalConfig>("GlobalConfig");
            // Inicializar la escena actual
            // Esto nos ayuda a trackear qué escena debemos descargar cuando cargamos una nueva
            UpdateCurrentGameScene();
        }

        /// <summary>
        /// Takes the first loaded scene, in index order, whose name is not Core. If only Core is
        /// loaded, this stays invalid and the first load unloads nothing. The name "Core" is used
        /// when the config or its value is missing.
        /// </summary>
        private void UpdateCurrentGameScene()
        {
            // Intentar obtener la escena de gameplay actual (cualquier escena que no sea Core)
            string coreSceneName = globalConfig?.CoreSceneName ?? "Core";

            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene scene = SceneManager.GetSceneAt(i);
                if (scene.isLoaded && scene.name != coreSceneName)
                {
                    _currentGameScene = scene;
                    Debug.Log($"[LoadSceneManager] Escena actual detectada: {scene.name}");
                    break;
                }
            }
        }

        /// <summary>
        /// Clamps negative inspector values to zero when they are edited.
        /// </summary>
        private void OnValidate()
        {
            if (loadDelay < 0f) loadDelay = 0f;
            if (minimumLoadTime < 0f) minimumLoadTime = 0f;
        }
        
        /// <summary>
        /// Loads a scene by name with optional async loading and loading screen.
        /// </summary>
        /// <param name="sceneName">The name of the scene to load.</param>
        public void LoadScene(string sceneName)
        {
            // An empty name falls back to the default scene. LoadDefaultScene checks its own name
            // before calling back here, so this cannot recurse endlessly.
            if (string.IsNullOrEmpty(sceneName))
            {
                Debug.LogError("[LoadSceneManager] Scene name is null or empty. Loading default scene.", this);
                LoadDefaultScene();
                return;
            }

            // Cancelar cualquier carga pendiente
            CleanupPendingOperation();

            // Detener corrutina de carga anterior si existe
            if (_loadCoroutine != null)
            {
                // Only one load routine runs at a time. A routine that is stopped here raises
                // neither its completed event nor its hide event.
                StopCoroutine(_loadCoroutine);
            }

            // Iniciar nueva carga
            _loadCoroutine = StartCoroutine(LoadSceneRoutine(sceneName));
        }

        /// <summary>
        /// Loads a scene by SceneReference (supports multi/indirect scenes).
        /// </summary>
        /// <param name="sceneReference">The scene reference to load.</param>
        public void LoadScene(SceneReference sceneReference)
        {
            // Delegates to the string overload using the reference's name.
            if (sceneReference == null || string.IsNullOrEmpty(sceneReference.name))
            {
                Debug.LogError("[LoadSceneManager] SceneReference is null or has invalid name. Loading default scene.", this);
                LoadDefaultScene();
                return;
            }

            LoadScene(sceneReference.name);
        }
        
        /// <summary>
        /// Loads the default scene configured in the Inspector.
        /// </summary>
        public void LoadDefaultScene()
        {
            if (defaultScene == null || string.IsNullOrEmpty(defaultScene.name))
            {
                Debug.LogError("[LoadSceneManager] Default scene is not set or has an invalid name.", this);
                return;
            }
            
            LoadScene(defaultScene.name);
        }

        /// <summary>
        /// Explicitly allows scene activation if LoadSceneManager is configured to control activation.
        /// </summary>
        public void AllowSceneActivation()
        {
            // This only affects a load still in flight. When controlSceneActivation is off,
            // activation is already allowed.
            if (_currentAsyncOperation != null && !_currentAsyncOperation.isDone)
            {
                _currentAsyncOperation.allowSceneActivation = true;
                Debug.Log("[LoadSceneManager] Scene activation allowed.", this);
            }
            else
            {
                Debug.Log("[LoadSceneManager] No pending async operation to activate.", this);
            }
        }

        #region Private Methods

        /// <summary>
        /// Main loading coroutine that handles async/sync loading and events.
        /// </summary>
        private IEnumerator LoadSceneRoutine(string sceneName)
        {
            // Realtime clocks are used throughout, so the delays and the minimum display time
            // still elapse while timeScale is 0.
            _loadStartTime = Time.realtimeSinceStartup;
            // A load that fails leaves the tracked scene as it was.
            Scene previousScene = _currentGameScene;

            // Emitir evento: carga iniciada
            EventBus<SceneLoadStartedEvent>.Raise(new SceneLoadStartedEvent(sceneName, useAsyncLoading));

            // Mostrar loading screen
            EventBus<ShowLoadingScreenEvent>.Raise(new ShowLoadingScreenEvent(sceneName));

            Debug.Log($"[LoadSceneManager] Iniciando carga de escena: {sceneName}");

            // Esperar delay antes de cargar (para transiciones)
            yield return new WaitForSecondsRealtime(loadDelay);

            // Cargar la escena (async o sync según configuración)
            if (useAsyncLoading)
            {
                // Yielding the nested enumerator makes this routine wait until the async load and
                // the unload of the old scene have finished.
                yield return LoadSceneAsync(sceneName);
            }
            else
            {
                yield return LoadSceneSync(sceneName);
            }

            // A failed load has raised its failure event; the loading screen stays to show it.
            if (_currentGameScene == previousScene)
            {
                _loadCoroutine = null;
                yield break;
            }

            // Calcular tiempo transcurrido
            float loadTime = Time.realtimeSinceStartup - _loadStartTime;

            // Asegurar tiempo mínimo de visualización
            float remainingTime = Mathf.Max(0f, minimumLoadTime - loadTime);
            // The elapsed time includes loadDelay, because the start time is taken before the
            // delay. For example, with loadDelay 0.5 and a 0.3 s load, elapsed is 0.8, so with
            // minimumLoadTime 1.0 the routine waits another 0.2 s.
            if (remainingTime > 0f)
            {
                Debug.Log($"[LoadSceneManager] Esperando tiempo mínimo de carga: {remainingTime:F2}s");
                yield return new WaitForSecondsRealtime(remainingTime);
            }

            // Emitir evento: carga completada
            EventBus<SceneLoadCompletedEvent>.Raise(new SceneLoadCompletedEvent(sceneName, success: true));
            // The hide delay travels in the event, so the loading screen decides when to
            // disappear.
            EventBus<HideLoadingScreenEvent>.Raise(new HideLoadingScreenEvent(hideLoadingScreenDelay));

            Debug.Log($"[LoadSceneManager] Carga completada: {sceneName}");

            // Cleared so that IsLoading reports false.
            _loadCoroutine = null;
        }

        /// <summary>
        /// Asynchronously loads a scene and reports progress.
        /// </summary>
        private IEnumerator LoadSceneAsync(string sceneName)
        {
            // Iniciar carga async en modo Additive para mantener Core
            _currentAsyncOperation = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);

            // Unity returns null when it cannot start the load, for example when the scene is not
            // in the build settings.
            if (_currentAsyncOperation == null)
            {
                Debug.LogError($"[LoadSceneManager] Failed to start async load for scene: {sceneName}", this);
                EventBus<SceneLoadCompletedEvent>.Raise(
                    new SceneLoadCompletedEvent(sceneName, success: false, "AsyncOperation is null"));
                yield break;
            }

            // Control de activación de escena
            if (controlSceneActivation)
            {
                // With activation held, isDone stays false until AllowSceneActivation or a new
                // load releases it.
                _currentAsyncOperation.allowSceneActivation = false;
            }

            // Reportar progreso mientras carga
            while (!_currentAsyncOperation.isDone)
            {
                // This is Unity's raw value. SceneLoadProgressEvent rescales it to the range 0 to
                // 1.
                float progress = _currentAsyncOperation.progress;

                // Emitir evento de progreso
                EventBus<SceneLoadProgressEvent>.Raise(new SceneLoadProgressEvent(sceneName, progress));

                yield return null; // Esperar al siguiente frame
            }

            // Una vez que la escena está cargada, establecerla como activa. The newest scene is the
            // last one, so reloading the current scene finds the new copy, not the old one.
            Scene newScene = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
            if (newScene.isLoaded)
            {
                // The new scene is made active before the old one is unloaded, so Unity does not
                // pick a different active scene on its own.
                SceneManager.SetActiveScene(newScene);
                Debug.Log($"[LoadSceneManager] Nueva escena activa: {sceneName}");

                // Descargar la escena de gameplay anterior (pero mantener Core)
                yield return UnloadPreviousScene();

                // This is assigned only after the unload, because UnloadPreviousScene reads the
                // old value.
                _currentGameScene = newScene;
            }
            else
            {
                Debug.LogError($"[LoadSceneManager] La escena {sceneName} no se cargó correctamente");
                EventBus<SceneLoadCompletedEvent>.Raise(
                    new SceneLoadCompletedEvent(sceneName, success: false, "Scene not loaded"));
            }

            // Emitir progreso completo al final
            EventBus<SceneLoadProgressEvent>.Raise(new SceneLoadProgressEvent(sceneName, 1f));

            // Cleared so that LoadProgress reports 0 and AllowSceneActivation finds nothing
            // pending.
            _currentAsyncOperation = null;
        }

        /// <summary>
        /// Descarga la escena de gameplay anterior (excepto Core).
        /// </summary>
        private IEnumerator UnloadPreviousScene()
        {
            // On the first load with only Core present, this is invalid and nothing is unloaded.
            if (_currentGameScene.IsValid() && _currentGameScene.isLoaded)
            {
                string coreSceneName = globalConfig?.CoreSceneName ?? "Core";

                // Solo descargar si no es Core
                if (_currentGameScene.name != coreSceneName)
                {
                    Debug.Log($"[LoadSceneManager] Descargando escena anterior: {_currentGameScene.name}");

                    // Unity returns null when the scene cannot be unloaded. In that case there is
                    // nothing to wait for.
                    AsyncOperation unloadOp = SceneManager.UnloadSceneAsync(_currentGameScene);

                    if (unloadOp != null)
                    {
                        while (!unloadOp.isDone)
                        {
                            yield return null;
                        }

                        Debug.Log($"[LoadSceneManager] Escena {_currentGameScene.name} descargada exitosamente");
                    }
                }
            }
        }

        /// <summary>
        /// Loads a scene synchronously (blocking). Unity finishes the load on the next frame, so the
        /// scene is checked one frame later.
        /// </summary>
        private IEnumerator LoadSceneSync(string sceneName)
        {
            try
            {
                // Cargar en modo Additive para mantener Core
                SceneManager.LoadScene(sceneName, LoadSceneMode.Additive);
            }
            catch (System.Exception ex)
            {
                Debug.LogError($"[LoadSceneManager] Error loading scene {sceneName}: {ex.Message}", this);
                EventBus<SceneLoadCompletedEvent>.Raise(
                    new SceneLoadCompletedEvent(sceneName, success: false, ex.Message));
                yield break;
            }

            yield return null;

            Scene newScene = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
            if (newScene.isLoaded && newScene.name == sceneName)
            {
                SceneManager.SetActiveScene(newScene);
                Debug.Log($"[LoadSceneManager] Nueva escena activa: {sceneName}");

                // Descargar escena anterior de forma síncrona
                UnloadPreviousSceneSync();

                _currentGameScene = newScene;
            }
            else
            {
                EventBus<SceneLoadCompletedEvent>.Raise(
                    new SceneLoadCompletedEvent(sceneName, success: false, "Scene not loaded"));
            }

            EventBus<SceneLoadProgressEvent>.Raise(new SceneLoadProgressEvent(sceneName, 1f));
        }

        /// <summary>
        /// Descarga la escena de gameplay anterior de forma síncrona.
        /// </summary>
        private void UnloadPreviousSceneSync()
        {
            if (_currentGameScene.IsValid() && _currentGameScene.isLoaded)
            {
                string coreSceneName = globalConfig?.CoreSceneName ?? "Core";

                // Solo descargar si no es Core
                if (_currentGameScene.name != coreSceneName)
                {
                    Debug.Log($"[LoadSceneManager] Descargando escena anterior: {_currentGameScene.name}");
                    SceneManager.UnloadScene(_currentGameScene);
                }
            }
        }

        /// <summary>
        /// Unity cannot cancel a load that has started, so the old scene still finishes loading;
        /// only the reference is dropped. A held activation is released so that load does not stay
        /// stalled near 0.9.
        /// </summary>
        private void CleanupPendingOperation()
        {
            if (_currentAsyncOperation != null && !_currentAsyncOperation.isDone)
            {
                // Si había activación pendiente, permitir que complete
                if (controlSceneActivation)
                {
                    _currentAsyncOperation.allowSceneActivation = true;
                }
                
                _currentAsyncOperation = null;
            }
        }

        #endregion

        /// <summary>
        /// Gets whether a scene is currently being loaded.
        /// </summary>
        public bool IsLoading => _loadCoroutine != null;
        
        /// <summary>
        /// Gets the current load progress (0-1), or 0 if not loading.
        /// </summary>
        public float LoadProgress => _currentAsyncOperation?.progress ?? 0f;
    }
}

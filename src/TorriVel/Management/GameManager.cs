/*
 * Derives one GameState from the active scene and a pause flag, and raises GameStateChangedEvent
 * through EventBus whenever that state changes. Awake loads GlobalConfig, whose scene names
 * UpdateGameState compares against, so it must be in place before Start runs. Start and each
 * sceneLoaded callback reset the time scale, clear the pause flag and re-derive the state. Update
 * polls Escape or Cancel to toggle pause, which freezes or restores time through TimeScaleManager.
 */
using TorriVel.Framework;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityUtils;

namespace TorriVel.Management
{
    public class GameManager : Singleton<GameManager>
    {
        /// <summary>
        /// Checked first when deriving the state, so a paused game reports Paused whatever scene is
        /// active.
        /// </summary>
        private bool isGamePaused = false;

        private GlobalConfig globalConfig;
        private Scene currentScene;

        /// <summary>
        /// The TimeScale property fetches this lazily, so PauseGame or ResumeGame called before
        /// Start still reach the manager.
        /// </summary>
        private TimeScaleManager timeScaleManager;
        public TimeScaleManager TimeScale
        {
            get
            {
                if (timeScaleManager == null)
                {
                    timeScaleManager = TimeScaleManager.Instance;
                }
                return timeScaleManager;
            }
        }
        /// <summary>
        /// Assigning this field directly skips SetGameState, so no GameStateChangedEvent is raised.
        /// </summary>
        public GameState gameState;
        
        protected override void Awake()
        {
            base.Awake();
            globalConfig = Resources.Load<GlobalConfig>("GlobalConfig");
        }

        private void Start()
        {
            // Subscribed here, after Awake has loaded GlobalConfig, because HandleSceneLoaded
            // reads its scene names.
            SceneManager.sceneLoaded += HandleSceneLoaded;
            currentScene = SceneManager.GetActiveScene();
            
            // Obtener la instancia de TimeScaleManager
            timeScaleManager = TimeScaleManager.Instance;
            timeScaleManager.ResetTimeScale();
            isGamePaused = false;
            UpdateGameState();

            Debug.Log($"[GameManager] Iniciado - Escena: {currentScene.name}, Estado: {gameState}");
        }
        
        /// <summary>
        /// The scene event is static, so a destroyed manager must leave it.
        /// </summary>
        private void OnDestroy()
        {
            SceneManager.sceneLoaded -= HandleSceneLoaded;
        }

        private void HandleSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            currentScene = scene;
            isGamePaused = false; // Siempre reanudar al cargar nueva escena
            // Restores the default scale, undoing a zero time scale left over from a pause in the
            // previous scene.
            timeScaleManager.ResetTimeScale();
            UpdateGameState();
            
            // Si es el Main Menu, asegurarnos que el tiempo esté normal
            if (scene.name == globalConfig?.MainMenuSceneName)
            {
                timeScaleManager.ResetTimeScale();
                Debug.Log($"[GameManager] Cargado Main Menu - forzando TimeScale a 1");
            }

            Debug.Log($"[GameManager] Escena cargada: {scene.name}, Estado: {gameState}, Pausado: {isGamePaused}");
        }
        
        /// <summary>
        /// The order of checks sets priority: Paused first, then the gameplay scene, then the main
        /// menu, and any other scene counts as Cutscene. For example, an unpaused scene matching
        /// neither name yields Cutscene.
        /// </summary>
        private void UpdateGameState()
        {
            // Determinar el estado basado en la escena y el estado de pausa
            GameState newState;

            if (isGamePaused)
            {
                newState = GameState.Paused;
            }
            else if (currentScene.name == globalConfig.GameplaySceneName)
            {
                newState = GameState.Gameplay;
            }
            else if (currentScene.name == globalConfig.MainMenuSceneName)
            {
                newState = GameState.MainMenu;
            }
            else
            {
                newState = GameState.Cutscene; // Para escenas que no sean MainMenu ni Gameplay
            }

            Debug.Log($"[GameManager] UpdateGameState - Escena: {currentScene.name}, Pausado: {isGamePaused}, Estado objetivo: {newState}");
            Debug.Log($"[GameManager] GlobalConfig - GameplayScene: {globalConfig?.GameplaySceneName}, MainMenuScene: {globalConfig?.MainMenuSceneName}");

            SetGameState(newState);
        }

        private void Update()
        {
            HandlePauseInput();
        }
        
        private void HandlePauseInput()
        {
            // Si estamos en MainMenu, no procesar pausa
            if (gameState == GameState.MainMenu) return;
            
            // Detectar tecla Escape
            if (UnityEngine.Input.GetKeyDown(KeyCode.Escape) || UnityEngine.Input.GetButtonDown("Cancel"))
            {
                // Both inputs in the same frame still toggle only once, since they are joined by a
                // single OR.
                TogglePause();
            }
        }
        
        public void TogglePause()
        {
            if (isGamePaused)
            {
                ResumeGame();
            }
            else
            {
                PauseGame();
            }
        }
        
        public void PauseGame()
        {
            // The guard keeps a second call from reapplying the zero scale or logging again.
            if (isGamePaused) return;
            
            isGamePaused = true;
            TimeScale.SetTimeScale(0f);
            SetGameState(GameState.Paused);
            
            Debug.Log("[GameManager] Juego pausado");
        }
        
        public void ResumeGame()
        {
            if (!isGamePaused) return;
            
            isGamePaused = false;
            // Resumes at the default scale rather than any scale set before the pause, and the
            // state is re-derived from the scene instead of restored.
            TimeScale.ResetTimeScale();
            UpdateGameState();
            
            Debug.Log("[GameManager] Juego reanudado");
        }
        
        public void SetGameState(GameState state)
        {
            // Equal states return early, so listeners never get an event whose previous and new
            // states match.
            if (state == gameState) return;

            GameState previousState = gameState;
            gameState = state;

            Debug.Log($"[GameManager] Estado cambiado: {previousState} -> {gameState}");

            // Emitir evento de cambio de estado
            EventBus<GameStateChangedEvent>.Raise(new GameStateChangedEvent(previousState, gameState));
        }
        
        /// <summary>
        /// True only for CursorLockMode.None; Locked and Confined both count as disabled.
        /// </summary>
        public bool IsCursorEnabled => Cursor.lockState == CursorLockMode.None;
        
    }
}

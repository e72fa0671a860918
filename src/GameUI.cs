/*
 * Keeps the pause and options canvases in step with the game's paused state, and routes the menu
 * buttons to the game manager, the scene loader and application quit. Awake hides both canvases,
 * and Start then matches them to the current state if a GameManager instance exists. OnEnable
 * registers a game-state binding on the event bus and the button listeners, and OnDisable removes
 * them, so they are live only while the component is enabled. The two canvases are never shown
 * together: showing one hides the other, and leaving the paused state hides both.
 */
using TorriVel.Framework;
using TorriVel.Management;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour
{
    /// <summary>
    /// Created anew on each OnEnable and deregistered in OnDisable, so the handler is subscribed
    /// only while this component is enabled.
    /// </summary>
    private EventBinding<GameStateChangedEvent> gameStateChangedBinding;
    
    [SerializeField] private GameObject pauseCanvas;
    [SerializeField] private GameObject optionsCanvas;
    [SerializeField] private UnityEngine.UI.Button optionsButton;
    [SerializeField] private UnityEngine.UI.Button resumeButton;
    [SerializeField] private UnityEngine.UI.Button quitButton;
    [SerializeField] private UnityEngine.UI.Button quitAppButton;
    [SerializeField] private UnityEngine.UI.Button backButton;

    void Awake()
    {
        // These checks only warn and do not stop; every later canvas access checks again, so a
        // missing canvas disables only its own part of the menu.
        if (pauseCanvas == null)
        {
            Debug.LogWarning("[GameUI] PauseCanvas not found in hierarchy");
        }
        
        if (optionsCanvas == null)
        {
            Debug.LogWarning("[GameUI] OptionsCanvas not found in hierarchy");
        }
        
        // Both canvases start hidden; Start then shows the pause canvas only if the game is
        // already paused.
        if (pauseCanvas)
        {
            pauseCanvas.SetActive(false);
        }
        
        if (optionsCanvas)
        {
            optionsCanvas.SetActive(false);
        }
    }
    
    void Start()
    {
        // Without a GameManager instance the canvases stay as Awake left them until a state-change
        // event arrives.
        if (TorriVel.Management.GameManager.Instance)
        {
            UpdateUIBasedOnCurrentState();
        }
    }
    
    void UpdateUIBasedOnCurrentState()
    {
        // Any state other than Paused hides the menu, so there is no separate case for each
        // non-paused state.
        if (TorriVel.Management.GameManager.Instance.gameState == GameState.Paused)
        {
            ShowPauseMenu();
        }
        else
        {
            HidePauseMenu();
        }
    }

    private void OnEnable()
    {
        gameStateChangedBinding =
            new EventBinding<GameStateChangedEvent>(OnGameStateChanged);
        EventBus<GameStateChangedEvent>.Register(gameStateChangedBinding);
        
        // Each button is optional and a missing one gets no listener; OnDisable removes the same
        // method groups, so repeated enable and disable cycles do not stack duplicate listeners.
        if (optionsButton)
        {
            optionsButton.onClick.AddListener(ShowOptionsMenu);
        }
        
        if (resumeButton)
        {
            resumeButton.onClick.AddListener(ResumeGame);
        }
        
        if (quitButton)
        {
            quitButton.onClick.AddListener(QuitToMainMenu);
        }
        
        if (quitAppButton)
        {
            quitAppButton.onClick.AddListener(QuitApplication);
        }
        
        if (backButton)
        {
            backButton.onClick.AddListener(HideOptionsMenu);
        }
    }

    private void OnDisable()
    {
        // The binding is null only if OnEnable never ran, and deregistering is skipped in that
        // case.
        if (gameStateChangedBinding != null)
        {
            EventBus<GameStateChangedEvent>.Deregister(gameStateChangedBinding);
        }
        
        if (optionsButton)
        {
            optionsButton.onClick.RemoveListener(ShowOptionsMenu);
        }

        if (resumeButton)
        {
            resumeButton.onClick.RemoveListener(ResumeGame);
        }
        
        if (quitButton)
        {
            quitButton.onClick.RemoveListener(QuitToMainMenu);
        }
        
        if (quitAppButton)
        {
            quitAppButton.onClick.RemoveListener(QuitApplication);
        }
        
        if (backButton)
        {
            backButton.onClick.RemoveListener(HideOptionsMenu);
        }
    }

    private void ResumeGame()
    {
        if (TorriVel.Management.GameManager.Instance)
        {
            TorriVel.Management.GameManager.Instance.ResumeGame();
        }
    }

    /// <summary>
    /// Same decision as UpdateUIBasedOnCurrentState, but it reads the new state from the event
    /// instead of asking the manager.
    /// </summary>
    private void OnGameStateChanged(GameStateChangedEvent @event)
    {
        if (@event.newState == GameState.Paused)
        {
            ShowPauseMenu();
        }
        else
        {
            HidePauseMenu();
        }
    }

    /// <summary>
    /// Showing the pause menu also closes options, so entering the paused state from any screen
    /// leaves only the pause canvas visible.
    /// </summary>
    void ShowPauseMenu()
    {
        if (pauseCanvas)
        {
            pauseCanvas.SetActive(true);
        }
        
        if (optionsCanvas)
        {
            optionsCanvas.SetActive(false);
        }
    }
    
    void HidePauseMenu()
    {
        if (pauseCanvas)
        {
            pauseCanvas.SetActive(false);
        }
        
        if (optionsCanvas)
        {
            optionsCanvas.SetActive(false);
        }
    }
    
    /// <summary>
    /// Options replaces the pause canvas rather than overlaying it; HideOptionsMenu reverses the
    /// swap.
    /// </summary>
    void ShowOptionsMenu()
    {
        if (pauseCanvas)
        {
            pauseCanvas.SetActive(false);
        }
        
        if (optionsCanvas)
        {
            optionsCanvas.SetActive(true);
        }
    }
    
    void HideOptionsMenu()
    {
        if (optionsCanvas)
        {
            optionsCanvas.SetActive(false);
        }
    
        if (pauseCanvas)
        {
            pauseCanvas.SetActive(true);
        }
    }

    /// <summary>
    /// The resume call runs before the load starts, so the game leaves the paused state first; the
    /// scene load still runs when no GameManager instance exists.
    /// </summary>
    void QuitToMainMenu()
    {
        if (TorriVel.Management.GameManager.Instance)
        {
            TorriVel.Management.GameManager.Instance.ResumeGame();
            Debug.Log("[GameUI] Resumiendo juego antes de ir al Main Menu");
        }
        
        LoadSceneManager.Instance.LoadScene("MainMenu");
    }

    void QuitApplication()
    {
        // In the Unity editor Application.Quit has no effect, so this button does nothing there.
        Application.Quit();
    }
}

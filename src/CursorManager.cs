/*
 * Shows and frees the mouse cursor in menu and pause states, and hides and locks it during
 * gameplay and cutscenes, in response to GameStateChangedEvent on the event bus. PlayerCamera
 * writes the same global Cursor state, so whichever runs last decides the result.
 */
using UnityEngine;
using TorriVel.Framework;
using TorriVel.Management;

public class CursorManager : MonoBehaviour
{
    private EventBinding<GameStateChangedEvent> gameStateChangedBinding;
    
    public bool IsCursorEnabled => Cursor.visible;
    
    private void OnEnable()
    {
        // The null check keeps repeated OnEnable calls from registering a second binding.
        // OnDisable nulls the field so the next enable registers again.
        if (gameStateChangedBinding == null)
        {
            gameStateChangedBinding = new EventBinding<GameStateChangedEvent>(OnGameStateChanged);
            EventBus<GameStateChangedEvent>.Register(gameStateChangedBinding);
        }
    }

    private void OnDisable()
    {
        if (gameStateChangedBinding != null)
        {
            EventBus<GameStateChangedEvent>.Deregister(gameStateChangedBinding);
            gameStateChangedBinding = null;
        }
    }
    
    private void OnGameStateChanged(GameStateChangedEvent evt)
    {
        switch (evt.newState)
        {
            case GameState.Paused:
                EnableCursor();
                Debug.Log("[CursorManager] Cursor habilitado - Juego pausado");
                break;
                
            case GameState.MainMenu:
                EnableCursor();
                Debug.Log("[CursorManager] Cursor habilitado - Menú principal");
                break;
                
            case GameState.Gameplay:
                DisableCursor();
                Debug.Log("[CursorManager] Cursor deshabilitado - Gameplay");
                break;
                
            case GameState.Cutscene:
                DisableCursor();
                Debug.Log("[CursorManager] Cursor deshabilitado - Cutscene");
                break;
                
            // Any other state falls back to a visible, free cursor.
            default:
                EnableCursor(); 
                break;
        }
    }
    
    public void SetCursor(bool active)
    {
        if (active)
        {
            EnableCursor();
            return;
        }

        DisableCursor();
    }

    public void EnableCursor()
    {
        Cursor.visible = true;
        Cursor.lockState = CursorLockMode.None;
    }

    public void DisableCursor()
    {
        Cursor.visible = false;
        Cursor.lockState = CursorLockMode.Locked;
    }
    
    public void ToggleCursor()
    {
        // Decides by Cursor.visible rather than lock state, so a cursor that is locked but visible
        // is treated as enabled and gets hidden.
        if (IsCursorEnabled)
        {
            DisableCursor();
            return;
        }

        EnableCursor();
    }
}

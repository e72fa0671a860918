/*
 * Exposes the player's PlayerCamera and PlayerMovement through the Singleton base. Awake runs the
 * base setup first, then fills any reference left unassigned. The camera is searched on this
 * object and its children, movement on this object only.
 */
using UnityEngine;
using UnityUtils;

/// <summary>
/// Singleton global que proporciona acceso directo a componentes críticos del jugador
/// </summary>
public class PlayerManager : Singleton<PlayerManager>
{
    [SerializeField] private PlayerCamera playerCamera;
    [SerializeField] private PlayerMovement playerMovement;
    
    public PlayerCamera PlayerCamera => playerCamera;
    public PlayerMovement PlayerMovement => playerMovement;
    
    protected override void Awake()
    {
        base.Awake();
        
        FindComponents();
    }

    /// <summary>
    /// Also runnable from the inspector's context menu; references that are already assigned are
    /// kept.
    /// </summary>
    [ContextMenu("Find Components")]
    private void FindComponents()
    {
        if (playerCamera == null)
        {
            playerCamera = GetComponentInChildren<PlayerCamera>();
        }

        if (playerMovement == null)
        {
            playerMovement = GetComponent<PlayerMovement>();
        }
    }
}

/*
 * Handles the PlayerInput messages for moving, interacting and mask actions, and passes each one
 * to the TopDownPlayer on the same object. While InputEnabled is false, every handler returns
 * without acting.
 */
using UnityEngine;
using UnityEngine.InputSystem;

[RequireComponent(typeof(TopDownPlayer))]
public class TopDownPlayerInput : MonoBehaviour
{
    /// <summary>
    /// The serialized backing field lets the inspector set the starting value, and SetInputEnabled
    /// changes it at runtime.
    /// </summary>
    [field: SerializeField] public bool InputEnabled { get; private set; } = true;

    private TopDownPlayer Player;

    void Awake()
    {
        Player = GetComponent<TopDownPlayer>();
    }

    public void SetInputEnabled(bool enabled)
    {
        InputEnabled = enabled;
    }

    void OnMove(InputValue value)
    {
        if (!InputEnabled) return;
        Player.Move(value.Get<Vector2>());
    }

    void OnInteract()
    {
        if (!InputEnabled) return;
        Player.Interact();
    }
    void OnMaskAction(InputValue value)
    {
        if (!InputEnabled) return;
        // Only a press uses the mask; a message with isPressed false does nothing.
        if (value.isPressed)
        {
            Player.UseMask();
        }
    }

    void OnPreviousMask()
    {
        if (!InputEnabled) return;
        Player.PreviousMask();
    }

    void OnNextMask()
    {
        if (!InputEnabled) return;
        Player.NextMask();
    }

    void OnRemoveMasks()
    {
        if (!InputEnabled) return;
        Player.StopUsingMasks();
    }
}

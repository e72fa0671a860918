using UnityEngine;
using FMODUnity;
using UnityUtils;
using UnityEngine.UI;
using UnityEngine.EventSystems;

/// <summary>
/// Requires a button component to be attached to the object it is attached to.
/// </summary>
[RequireComponent(typeof(UnityEngine.UI.Button))]
public class SoundButton : MonoBehaviour, IPointerEnterHandler
{
#region Private Fields

    [SerializeField] private EventReference onClickSfx;
    [SerializeField] private EventReference onHoverSfx;
    private UnityEngine.UI.Button button;

#endregion

#region Private Methods

    /// <summary>
    /// Subscribe to button onClick event.
    /// </summary>
    private void Awake()
    {
        button = GetComponent<UnityEngine.UI.Button>();

        // Added only in Awake, with no matching RemoveListener; the listener lives as long as the
        // Button, which sits on the same object and goes away with it.
        button.onClick.AddListener(PlayClickSound);
    }

    /// <summary>
    /// Play a one-time onClickSfx sound through the AudioManager.
    /// </summary>
    private void PlayClickSound()
    {
        // No onClickSfx was assigned.
        if (onClickSfx.IsNull) return;

        // Null passes no position or attachment for the one-shot; the click sound is resolved
        // through the shared AudioManager instance at the moment of playing.
        AudioManager.Instance.PlayOneShot(onClickSfx, null);
    }

    /// <summary>
    /// Play a one-time onHoverSfx sound through the AudioManager.
    /// </summary>
    private void PlayHoverSound()
    {
        if (onHoverSfx.IsNull) return;

        AudioManager.Instance.PlayOneShot(onHoverSfx, null);
    }

    /// <summary>
    /// Get the Button component from the object this script is attached to.
    /// </summary>
    private void OnValidate()
    {
        // Editor-time lookup so the reference is filled before Awake runs; RequireComponent
        // guarantees a Button exists.
        if (button == null)
            button = GetComponent<UnityEngine.UI.Button>();
    }

#endregion

#region Public Methods

    /// <summary>
    /// Play the hover sound when the pointer enters the button.
    /// </summary>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Hover sound plays on pointer entry regardless of whether the button is interactable.
        PlayHoverSound();
    }

#endregion
}

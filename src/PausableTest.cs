/*
 * Freezes its rigidbody while the game is paused by making it kinematic, and releases it on
 * unpause. It subscribes to the pause manager in Awake and OnEnable and unsubscribes in OnDisable.
 */
using Ibis.Pause;
using UnityEngine;

public class PausableTest : MonoBehaviour, IPausable
{
    private Rigidbody rigidbody;

    private void Awake()
    {
        rigidbody = GetComponent<Rigidbody>();
        // Subscribes again in OnEnable after each OnDisable; Suscribe ignores duplicates.
        PauseManager.Suscribe(this);
    }

    private void OnEnable()
    {
        PauseManager.Suscribe(this);
    }

    private void OnDisable()
    {
        PauseManager.Unsuscribe(this);
    }

    public void Pause()
    {
        rigidbody.isKinematic = true;
    }

    /// <summary>
    /// Sets the body non-kinematic whatever its setting was before Pause.
    /// </summary>
    public void Unpause()
    {
        rigidbody.isKinematic = false;
    }
}

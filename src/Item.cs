using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// An object the player picks up that does something when taken, set up in the inspector.
/// </summary>
public class Item : MonoBehaviour
{
    public UnityEvent OnInteraction;

    public void Interaction()
    {
        OnInteraction?.Invoke();
    }
}

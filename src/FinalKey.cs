using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// The last key of the puzzle. It counts as collected from its first pick-up on, and only that
/// first pick-up fires OnCollected.
/// </summary>
public class FinalKey : MonoBehaviour
{
    public UnityEvent OnCollected;

    public bool IsCollected { get; private set; }

    public void CollectKey()
    {
        if (IsCollected) return;

        IsCollected = true;
        OnCollected?.Invoke();
    }
}

using UnityEngine;

/// <summary>
/// The last key of the puzzle; it counts as collected from its first pick-up on.
/// </summary>
public class FinalKey : MonoBehaviour
{
    public bool IsCollected { get; private set; }

    public void CollectKey()
    {
        IsCollected = true;
    }
}

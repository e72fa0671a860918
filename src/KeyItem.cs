using UnityEngine;

/// <summary>
/// A key the player picks up. Picking it up reveals the next zone of its block manager.
/// </summary>
public class KeyItem : MonoBehaviour
{
    public BlockManager blockManager;
}

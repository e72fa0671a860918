/*
 * Asset that keeps the spawn point key across scene loads. Clear empties it, and a key with no
 * matching entry sends the player to the default point.
 */
using NaughtyAttributes;
using UnityEngine;

[CreateAssetMenu(menuName = "Mask/SpawnData", fileName = "SpawnData")]
public class PlayerSpawnData : ScriptableObject
{
    [field: SerializeField] public string SpawnPositionKey { get; private set; }

    public void SetTargetSpawnPosition(string key)
    {
        SpawnPositionKey = key;
    }

    [Button]
    public void Clear()
    {
        SpawnPositionKey = string.Empty;
    }
}

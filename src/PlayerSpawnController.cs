/*
 * At scene start, places the player on the spawn point keyed by the string stored in a spawn data
 * asset, or on the default point when that key has no entry. SetSpawnPosition writes that key for
 * the next scene.
 */
using AYellowpaper.SerializedCollections;
using Ibis;
using UnityEngine;

public class PlayerSpawnController : MonoBehaviour
{
    [SerializeField] private PlayerSpawnData SpawnData;
    [SerializeField] private PlayerSpawnPosition DefaultSpawnPosition;
    [SerializeField] private SerializedDictionary<string, PlayerSpawnPosition> SpawnPoints = new();

    private void Start()
    {
        if (SpawnPoints.TryGetValue(SpawnData.SpawnPositionKey, out var position))
            PlacePlayer(position);
        else
            PlacePlayer(DefaultSpawnPosition);
    }

    public void SetSpawnPosition(string key)
    {
        SpawnData.SetTargetSpawnPosition(key);
    }

    private void PlacePlayer(PlayerSpawnPosition spawnPosition)
    {
        // Copies only the position; the player's rotation is left as it was.
        GameManager.Instance.Player.transform.position = spawnPosition.transform.position;
    }

    #region Validation

    private void OnValidate()
    {
        // In the editor, renames each assigned spawn point's object after its key; for example,
        // key "Door" gives "SpawnPoint/Door".
        foreach (var kvp in SpawnPoints)
        {
            if (kvp.Value != null && kvp.Key.IsNotEmpty())
            {
                kvp.Value.gameObject.name = "SpawnPoint/" + kvp.Key;
            }
        }
    }
    #endregion
}

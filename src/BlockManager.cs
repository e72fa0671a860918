using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reveals its zones one at a time, in list order. A zone counts as hidden while it is inactive.
/// </summary>
public class BlockManager : MonoBehaviour
{
    [SerializeField] private List<GameObject> zones;

    /// <summary>
    /// Activates the first hidden zone in the list. Once every zone is shown, nothing changes.
    /// </summary>
    public void ShowNextZone()
    {
        foreach (GameObject zone in zones)
        {
            if (zone != null && !zone.activeSelf)
            {
                zone.SetActive(true);
                return;
            }
        }
    }
}

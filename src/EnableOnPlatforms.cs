/*
 * In Awake each target is set active only when the running platform is in the list, so an empty
 * platform list deactivates every target.
 */
using System.Collections.Generic;
using UnityEngine;

public class EnableOnPlatforms : MonoBehaviour
{
    public List<GameObject> Targets = new();
    public List<RuntimePlatform> Platforms = new();

    private void Awake()
    {
        foreach (var target in Targets)
        {
            target.SetActive(Platforms.Contains(Application.platform));
        }
    }
}

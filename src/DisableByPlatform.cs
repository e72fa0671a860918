/*
 * In Awake the object deactivates itself unless the running platform is listed, so an empty list
 * always hides it.
 */
using System.Collections.Generic;
using UnityEngine;

public class DisableByPlatform : MonoBehaviour
{
    public List<RuntimePlatform> EnabledPlatforms;

    private void Awake()
    {
        gameObject.SetActive(EnabledPlatforms.Contains(Application.platform));
    }
}

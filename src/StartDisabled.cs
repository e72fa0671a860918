/*
 * Hides its object in its first Start, which runs before default-order scripts, and disables
 * itself.
 */
using UnityEngine;

[DefaultExecutionOrder(-100)]
public class StartDisabled : MonoBehaviour
{
    private void Start()
    {
        gameObject.SetActive(false);
        enabled = false;
    }
}

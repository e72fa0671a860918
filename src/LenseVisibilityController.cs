using UnityEngine;

/// <summary>
/// Marks an object whose collisions follow its visibility through the lens. PlayerInteraction
/// finds every one and turns its colliders on or off by whether the camera renders its layer.
/// </summary>
public class LenseVisibilityController : MonoBehaviour
{
    /// <summary>
    /// Applies to the colliders of this object and of its children, inactive ones included.
    /// </summary>
    public void SetCollisionEnabled(bool enabled)
    {
        foreach (Collider objectCollider in GetComponentsInChildren<Collider>(true))
        {
            objectCollider.enabled = enabled;
        }
    }
}

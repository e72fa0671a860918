using UnityEngine;

/// <summary>
/// A lens the player holds and then looks through. It is equipped when the view points the same
/// way as its alignment point; while it is on, the main camera also renders the layers it reveals.
/// </summary>
public class LenseItem : MonoBehaviour
{
    [SerializeField] private Transform lensePoint;
    [SerializeField] private float alignmentTolerance = 15f;
    [SerializeField] private LayerMask revealedLayers;

    private bool isOn;

    /// <summary>
    /// Compares forward axes only, so rolling the lens around the view axis does not matter. For
    /// example, with a tolerance of 15, a view 10 degrees off the point's forward counts as aligned.
    /// Without an alignment point, the lens never aligns.
    /// </summary>
    public bool IsRotationSimilarToLensePoint(Transform camera)
    {
        if (camera == null || lensePoint == null) return false;

        return Vector3.Angle(camera.forward, lensePoint.forward) <= alignmentTolerance;
    }

    /// <summary>
    /// Adds the revealed layers to the main camera's culling mask. Calling it again while on
    /// changes nothing.
    /// </summary>
    public void LenseOn()
    {
        Camera mainCamera = Camera.main;
        if (isOn || mainCamera == null) return;

        mainCamera.cullingMask |= revealedLayers;
        isOn = true;
    }

    /// <summary>
    /// Removes the revealed layers from the main camera's culling mask, only if this lens added
    /// them, so a lens that was never on leaves the mask alone.
    /// </summary>
    public void LenseOff()
    {
        Camera mainCamera = Camera.main;
        if (!isOn || mainCamera == null) return;

        mainCamera.cullingMask &= ~revealedLayers;
        isOn = false;
    }
}

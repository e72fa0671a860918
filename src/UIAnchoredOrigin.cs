/*
 * Records a UI element's anchored position as its origin and can later put it back there, both
 * from inspector buttons.
 */
using NaughtyAttributes;
using UnityEngine;

[RequireComponent(typeof(RectTransform))]
public class UIAnchoredOrigin : MonoBehaviour
{
    public Vector2 OriginPosition;
    private RectTransform rectTransform;

    private void Awake()
    {
        Setup();
    }

    private void Setup()
    {
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
    }

    [Button]
    public void SetOrigin()
    {
        // In the editor these buttons can run before Awake has cached the RectTransform, so it is
        // fetched here; builds rely on Awake.
        if (Application.isEditor)
        {
            Setup();
        }

        OriginPosition = rectTransform.anchoredPosition;
    }

    [Button]
    public void ResetToOrigin()
    {
        if (Application.isEditor)
        {
            Setup();
        }

        rectTransform.anchoredPosition = OriginPosition;
    }
}

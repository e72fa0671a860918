// Stand-in for UnityEngine.Canvas and CanvasGroup (engine stand-in; no Unity here): nothing is
// drawn; they hold their sorting, alpha and interaction flags (Selectable reads the groups).
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public class Canvas : Behaviour
    {
        [field: SerializeField] public int sortingOrder { get; set; }
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        [field: SerializeField] public bool interactable { get; set; } = true;
        [field: SerializeField] public bool blocksRaycasts { get; set; } = true;
        [field: SerializeField] public bool ignoreParentGroups { get; set; }
    }
}

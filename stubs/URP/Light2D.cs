// Stand-in for URP's UnityEngine.Rendering.Universal.Light2D (no URP here): nothing is lit; the
// light holds its radii, intensity and colour.
namespace UnityEngine.Rendering.Universal
{
    public class Light2D : Behaviour
    {
        [field: SerializeField] public float pointLightOuterRadius { get; set; } = 1f;
        [field: SerializeField] public float intensity { get; set; } = 1f;
        [field: SerializeField] public Color color { get; set; } = Color.white;
    }
}

using UnityEngine;
using UnityEngine.Rendering.Universal;

/// <summary>
/// Widens the player's light while the dark mask is worn and shrinks it otherwise.
/// </summary>
public class CaveLightManager : MonoBehaviour
{
    [Header("Referencias")]
    [Tooltip("Arrastra aquí el componente Light 2D de tu personaje")]
    private Light2D luzPersonaje;

    [Header("Configuración de Radios")]
    [SerializeField] private float radioPequeño = 2f;
    [SerializeField] private float radioGrande = 8f;
    [SerializeField] private float velocidadTransicion = 5f; 

    [Header("Debug / Pruebas")]
    [Tooltip("Marca esta casilla para simular que tienes el objeto")]
    [SerializeField]
    private bool DarkMaskUsed = false;

    private float radioObjetivo;

    void Start()
    {
        // Starts at the target radius at once so the light does not animate from its old size.
        radioObjetivo = DarkMaskUsed ? radioGrande : radioPequeño;
        // Requires GameManager and its Player to exist before this Start runs.
        luzPersonaje = GameManager.Instance.Player.Light;
        if (luzPersonaje != null) Debug.Log(luzPersonaje.gameObject.name);
        if (luzPersonaje != null)
        {
            GameManager.Instance.Player.TurnOnLight();
            luzPersonaje.pointLightOuterRadius = radioObjetivo;
        }
    }

    void Update()
    {
        if (luzPersonaje == null) return;

        // 1. Determinar el tamaño objetivo
        radioObjetivo = DarkMaskUsed ? radioGrande : radioPequeño;
       
        // 3. Aplicar el cambio suave (Lerp)
        luzPersonaje.pointLightOuterRadius = Mathf.Lerp(luzPersonaje.pointLightOuterRadius, radioObjetivo, Time.deltaTime * velocidadTransicion);
    }

    /// <summary>
    /// Only takes effect once Start has cached the player light.
    /// </summary>
    void OnValidate()
    {
        // Esto permite que si cambias el bool en el Inspector (o con el script externo),
        // la luz reaccione visualmente inmediatamente.
        if (luzPersonaje != null)
        {
            // Calculamos el objetivo deseado basado en el bool
            float objetivo = DarkMaskUsed ? radioGrande : radioPequeño;

            // Aplicamos el valor para que lo veas en el Editor
            luzPersonaje.pointLightOuterRadius = objetivo;
        }
    }

    /// <summary>
    /// Any mask other than DarkMask shrinks the light again.
    /// </summary>
    public void CheckDarkMask(MaskType maskType)
    {
        if(maskType == MaskType.DarkMask) { DarkMaskUsed = true; }
        else DarkMaskUsed = false;
    }

    /// <summary>
    /// Subscription lives only while enabled, so a disabled manager ignores mask changes.
    /// </summary>
    public void OnEnable()
    {
        TopDownPlayer.OnMaskChanged += CheckDarkMask;
    }

    public void OnDisable()
    {
        TopDownPlayer.OnMaskChanged -= CheckDarkMask;
    }
}

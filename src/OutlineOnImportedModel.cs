/*
 * Adds an InvertedHullOutlineLowPoly component to every child mesh that has a MeshRenderer, or
 * reuses one already there. It copies this component's shared material and options onto each and
 * asks each to rebuild its hull. It runs on every enable and from the inspector context menu, so
 * settings changed here reach the children the next time either happens.
 */
using UnityEngine;

[DisallowMultipleComponent]
public class OutlineOnImportedModel : MonoBehaviour
{
    [Header("Material con shader Custom/InvertedHullOutlineURP")]
    public Material outlineMaterial;

    [Header("Opciones")]
    public bool includeInactive = true;
    public bool matchLayer = true;
    public string hullChildName = "_OutlineHull";
    public float positionQuantize = 10000f;

    [Header("Overrides globales (opcional)")]
    public bool overrideWidthEnabled = false;
    [Range(0f, 0.1f)] public float overrideWidth = 0.02f;

    public bool overrideColorEnabled = false;
    public Color overrideColor = Color.black;

    void OnEnable() => ApplyToChildren();

    [ContextMenu("Auto Setup Outlines")]
    public void AutoSetup() => ApplyToChildren();

    public void ApplyToChildren()
    {
        // Without a material nothing is touched, so existing child components keep their previous
        // settings.
        if (!outlineMaterial)
        {
            Debug.LogError($"[OutlineOnImportedModel] outlineMaterial es null en {name}");
            return;
        }

        // A blank name is reset to the default so hull objects can still be recognised and skipped
        // in the loop below.
        if (string.IsNullOrWhiteSpace(hullChildName))
            hullChildName = "_OutlineHull";

        Debug.Log($"[OutlineOnImportedModel] Aplicando outlines a {name}. Material: {outlineMaterial.name}");

        var filters = GetComponentsInChildren<MeshFilter>(includeInactive);
        Debug.Log($"[{nameof(OutlineOnImportedModel)}] Encontrados {filters.Length} MeshFilters en {name}");

        foreach (var filter in filters)
        {
            if (!filter || !filter.sharedMesh) continue;

            // Evita procesarse a sí mismo si OnEnable se dispara varias veces
            if (filter.gameObject.name == hullChildName) continue;

            // Asegura que sea un objetivo “válido” (con renderer)
            var mr = filter.GetComponent<MeshRenderer>();
            if (!mr) continue;

            Debug.Log($"[OutlineOnImportedModel] Procesando {filter.name}");

            // An existing component is reused rather than duplicated, so repeated enables
            // reconfigure the same one.
            var comp = filter.GetComponent<InvertedHullOutlineLowPoly>();
            if (!comp)
            {
                comp = filter.gameObject.AddComponent<InvertedHullOutlineLowPoly>();
                Debug.Log($"[OutlineOnImportedModel] Componente InvertedHullOutlineLowPoly añadido a {filter.name}");
            }

            // Config
            comp.outlineMaterial  = outlineMaterial;
            comp.childName        = hullChildName;
            comp.matchLayer       = matchLayer;
            comp.positionQuantize = positionQuantize;

            // Disabled overrides are passed as a width of 0 and default(Color), with all channels
            // zero, rather than being left unchanged.
            comp.overrideWidth = overrideWidthEnabled ? overrideWidth : 0f;
            comp.overrideColor = overrideColorEnabled ? overrideColor : default(Color);

            // Construir hull ahora
            comp.RefreshOutline();
            Debug.Log($"[OutlineOnImportedModel] Outline configurado para {filter.name}");
        }
        
        Debug.Log($"[OutlineOnImportedModel] Finalizado ApplyToChildren en {name}");
    }
}

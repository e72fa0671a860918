using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Outlines a mesh with an inverted hull: a child renders the object's mesh with the outline
/// material, whose shader pushes each vertex out along its normal. Normals are averaged over the
/// vertices that share a position, so the hard edges of low-poly models do not split the hull.
/// </summary>
[DisallowMultipleComponent]
public class InvertedHullOutlineLowPoly : MonoBehaviour
{
    public Material outlineMaterial;
    public string childName = "_OutlineHull";
    public bool matchLayer = true;
    /// <summary>
    /// Positions are multiplied by this and rounded before they are compared. For example, 10000
    /// merges vertices closer than 0.0001. A value of 0 or less uses 10000.
    /// </summary>
    public float positionQuantize = 10000f;
    /// <summary>
    /// 0 keeps the material's own "_OutlineWidth".
    /// </summary>
    public float overrideWidth = 0f;
    /// <summary>
    /// default(Color), with every channel 0, keeps the material's own "_OutlineColor".
    /// </summary>
    public Color overrideColor = default(Color);

    private Mesh hullMesh;
    private Material materialInstance;

    /// <summary>
    /// Builds the hull child on the first call and rebuilds its mesh and material on later ones.
    /// Without a material or a source mesh it does nothing.
    /// </summary>
    public void RefreshOutline()
    {
        var sourceFilter = GetComponent<MeshFilter>();
        if (!outlineMaterial || !sourceFilter || !sourceFilter.sharedMesh) return;
        Mesh source = sourceFilter.sharedMesh;

        Transform hull = transform.Find(childName);
        if (hull == null)
        {
            hull = new GameObject(childName).transform;
            hull.SetParent(transform, false);
        }
        if (matchLayer) hull.gameObject.layer = gameObject.layer;

        var hullFilter = hull.GetComponent<MeshFilter>();
        if (!hullFilter) hullFilter = hull.gameObject.AddComponent<MeshFilter>();
        var hullRenderer = hull.GetComponent<MeshRenderer>();
        if (!hullRenderer) hullRenderer = hull.gameObject.AddComponent<MeshRenderer>();

        if (!hullMesh) hullMesh = new Mesh { name = source.name + "_Hull" };
        else hullMesh.Clear();

        Vector3[] vertices = source.vertices;
        hullMesh.vertices = vertices;
        hullMesh.triangles = source.triangles;
        Vector3[] normals = source.normals;
        if (normals.Length != vertices.Length)
        {
            hullMesh.RecalculateNormals();
            normals = hullMesh.normals;
        }
        hullMesh.normals = AverageNormalsByPosition(vertices, normals);
        hullFilter.sharedMesh = hullMesh;

        hullRenderer.sharedMaterial = BuildMaterial();
    }

    private Vector3[] AverageNormalsByPosition(Vector3[] vertices, Vector3[] normals)
    {
        float quantize = positionQuantize > 0f ? positionQuantize : 10000f;
        var keys = new (long, long, long)[vertices.Length];
        var sums = new Dictionary<(long, long, long), Vector3>();

        for (int i = 0; i < vertices.Length; i++)
        {
            Vector3 v = vertices[i];
            keys[i] = (Quantize(v.x, quantize), Quantize(v.y, quantize), Quantize(v.z, quantize));
            sums.TryGetValue(keys[i], out Vector3 sum);
            sums[keys[i]] = sum + normals[i];
        }

        var averaged = new Vector3[vertices.Length];
        for (int i = 0; i < vertices.Length; i++)
        {
            averaged[i] = sums[keys[i]].normalized;
        }
        return averaged;
    }

    private static long Quantize(float value, float quantize) => (long)System.Math.Round((double)value * quantize);

    /// <summary>
    /// With no override set, the hull shares outlineMaterial. Otherwise it gets its own copy with the
    /// overrides, replacing the copy a previous call made.
    /// </summary>
    private Material BuildMaterial()
    {
        if (materialInstance) Destroy(materialInstance);
        materialInstance = null;

        bool widthSet = overrideWidth > 0f;
        bool colorSet = overrideColor != default(Color);
        if (!widthSet && !colorSet) return outlineMaterial;

        materialInstance = new Material(outlineMaterial);
        if (widthSet) materialInstance.SetFloat("_OutlineWidth", overrideWidth);
        if (colorSet) materialInstance.SetColor("_OutlineColor", overrideColor);
        return materialInstance;
    }
}

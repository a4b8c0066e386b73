// Stand-in for the asset-store MeshCombiner: gathers the children's meshes and materials onto the group object, removing the children when asked.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombiner : MonoBehaviour
{
    public bool CreateMultiMaterialMesh;
    public bool DestroyCombinedChildren;

    /// <summary>One mesh in the group's space with a sub-mesh per distinct material (or the first material only).</summary>
    public void CombineMeshes(bool showCreatedMeshInfo)
    {
        var vertices = new List<Vector3>();
        var materials = new List<Material>();
        var combined = new List<MeshRenderer>();
        var children = new HashSet<Transform>();
        foreach (MeshRenderer r in GetComponentsInChildren<MeshRenderer>())
        {
            if (r.gameObject == gameObject || !r.enabled) continue;
            combined.Add(r);
            MeshFilter filter = r.GetComponent<MeshFilter>();
            if (filter != null && filter.sharedMesh != null)
                foreach (Vector3 v in filter.sharedMesh.vertices) vertices.Add(transform.InverseTransformPoint(r.transform.TransformPoint(v)));
            foreach (Material m in r.sharedMaterials)
                if (m != null && !materials.Contains(m) && (CreateMultiMaterialMesh || materials.Count == 0)) materials.Add(m);
            Transform top = r.transform;
            while (top.parent != transform) top = top.parent;
            children.Add(top);
        }
        var mesh = new Mesh { name = name + " Combined", vertices = vertices.ToArray(), subMeshCount = Mathf.Max(1, materials.Count) };
        (GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>()).sharedMesh = mesh;
        (GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>()).sharedMaterials = materials.ToArray();
        if (DestroyCombinedChildren) foreach (Transform child in children) Destroy(child.gameObject);
        else foreach (MeshRenderer r in combined) r.enabled = false;
        if (showCreatedMeshInfo) Debug.Log($"{name}: {combined.Count} meshes combined, {vertices.Count} vertices, {materials.Count} materials");
    }
}

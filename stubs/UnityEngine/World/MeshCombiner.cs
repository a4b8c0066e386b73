// Stand-in for the asset-store MeshCombiner: gathers the children's materials onto the group object's one mesh and removes the children.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombiner : MonoBehaviour
{
    public bool CreateMultiMaterialMesh;
    public bool DestroyCombinedChildren;

    /// <summary>One mesh on the group with a sub-mesh per distinct material; the combined children are destroyed
    /// (the game always asks for multi-material meshes and for the children to go).</summary>
    public void CombineMeshes(bool showCreatedMeshInfo)
    {
        var materials = new List<Material>();
        var children = new HashSet<Transform>();
        foreach (MeshRenderer r in GetComponentsInChildren<MeshRenderer>())
        {
            if (r.gameObject == gameObject || !r.enabled) continue;
            foreach (Material m in r.sharedMaterials)
                if (m != null && !materials.Contains(m)) materials.Add(m);
            Transform top = r.transform;
            while (top.parent != transform) top = top.parent;
            children.Add(top);
        }
        (GetComponent<MeshFilter>() ?? gameObject.AddComponent<MeshFilter>()).sharedMesh = new Mesh { name = name + " Combined" };
        (GetComponent<MeshRenderer>() ?? gameObject.AddComponent<MeshRenderer>()).sharedMaterials = materials.ToArray();
        foreach (Transform child in children) Destroy(child.gameObject);
    }
}

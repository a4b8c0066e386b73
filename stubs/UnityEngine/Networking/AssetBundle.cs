// Stand-in for Unity's UnityEngine.AssetBundle. A stand-in bundle is a text file: the line "UnityStandInBundle", then one line per object, "<depth> <name> [Component[:arg,arg]]...", depth 0 starting an asset; a Renderer's args are its material names.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        const string Header = "UnityStandInBundle";
        static readonly List<AssetBundle> loaded = new List<AssetBundle>();
        static Dictionary<string, Type> componentTypes;

        readonly string path;
        readonly List<GameObject> assets = new List<GameObject>();
        readonly List<string> assetNames = new List<string>();

        AssetBundle(string path) { this.path = path; }

        /// <summary>Builds every asset's object tree; null, with an error logged, for a missing or unreadable file or one already loaded.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            string full = Path.GetFullPath(path);
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            if (loaded.Any(b => b.path == full))
            {
                Debug.LogError($"The AssetBundle '{path}' can't be loaded because another AssetBundle with the same files is already loaded.");
                return null;
            }
            string[] lines = File.ReadAllLines(full);
            var objects = new List<(int depth, string name, string[] components)>();
            bool valid = lines.Length > 0 && lines[0].Trim() == Header;
            for (int i = 1; valid && i < lines.Length; i++)
            {
                string[] parts = lines[i].Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                if (parts.Length == 0)
                    continue;
                int depth = -1;
                valid = parts.Length >= 2 && int.TryParse(parts[0], out depth) && depth >= 0
                    && depth <= (objects.Count == 0 ? 0 : objects[^1].depth + 1);
                if (valid)
                    objects.Add((depth, parts[1], parts[2..]));
            }
            if (!valid)
            {
                Debug.LogError("Unable to read header from archive file: " + path);
                return null;
            }

            var bundle = new AssetBundle(full) { name = Path.GetFileName(full) };
            var parents = new List<Transform>();
            foreach (var (depth, name, components) in objects)
            {
                var go = new GameObject(name);
                Engine.MarkAsset(go); // before its components, so none of them wakes
                parents.RemoveRange(depth, parents.Count - depth);
                if (depth > 0)
                    go.transform.SetParent(parents[depth - 1], false);
                else
                {
                    bundle.assets.Add(go);
                    // Stores the lowercased object name, whereas Unity's GetAllAssetNames gives
                    // lowercased full asset paths.
                    bundle.assetNames.Add(name.ToLowerInvariant());
                }
                parents.Add(go.transform);
                foreach (string component in components)
                    AddComponent(go, component);
            }
            loaded.Add(bundle);
            return bundle;
        }

        /// <summary>Adds a component named like a UnityEngine type; "Name:a,b" gives a Renderer the materials a and b.</summary>
        static void AddComponent(GameObject go, string spec)
        {
            string[] parts = spec.Split(':', 2);
            componentTypes ??= typeof(Component).Assembly.GetTypes()
                .Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
                .OrderBy(t => t.Namespace == "UnityEngine" ? 0 : 1)
                .GroupBy(t => t.Name).ToDictionary(g => g.Key, g => g.First());
            if (!componentTypes.TryGetValue(parts[0], out Type type))
            {
                Debug.LogWarning($"The referenced component '{parts[0]}' on '{go.name}' is missing.");
                return;
            }
            Component c = go.GetComponent(type) ?? go.AddComponent(type);
            if (parts.Length < 2 || !(c is Renderer renderer))
                return;
            // Each listed material is a new one with the URP Lit shader, whereas Unity loads the
            // materials and shaders stored in the bundle.
            Shader shader = Shader.Find("Universal Render Pipeline/Lit");
            renderer.sharedMaterials = parts[1].Split(',', StringSplitOptions.RemoveEmptyEntries).Select(n => new Material(shader) { name = n }).ToArray();
        }

        public string[] GetAllAssetNames() => assetNames.ToArray();

        public Object LoadAsset(string name)
        {
            int i = assetNames.IndexOf(name.ToLowerInvariant());
            return i >= 0 ? assets[i] : null;
        }

        /// <summary>Frees the file for loading again; with true also destroys the assets.</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            loaded.Remove(this);
            if (unloadAllLoadedObjects)
                foreach (var asset in assets)
                    DestroyImmediate(asset);
            DestroyImmediate(this);
        }
    }
}

// Builds blank placeholder scenes in code: scripts on objects, every object reference filled with a placeholder
// named after the field, prefabs, and buttons for the methods a scene's UI events would call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Player
{
    public class SceneBuilder
    {
        public static readonly Assembly Game = typeof(StoreManeger.Login).Assembly;
        static readonly string[] messages = { "Awake", "Start", "Update", "FixedUpdate", "LateUpdate", "OnEnable", "OnDisable", "OnDestroy" };
        readonly Dictionary<string, GameObject> named = new Dictionary<string, GameObject>();

        /// <summary>The scene object of that name (made when missing), with these components.</summary>
        public GameObject Obj(string name, params Type[] components)
        {
            if (!named.TryGetValue(name, out GameObject go) || go == null) named[name] = go = new GameObject(name);
            foreach (Type t in components)
                if (go.GetComponent(t) == null && go.AddComponent(t) is Button) Child(go, "Text", typeof(Text));
            return go;
        }
        public T Script<T>(string objectName = null) where T : Component => (T)Obj(objectName ?? typeof(T).Name, typeof(T)).GetComponent(typeof(T));

        /// <summary>A child of parent with that name and components.</summary>
        public static GameObject Child(GameObject parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>A prefab: an asset tree that Instantiate copies.</summary>
        public GameObject Prefab(string name, Action<GameObject> build, params Type[] components)
        {
            var go = new GameObject(name, components);
            build?.Invoke(go);
            Engine.MarkAsset(go);
            return go;
        }

        static bool Serialized(FieldInfo f) => !f.IsStatic && !f.IsInitOnly && (f.IsPublic || f.GetCustomAttribute<SerializeField>() != null) && f.GetCustomAttribute<NonSerializedAttribute>() == null;

        /// <summary>Fills what the scene file would hold: null object references get placeholders named after the field,
        /// null lists, arrays, strings and serializable classes become empty ones, as Unity's serializer leaves them.</summary>
        public void Fill()
        {
            foreach (MonoBehaviour b in Engine.SceneObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b.GetType().Assembly == Game).ToArray())
                Fill(b);
        }
        public void Fill(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly).Where(Serialized))
                {
                    object v = f.GetValue(c);
                    if (v is Object o ? o != null : v != null) continue;
                    object filled = Placeholder(f.FieldType, f.Name);
                    if (filled != null) f.SetValue(c, filled);
                }
        }
        object Placeholder(Type type, string name)
        {
            if (type == typeof(string)) return "";
            if (type == typeof(GameObject)) return Obj(name);
            if (type == typeof(Transform)) return Obj(name).transform;
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
            {
                if (!named.ContainsKey(name) && type.Assembly == Game && Object.FindObjectOfType(type, true) is Component existing) return existing;
                return Obj(name, type).GetComponent(type);
            }
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (typeof(IList).IsAssignableFrom(type) && type.IsGenericType) return Activator.CreateInstance(type);
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null) return Activator.CreateInstance(type);
            return null;
        }

        /// <summary>Each public void method of the scene's scripts that a UI event would call gets a button named after
        /// it (a toggle for a bool argument), unless the scene already holds an object of that name.</summary>
        public void Wire()
        {
            foreach (MonoBehaviour b in Engine.SceneObjects().SelectMany(g => g.GetComponents<MonoBehaviour>()).Where(b => b.GetType().Assembly == Game).ToArray())
                foreach (MethodInfo m in b.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (m.ReturnType != typeof(void) || m.IsSpecialName || messages.Contains(m.Name)) continue;
                    ParameterInfo[] p = m.GetParameters();
                    if (named.ContainsKey(m.Name) && named[m.Name].GetComponent<Selectable>() == null) continue;
                    if (p.Length == 0) Obj(m.Name, typeof(Button)).GetComponent<Button>().onClick.AddListener(() => m.Invoke(b, null));
                    else if (p.Length == 1 && p[0].ParameterType == typeof(bool)) Obj(m.Name, typeof(Toggle)).GetComponent<Toggle>().onValueChanged.AddListener(v => m.Invoke(b, new object[] { v }));
                }
        }
    }
}

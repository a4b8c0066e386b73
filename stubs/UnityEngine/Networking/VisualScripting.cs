// Stand-in for Unity Visual Scripting's AddComponent extension (Unity.VisualScripting.ComponentHolderProtocol), callable on a component too.
using UnityEngine;

namespace Unity.VisualScripting
{
    public static class ComponentHolderProtocol
    {
        public static T AddComponent<T>(this Object uo) where T : Component =>
            uo is GameObject go ? go.AddComponent<T>() : ((Component)uo).gameObject.AddComponent<T>();
    }
}

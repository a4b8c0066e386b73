// Stand-in for Unity's UnityEngine.JsonUtility: Unity's serializer rules (public or [SerializeField] fields, no properties, no dictionaries) on Newtonsoft.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            NullValueHandling = NullValueHandling.Ignore,
            DateParseHandling = DateParseHandling.None,
        };

        public static string ToJson(object obj)
        {
            if (obj == null)
                return "";
            var text = new StringWriter(CultureInfo.InvariantCulture);
            using (var writer = new JsonTextWriter(text) { Formatting = Formatting.None })
                JsonSerializer.Create(settings).Serialize(writer, obj);
            return text.ToString();
        }

        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (typeof(Object).IsAssignableFrom(type))
                throw new ArgumentException($"Cannot deserialize JSON to new instances of type '{type.Name}.'");
            if (!json.TrimStart().StartsWith("{"))
                throw new ArgumentException("JSON must represent an object type.");
            try
            {
                return JsonConvert.DeserializeObject(json, type, settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message);
            }
        }

        /// <summary>Unity's serialized fields, base class first; null strings, lists and classes written empty as Unity does.</summary>
        class UnityFields : DefaultContractResolver
        {
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                var chain = new List<Type>();
                for (var t = type; t != null && t != typeof(object) && !(t.Assembly == typeof(Object).Assembly && typeof(Object).IsAssignableFrom(t)); t = t.BaseType)
                    chain.Insert(0, t);
                var properties = new List<JsonProperty>();
                foreach (var t in chain)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute)) && Serializable(f.FieldType))
                        {
                            var p = CreateProperty(f, memberSerialization);
                            p.Readable = p.Writable = true;
                            p.ValueProvider = new FieldValue(f);
                            properties.Add(p);
                        }
                return properties;
            }

            static bool Serializable(Type t)
            {
                if (t.IsPrimitive || t.IsEnum || t == typeof(string))
                    return true;
                // UnityEngine.Object fields are left out, whereas Unity's JsonUtility writes such
                // references as an instanceID object.
                if (typeof(Object).IsAssignableFrom(t))
                    return false;
                Type element = t.IsArray && t.GetArrayRank() == 1 ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null;
                if (element != null)
                    return !element.IsArray && !IsList(element) && Serializable(element);
                if (t.IsValueType && t.Namespace == "UnityEngine")
                    return true;
                return t.IsDefined(typeof(SerializableAttribute), false) && !t.IsAbstract && !t.IsArray && t.Assembly != typeof(object).Assembly;
            }

            static bool IsList(Type t) => t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>);
        }

        class FieldValue : IValueProvider
        {
            readonly FieldInfo field;
            public FieldValue(FieldInfo field) { this.field = field; }
            public void SetValue(object target, object value) => field.SetValue(target, value);

            public object GetValue(object target)
            {
                object value = field.GetValue(target);
                if (value != null)
                    return value;
                Type t = field.FieldType;
                return t == typeof(string) ? "" : t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true);
            }
        }
    }
}

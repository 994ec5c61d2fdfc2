// Stand-in for the Unity engine's JsonUtility, over System.Text.Json: public and [SerializeField] fields
// only; as in the engine, nested serializable objects and lists are never left null after FromJson.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions options = makeOptions(false);
        static readonly JsonSerializerOptions pretty = makeOptions(true);

        static JsonSerializerOptions makeOptions(bool indented)
        {
            DefaultJsonTypeInfoResolver resolver = new DefaultJsonTypeInfoResolver();
            resolver.Modifiers.Add(fieldsOnly);
            return new JsonSerializerOptions
            {
                TypeInfoResolver = resolver,
                WriteIndented = indented,
                NumberHandling = JsonNumberHandling.AllowReadingFromString | JsonNumberHandling.AllowNamedFloatingPointLiterals,
                Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
            };
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
        public static object FromJson(string json, Type type)
        {
            // A null or empty string gives null in this stub, while Unity throws an
            // ArgumentException saying the JSON document is empty.
            if (string.IsNullOrEmpty(json)) return null;
            object obj = JsonSerializer.Deserialize(json, type, options);
            fill(obj, 0);
            return obj;
        }

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            return JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : options);
        }

        static IEnumerable<FieldInfo> serializedFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false)) continue;
                    if (!serializable(f.FieldType, true)) continue;
                    yield return f;
                }
            }
        }

        static bool serializable(Type t, bool allowList)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsArray) return allowList && t.GetArrayRank() == 1 && serializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowList && serializable(t.GetGenericArguments()[0], false);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Namespace == "UnityEngine");
        }

        static void fieldsOnly(JsonTypeInfo info)
        {
            if (info.Kind != JsonTypeInfoKind.Object) return;
            info.Properties.Clear();
            foreach (FieldInfo f in serializedFields(info.Type))
            {
                FieldInfo field = f;
                JsonPropertyInfo p = info.CreateJsonPropertyInfo(field.FieldType, field.Name);
                p.Get = o => field.GetValue(o);
                p.Set = (o, v) => field.SetValue(o, v);
                info.Properties.Add(p);
            }
        }

        /// <summary>The engine's serializer never leaves a nested serializable object or a list null.</summary>
        static void fill(object obj, int depth)
        {
            if (obj == null || depth > 7 || obj.GetType().IsPrimitive || obj is string) return;
            foreach (FieldInfo f in serializedFields(obj.GetType()))
            {
                Type t = f.FieldType;
                object v = f.GetValue(obj);
                if (v == null)
                {
                    if (t == typeof(string) || t.IsValueType) continue;
                    v = t.IsArray ? Array.CreateInstance(t.GetElementType(), 0) : Activator.CreateInstance(t, true);
                    f.SetValue(obj, v);
                }
                if (v is IList) { foreach (object e in (IList)v) if (e != null && !e.GetType().IsValueType) fill(e, depth + 1); }
                else if (!t.IsValueType && t != typeof(string)) fill(v, depth + 1);
            }
        }
    }
}

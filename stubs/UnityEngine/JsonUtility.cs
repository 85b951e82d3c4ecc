// Stand-in for the Unity engine's JsonUtility: public and [SerializeField] fields of [Serializable]
// classes, nested classes, arrays, List<T>, enums as numbers, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static string ToJson(object obj) { return ToJson(obj, false); }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return string.Empty;
            return Write(obj, obj.GetType()).ToJsonString(new JsonSerializerOptions { WriteIndented = prettyPrint });
        }

        public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            object obj = Create(type);
            FromJsonOverwrite(json, obj);
            return obj;
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            JsonNode node = JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true });
            if (!(node is JsonObject))
                throw new ArgumentException("JSON parse error: the root of the document must be an object.");
            Fill(objectToOverwrite, (JsonObject)node);
        }

        // Serialized strings are never null in engine assets; a missing one reads as empty.
        internal static void EmptyNullStrings(object obj)
        {
            if (obj == null) return;
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                object v = f.GetValue(obj);
                if (f.FieldType == typeof(string) && v == null) f.SetValue(obj, string.Empty);
                else if (v is Array a && !f.FieldType.GetElementType().IsPrimitive && f.FieldType.GetElementType() != typeof(string))
                    foreach (object item in a) EmptyNullStrings(item);
                else if (v != null && IsSerializableClass(f.FieldType)) EmptyNullStrings(v);
            }
        }

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsNotSerialized || f.IsInitOnly) continue;
                    if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    list.Add(f);
                }
            }
            return list;
        }

        static bool IsSerializableClass(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && t.GetCustomAttribute<SerializableAttribute>() != null && !t.IsArray && !t.IsGenericType;
        }

        static object Create(Type type)
        {
            if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return type.IsValueType ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
            return Activator.CreateInstance(type, true);
        }

        static void Fill(object obj, JsonObject json)
        {
            foreach (FieldInfo f in Fields(obj.GetType()))
            {
                JsonNode value;
                if (!json.TryGetPropertyValue(f.Name, out value)) continue;
                object current = f.GetValue(obj);
                f.SetValue(obj, Read(value, f.FieldType, current));
            }
        }

        static object Read(JsonNode node, Type type, object current)
        {
            if (node == null) return type.IsValueType ? Activator.CreateInstance(type) : null;
            if (type == typeof(string)) return node is JsonValue ? node.ToString() : node.ToJsonString();
            if (type == typeof(bool)) return node.GetValueKind() == JsonValueKind.True || (node.GetValueKind() == JsonValueKind.Number && node.GetValue<double>() != 0);
            if (type.IsEnum) return Enum.ToObject(type, Convert.ToInt64(Number(node)));
            if (type.IsPrimitive || type == typeof(decimal)) return Convert.ChangeType(Number(node), type, CultureInfo.InvariantCulture);
            if (typeof(Object).IsAssignableFrom(type)) return current;
            if (type.IsArray)
            {
                Type element = type.GetElementType();
                var items = node is JsonArray arr ? arr.Select(n => Read(n, element, null)).ToArray() : new object[0];
                Array result = Array.CreateInstance(element, items.Length);
                for (int i = 0; i < items.Length; i++) result.SetValue(items[i], i);
                return result;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                Type element = type.GetGenericArguments()[0];
                var list = (IList)Activator.CreateInstance(type);
                if (node is JsonArray arr)
                    foreach (JsonNode n in arr) list.Add(Read(n, element, null));
                return list;
            }
            // Any nested class or struct that meets a JSON object is filled here with no check for
            // [Serializable]; Unity's serializer leaves such a field alone unless its type carries
            // that attribute.
            if (node is JsonObject o)
            {
                object target = current ?? Create(type);
                Fill(target, o);
                return target;
            }
            return current;
        }

        static double Number(JsonNode node)
        {
            if (node.GetValueKind() == JsonValueKind.String)
                return double.Parse(node.GetValue<string>(), CultureInfo.InvariantCulture);
            if (node.GetValueKind() == JsonValueKind.True) return 1;
            if (node.GetValueKind() == JsonValueKind.False) return 0;
            return node.GetValue<double>();
        }

        static JsonNode Write(object value, Type type)
        {
            if (type == typeof(string)) return JsonValue.Create((string)value ?? string.Empty);
            if (type == typeof(bool)) return JsonValue.Create((bool)value);
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            if (type == typeof(float)) return JsonValue.Create((float)value);
            if (type == typeof(double)) return JsonValue.Create((double)value);
            if (type.IsPrimitive) return JsonValue.Create(Convert.ToInt64(value));
            if (typeof(Object).IsAssignableFrom(type))
                return new JsonObject { ["instanceID"] = value is Object o && o ? o.GetInstanceID() : 0 };
            if (type.IsArray || type.IsGenericType)
            {
                Type element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var arr = new JsonArray();
                if (value is IList list)
                    foreach (object item in list) arr.Add(Write(item, element));
                return arr;
            }
            var obj = new JsonObject();
            if (value == null) value = Create(type);
            foreach (FieldInfo f in Fields(type))
            {
                Type ft = f.FieldType;
                if (ft.IsInterface || (ft.IsGenericType && ft.GetGenericTypeDefinition() != typeof(List<>))) continue;
                // The !ft.IsValueType test lets any struct field through without [Serializable],
                // where Unity writes a custom struct only when it is marked with that attribute.
                if (!ft.IsPrimitive && !ft.IsEnum && ft != typeof(string) && !ft.IsArray && !ft.IsGenericType
                    && !typeof(Object).IsAssignableFrom(ft) && !ft.IsValueType && ft.GetCustomAttribute<SerializableAttribute>() == null)
                    continue;
                obj[f.Name] = Write(f.GetValue(value), ft);
            }
            return obj;
        }
    }
}

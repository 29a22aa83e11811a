// Stand-in for the engine's JsonUtility.FromJson: public fields and [SerializeField] private fields
// by name. A key missing from the JSON leaves the field as constructed, except a field of a
// [Serializable] class type, which is always created; missing strings and arrays stay null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json)
        {
            using (var document = JsonDocument.Parse(json))
                return (T)Read(document.RootElement, typeof(T));
        }

        static object Read(JsonElement e, Type type)
        {
            if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : null;
            if (type == typeof(bool)) return e.ValueKind == JsonValueKind.True;
            if (type == typeof(int)) return (int)e.GetDouble();
            if (type == typeof(float)) return (float)e.GetDouble();
            if (type.IsEnum) return Enum.ToObject(type, (int)e.GetDouble());
            if (type.IsArray || IsList(type))
            {
                if (e.ValueKind != JsonValueKind.Array) return null;
                var element = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
                var items = e.EnumerateArray().Select(item => Read(item, element)).ToList();
                if (IsList(type))
                {
                    var list = (IList)Activator.CreateInstance(type);
                    items.ForEach(item => list.Add(item));
                    return list;
                }
                var array = Array.CreateInstance(element, items.Count);
                for (int i = 0; i < items.Count; i++) array.SetValue(items[i], i);
                return array;
            }
            // A ScriptableObject type passes this check and is built as a new instance and filled
            // below, at the top level too. Unity's FromJson instead throws for any type derived
            // from UnityEngine.Object.
            if (typeof(Object).IsAssignableFrom(type) && !typeof(ScriptableObject).IsAssignableFrom(type)) return null;
            if (e.ValueKind != JsonValueKind.Object) return null;

            var result = Activator.CreateInstance(type, true);
            foreach (var field in Fields(type))
            {
                if (e.TryGetProperty(field.Name, out var value)) field.SetValue(result, Read(value, field.FieldType));
                else if (field.GetValue(result) == null && IsSerializableClass(field.FieldType)) field.SetValue(result, Create(field.FieldType));
            }
            return result;
        }

        static object Create(Type type)
        {
            var result = Activator.CreateInstance(type, true);
            foreach (var field in Fields(type))
                if (field.GetValue(result) == null && IsSerializableClass(field.FieldType)) field.SetValue(result, Create(field.FieldType));
            return result;
        }

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null && type != typeof(object); type = type.BaseType)
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if ((field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute))) yield return field;
        }

        static bool IsList(Type type) => type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>);

        static bool IsSerializableClass(Type type) =>
            type.IsClass && !type.IsArray && !type.IsGenericType && type != typeof(string)
            && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);
    }
}

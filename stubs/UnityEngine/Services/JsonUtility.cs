// Stand-in for the game engine: JsonUtility (FromJsonOverwrite, which the asset bundle loading uses).
// LitJson parses the JSON text; this class maps it onto an object's serialized fields as the engine
// does: public fields and [SerializeField] fields, not static, readonly or [NonSerialized] ones, base
// class fields included; numbers, bool, string, enums (as numbers), [Serializable] classes and
// structs (the engine's vectors and colours too), and arrays and List<T> of these. Properties,
// dictionaries and engine object references are skipped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.Serialization;
using LitJson;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;

        // Sets the fields named in the JSON object; a key missing from it leaves its field as it is.
        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json)) return;
            if (objectToOverwrite == null) throw new ArgumentNullException("objectToOverwrite");
            // Unlike Unity, which throws an ArgumentException outside the Editor for engine
            // objects other than a MonoBehaviour or ScriptableObject, this stub has no such check:
            // it fills the serialized fields of any reference-type object.
            if (objectToOverwrite.GetType().IsValueType)
                throw new ArgumentException("Cannot overwrite a value type: pass an object.");
            ReadObject(Parse(json), objectToOverwrite, 0);
        }

        private static JsonData Parse(string json)
        {
            try
            {
                JsonData data = JsonMapper.ToObject(json);
                if (data == null || !data.IsObject) throw new ArgumentException("JSON must be an object.");
                return data;
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        // The fields the engine would serialize, base class fields first.
        private static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            var result = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSupported(f.FieldType)) continue;
                    result.Add(f);
                }
            }
            return result;
        }

        private static bool IsSupported(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSupported(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSupported(t.GetGenericArguments()[0]);
            if (typeof(Object).IsAssignableFrom(t)) return false;
            if (t.IsAbstract || t.IsInterface || t.IsPointer) return false;
            return t.IsSerializable && !typeof(IDictionary).IsAssignableFrom(t) && !typeof(Delegate).IsAssignableFrom(t);
        }

        private static object NewInstance(Type type)
        {
            if (type.IsValueType) return Activator.CreateInstance(type);
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : FormatterServices.GetUninitializedObject(type);
        }

        private static Type ElementType(Type type)
        {
            if (type.IsArray) return type.GetElementType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return type.GetGenericArguments()[0];
            return null;
        }

        private static void ReadObject(JsonData data, object target, int depth)
        {
            if (depth >= MaxDepth) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!data.ContainsKey(f.Name)) continue;
                JsonData value = data[f.Name];
                bool ok;
                object converted = ReadValue(value, f.FieldType, f.GetValue(target), depth + 1, out ok);
                if (ok) f.SetValue(target, converted);
            }
        }

        private static object ReadValue(JsonData data, Type type, object current, int depth, out bool ok)
        {
            ok = true;
            if (type == typeof(string))
            {
                if (data == null) return string.Empty;
                if (data.IsString) return (string)data;
                ok = false;
                return null;
            }
            if (type == typeof(bool))
            {
                if (data != null && data.IsBoolean) return (bool)data;
                ok = false;
                return null;
            }
            if (type.IsPrimitive || type.IsEnum)
            {
                double number;
                if (data == null || !TryNumber(data, out number)) { ok = false; return null; }
                if (type.IsEnum) return Enum.ToObject(type, (long)number);
                if (type == typeof(float)) return (float)number;
                if (type == typeof(double)) return number;
                if (type == typeof(char)) return (char)(long)number;
                if (data.IsLong && type == typeof(long)) return (long)data;
                if (data.IsLong && type == typeof(ulong)) return unchecked((ulong)(long)data);
                return Convert.ChangeType(Math.Truncate(number), type, CultureInfo.InvariantCulture);
            }
            Type element = ElementType(type);
            if (element != null)
            {
                if (data == null || !data.IsArray) { ok = false; return null; }
                var items = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(element));
                for (int i = 0; i < data.Count; i++)
                {
                    bool itemOk;
                    object item = ReadValue(data[i], element, null, depth + 1, out itemOk);
                    items.Add(itemOk ? item : DefaultOf(element));
                }
                if (!type.IsArray) return items;
                Array array = Array.CreateInstance(element, items.Count);
                items.CopyTo(array, 0);
                return array;
            }
            if (data == null || !data.IsObject) { ok = false; return null; }
            object target = current ?? NewInstance(type);
            ReadObject(data, target, depth);
            return target;
        }

        private static object DefaultOf(Type type)
        {
            if (type == typeof(string)) return string.Empty;
            return type.IsValueType ? Activator.CreateInstance(type) : null;
        }

        private static bool TryNumber(JsonData data, out double number)
        {
            number = 0;
            if (data.IsInt) { number = (int)data; return true; }
            if (data.IsLong) { number = (long)data; return true; }
            if (data.IsDouble) { number = (double)data; return true; }
            return false;
        }
    }
}

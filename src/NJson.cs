// Written for the missing project class NJson (JSON facade used by NetMsg, Connecter, BundleManager,
// NetTable, GameConfiguration, PlayerPrefsSerializer and others), from its callers in src/.
// Parsing and writing go through LitJson; mapping is done here on instance fields, because the
// callers need things LitJson's own mapper does not do: a Dictionary<string, object> subclass with
// get-only properties (NetMsgRes.NetMsgResBlock) keeps every key, its numbers unbox as int (long when
// too big, double for reals) and nested values stay plain dictionaries and lists; subclass fields of
// List<NetMsgCmdBlock> elements are written; static fields are never written.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using LitJson;

public static class NJson
{
    /// <summary> Date form of the server ("yyyy-MM-dd HH:mm:ss"), used when writing a DateTime. </summary>
    public const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

    // Private fields too: AccountConfiguration and GameConfiguration keep their saved state in them.
    const BindingFlags FIELDS = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

    public static string Encode(object pObj)
    {
        // Validation off, so a lone value (ConvertToInData re-encodes one key's value) can be written.
        JsonWriter writer = new JsonWriter();
        writer.Validate = false;
        Write(writer, pObj);
        return writer.ToString();
    }

    /// <summary>
    /// Null or empty text gives default(T), as callers reading an unset PlayerPrefs key expect.
    /// </summary>
    public static T Decode<T>(string pJson)
    {
        if (string.IsNullOrEmpty(pJson))
            return default(T);
        // Wrapped in an array: LitJson's lexer cannot end the text on a lone number ("5").
        return (T)ToValue(JsonMapper.ToObject("[" + pJson + "]")[0], typeof(T));
    }

    static void Write(JsonWriter w, object o)
    {
        if (o == null) { w.Write((string)null); return; }
        Type t = o.GetType();
        if (o is string || o is char) w.Write(o.ToString());
        else if (o is bool) w.Write((bool)o);
        else if (o is Enum) w.Write(o.ToString());
        else if (o is int || o is short || o is byte || o is sbyte || o is ushort) w.Write(Convert.ToInt32(o));
        else if (o is long || o is uint) w.Write(Convert.ToInt64(o));
        else if (o is ulong) w.Write((ulong)o);
        else if (o is float) w.Write((float)o);
        else if (o is double) w.Write((double)o);
        else if (o is decimal) w.Write((decimal)o);
        else if (o is DateTime) w.Write(((DateTime)o).ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
        else if (o is JsonData) ((JsonData)o).ToJson(w);
        else if (o is IDictionary)
        {
            w.WriteObjectStart();
            foreach (DictionaryEntry e in (IDictionary)o)
            {
                w.WritePropertyName(Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                Write(w, e.Value);
            }
            w.WriteObjectEnd();
        }
        else if (o is IEnumerable)
        {
            w.WriteArrayStart();
            foreach (object e in (IEnumerable)o)
                Write(w, e);
            w.WriteArrayEnd();
        }
        else
        {
            // The runtime type's fields, so a command subclass in a List<NetMsgCmdBlock> writes its own.
            w.WriteObjectStart();
            foreach (FieldInfo f in t.GetFields(FIELDS))
            {
                if (f.IsNotSerialized || f.Name[0] == '<') continue;
                w.WritePropertyName(f.Name);
                Write(w, f.GetValue(o));
            }
            w.WriteObjectEnd();
        }
    }

    static object ToValue(JsonData d, Type t)
    {
        if (d == null)
            return t.IsValueType && Nullable.GetUnderlyingType(t) == null ? Activator.CreateInstance(t) : null;
        t = Nullable.GetUnderlyingType(t) ?? t;
        if (t == typeof(object))
            return ToNative(d);
        if (d.IsObject)
        {
            object o = Activator.CreateInstance(t, true);
            IDictionary dict = o as IDictionary;
            Type[] kv = dict != null ? DictionaryTypes(t) : null;
            foreach (string key in d.Keys)
            {
                if (dict != null)
                {
                    dict[ToPrimitive(key, kv[0])] = ToValue(d[key], kv[1]);
                    continue;
                }
                FieldInfo f = t.GetField(key, FIELDS);
                if (f != null)
                    f.SetValue(o, ToValue(d[key], f.FieldType));
            }
            return o;
        }
        if (d.IsArray)
        {
            Type et = t.IsArray ? t.GetElementType() : (t.IsGenericType ? t.GetGenericArguments()[0] : typeof(object));
            IList list = (IList)Activator.CreateInstance(t.IsArray ? typeof(List<>).MakeGenericType(et) : t);
            for (int i = 0; i < d.Count; i++)
                list.Add(ToValue(d[i], et));
            if (!t.IsArray)
                return list;
            Array arr = Array.CreateInstance(et, list.Count);
            list.CopyTo(arr, 0);
            return arr;
        }
        return ToPrimitive(ToNative(d), t);
    }

    static Type[] DictionaryTypes(Type t)
    {
        for (Type b = t; b != null; b = b.BaseType)
        {
            if (b.IsGenericType && b.GetGenericTypeDefinition() == typeof(Dictionary<,>))
                return b.GetGenericArguments();
        }
        return new Type[] { typeof(string), typeof(object) };
    }

    /// <summary>
    /// Plain values: objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, numbers a
    /// boxed int, long or double as LitJson read them.
    /// </summary>
    static object ToNative(JsonData d)
    {
        if (d == null) return null;
        if (d.IsObject)
        {
            Dictionary<string, object> dict = new Dictionary<string, object>();
            foreach (string key in d.Keys)
                dict[key] = ToNative(d[key]);
            return dict;
        }
        if (d.IsArray)
        {
            List<object> list = new List<object>();
            for (int i = 0; i < d.Count; i++)
                list.Add(ToNative(d[i]));
            return list;
        }
        if (d.IsString) return (string)d;
        if (d.IsInt) return (int)d;
        if (d.IsLong) return (long)d;
        if (d.IsDouble) return (double)d;
        return (bool)d;
    }

    static object ToPrimitive(object v, Type t)
    {
        if (t.IsInstanceOfType(v))
            return v;
        if (t.IsEnum)
            return v is string ? Enum.Parse(t, (string)v) : Enum.ToObject(t, v);
        if (t == typeof(DateTime))
            return string.IsNullOrEmpty((string)v) ? DateTime.MinValue : DateTime.Parse((string)v, CultureInfo.InvariantCulture);
        return Convert.ChangeType(v, t, CultureInfo.InvariantCulture);
    }
}

// Stand-in for the game's servers: the JSON they write (reading uses LitJson).
using System;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace GameServer
{
    /// <summary>A JSON object under construction: `new Obj { ["key"] = value }`.</summary>
    public sealed class Obj : System.Collections.Generic.Dictionary<string, object> { }

    public static class Json
    {
        /// <summary>Dates go out as text in this format (the client decodes DateTime fields from strings).</summary>
        public const string DateFormat = "yyyy-MM-dd HH:mm:ss";

        public static string Write(object value)
        {
            var sb = new StringBuilder();
            Write(sb, value);
            return sb.ToString();
        }

        static void Write(StringBuilder sb, object v)
        {
            switch (v)
            {
                case null: sb.Append("null"); return;
                case string s: Str(sb, s); return;
                case bool b: sb.Append(b ? "true" : "false"); return;
                case DateTime d: Str(sb, d.ToString(DateFormat, CultureInfo.InvariantCulture)); return;
                case Enum e: Str(sb, e.ToString()); return;
                case float f: sb.Append(f.ToString("R", CultureInfo.InvariantCulture)); return;
                case double g: sb.Append(g.ToString("R", CultureInfo.InvariantCulture)); return;
                case IConvertible n when v.GetType().IsPrimitive: sb.Append(n.ToString(CultureInfo.InvariantCulture)); return;
                case IDictionary map:
                {
                    sb.Append('{');
                    bool first = true;
                    foreach (DictionaryEntry kv in map)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Str(sb, kv.Key.ToString());
                        sb.Append(':');
                        Write(sb, kv.Value);
                    }
                    sb.Append('}');
                    return;
                }
                case IEnumerable list:
                {
                    sb.Append('[');
                    bool first = true;
                    foreach (object item in list)
                    {
                        if (!first) sb.Append(',');
                        first = false;
                        Write(sb, item);
                    }
                    sb.Append(']');
                    return;
                }
            }
            // Plain objects: their public instance fields.
            var fields = new Obj();
            foreach (FieldInfo f in v.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
                fields[f.Name] = f.GetValue(v);
            Write(sb, fields);
        }

        static void Str(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    default:
                        if (c < ' ') sb.Append("\\u").Append(((int)c).ToString("x4"));
                        else sb.Append(c);
                        break;
                }
            }
            sb.Append('"');
        }
    }
}

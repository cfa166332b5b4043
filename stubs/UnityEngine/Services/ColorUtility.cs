// Stand-in for the game engine: ColorUtility, colours from HTML strings: "#RGB", "#RRGGBB",
// "#RGBA", "#RRGGBBAA" or one of the engine's colour names.
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    public static class ColorUtility
    {
        private static readonly Dictionary<string, string> names = new Dictionary<string, string>
        {
            { "red", "#FF0000FF" }, { "cyan", "#00FFFFFF" }, { "blue", "#0000FFFF" }, { "darkblue", "#0000A0FF" },
            { "lightblue", "#ADD8E6FF" }, { "purple", "#800080FF" }, { "yellow", "#FFFF00FF" }, { "lime", "#00FF00FF" },
            { "fuchsia", "#FF00FFFF" }, { "white", "#FFFFFFFF" }, { "silver", "#C0C0C0FF" }, { "grey", "#808080FF" },
            { "black", "#000000FF" }, { "orange", "#FFA500FF" }, { "brown", "#A52A2AFF" }, { "maroon", "#800000FF" },
            { "green", "#008000FF" }, { "olive", "#808000FF" }, { "navy", "#000080FF" }, { "teal", "#008080FF" },
            { "aqua", "#00FFFFFF" }, { "magenta", "#FF00FFFF" },
        };

        // On failure the colour is left as default (all zero) and the answer is false.
        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default(Color);
            if (string.IsNullOrEmpty(htmlString)) return false;
            string s = htmlString.Trim();
            string named;
            if (s[0] != '#')
            {
                if (!names.TryGetValue(s.ToLowerInvariant(), out named)) return false;
                s = named;
            }
            string hex = s.Substring(1);
            if (hex.Length == 3 || hex.Length == 4)
            {
                var wide = new System.Text.StringBuilder();
                foreach (char c in hex) wide.Append(c).Append(c);
                hex = wide.ToString();
            }
            if (hex.Length == 6) hex += "FF";
            if (hex.Length != 8) return false;
            uint v;
            if (!uint.TryParse(hex, NumberStyles.AllowHexSpecifier, CultureInfo.InvariantCulture, out v)) return false;
            color = new Color32((byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v);
            return true;
        }
    }
}

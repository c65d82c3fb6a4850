// Unity engine stand-in: Color, Color32, ColorUtility, Gradient.
using System;
using System.Globalization;

namespace UnityEngine
{
    [Serializable]
    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color clear => new Color(0, 0, 0, 0);
        public static Color gray => new Color(.5f, .5f, .5f, 1);
        public static Color red => new Color(1, 0, 0, 1);
    }

    [Serializable]
    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class ColorUtility
    {
        static readonly string[][] Names = {
            new[] { "red", "ff0000" }, new[] { "cyan", "00ffff" }, new[] { "blue", "0000ff" }, new[] { "darkblue", "0000a0" },
            new[] { "lightblue", "add8e6" }, new[] { "purple", "800080" }, new[] { "yellow", "ffff00" }, new[] { "lime", "00ff00" },
            new[] { "fuchsia", "ff00ff" }, new[] { "white", "ffffff" }, new[] { "silver", "c0c0c0" }, new[] { "grey", "808080" },
            new[] { "gray", "808080" }, new[] { "black", "000000" }, new[] { "orange", "ffa500" }, new[] { "brown", "a52a2a" },
            new[] { "maroon", "800000" }, new[] { "green", "008000" }, new[] { "olive", "808000" }, new[] { "navy", "000080" },
            new[] { "teal", "008080" }, new[] { "aqua", "00ffff" }, new[] { "magenta", "ff00ff" } };

        // "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" or a colour name.
        public static bool TryParseHtmlString(string html, out Color color)
        {
            color = new Color(0, 0, 0, 1);
            if (string.IsNullOrEmpty(html)) return false;
            string hex = null;
            if (html[0] == '#') hex = html.Substring(1);
            else foreach (var n in Names) if (string.Equals(n[0], html, StringComparison.OrdinalIgnoreCase)) hex = n[1];
            if (hex == null || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out _)) return false;
            if (hex.Length == 3 || hex.Length == 4)
            {
                var s = "";
                foreach (char ch in hex) s += new string(ch, 2);
                hex = s;
            }
            if (hex.Length != 6 && hex.Length != 8) return false;
            if (hex.Length == 6) hex += "ff";
            byte P(int i) => byte.Parse(hex.Substring(i * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            color = new Color32(P(0), P(1), P(2), P(3));
            return true;
        }
    }

    [Serializable]
    public struct GradientColorKey
    {
        /// <summary>
        /// The colour and time passed in are dropped in this stub; Unity's GradientColorKey keeps
        /// them in its color and time fields.
        /// </summary>
        public GradientColorKey(Color col, float time) { }
    }

    [Serializable]
    public struct GradientAlphaKey
    {
        /// <summary>
        /// Alpha and time are dropped too, unlike Unity's GradientAlphaKey, which stores them.
        /// </summary>
        public GradientAlphaKey(float alpha, float time) { }
    }

    [Serializable]
    public class Gradient
    {
        /// <summary>
        /// Stores no keys in this stub; Unity keeps them for Gradient.Evaluate.
        /// </summary>
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { }
    }
}

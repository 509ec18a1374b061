// Stand-in for the TextMesh Pro text components (TMPro) that the engine project carries: text and its
// settings are kept; nothing is drawn or measured.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public enum TextAlignmentOptions
    {
        TopLeft = 257, Top = 258, TopRight = 260, TopJustified = 264,
        Left = 513, Center = 514, Right = 516, Justified = 520,
        BottomLeft = 1025, Bottom = 1026, BottomRight = 1028, BottomJustified = 1032
    }

    public struct VertexGradient
    {
        public Color topLeft, topRight, bottomLeft, bottomRight;

        public VertexGradient(Color color) { topLeft = topRight = bottomLeft = bottomRight = color; }
        public VertexGradient(Color color0, Color color1, Color color2, Color color3) { topLeft = color0; topRight = color1; bottomLeft = color2; bottomRight = color3; }
    }

    public class TMP_Glyph
    {
    }

    public class TMP_FontAsset : Object
    {
        // A glyph for each printable ASCII character, as a shipped font asset has them.
        public Dictionary<int, TMP_Glyph> characterDictionary { get; } = Enumerable.Range(32, 95).ToDictionary(c => c, c => new TMP_Glyph());
    }

    public class TextMeshProUGUI : Graphic
    {
        string textValue = "";

        // The project's copy of TextMesh Pro carries this switch, as its CustomImage does: while it is set,
        // parent and size changes are not handled.
        public bool BlockEvents;

        public string text { get { return textValue; } set { textValue = value ?? ""; } }
        public TMP_FontAsset font { get; set; } = new TMP_FontAsset();
        public float fontSize { get; set; } = 36f;
        public float fontSizeMin { get; set; } = 18f;
        public float fontSizeMax { get; set; } = 72f;
        public bool enableAutoSizing { get; set; }
        public bool enableCulling { get; set; }
        public float lineSpacing { get; set; }
        public TextAlignmentOptions alignment { get; set; } = TextAlignmentOptions.TopLeft;
        public Color32 faceColor { get; set; } = new Color32(255, 255, 255, 255);
        public VertexGradient ColorGradient { get; set; } = new VertexGradient(Color.white);
        public float preferredHeight { get { return 0f; } }

        public void SetText(string text, float arg0) { this.text = Format(text, arg0); }

        // TextMesh Pro replaces {0}, {1}, {2} (optionally {n:d} with d decimals) with the arguments.
        static string Format(string text, params float[] args)
        {
            if (text == null) return "";
            var result = new System.Text.StringBuilder();
            for (int i = 0; i < text.Length; i++)
            {
                int close = text[i] == '{' ? text.IndexOf('}', i) : -1;
                if (close > i + 1)
                {
                    string inner = text.Substring(i + 1, close - i - 1);
                    string[] parts = inner.Split(':');
                    if (int.TryParse(parts[0], out int index) && index >= 0 && index < args.Length)
                    {
                        int decimals = parts.Length > 1 && int.TryParse(parts[1], out int d) ? d : 0;
                        result.Append(args[index].ToString("F" + decimals, System.Globalization.CultureInfo.InvariantCulture));
                        i = close;
                        continue;
                    }
                }
                result.Append(text[i]);
            }
            return result.ToString();
        }
    }
}

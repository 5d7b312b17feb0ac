// Stand-in for the NGUI toolkit's NGUIText and NGUITools helpers.
using UnityEngine;

public static class NGUIText
{
    public static Font dynamicFont;
    public static int finalSize = 16;
    public static int fontSize = 16;
    // Set from the label by UILabel.UpdateNGUIText.
    public static bool encoding = true;

    // Plain fixed metric instead of font glyphs: a character is finalSize/2 px wide, a full-width one
    // (code point from U+2E80 up: CJK, kana, Hangul, full-width forms) finalSize px; each line is
    // finalSize px high. The width is that of the widest line. With encoding on, colour codes
    // ([rrggbb] and [-]) take no room.
    public static Vector2 CalculatePrintedSize(string text)
    {
        float widest = 0f;
        float line = 0f;
        int lines = 1;
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            int code = encoding ? ColourCode(text, i) : 0;
            if (code > 0)
            {
                i += code - 1;
                continue;
            }
            if (c == '\n')
            {
                lines++;
                line = 0f;
                continue;
            }
            line += c >= '\u2E80' ? finalSize : finalSize / 2f;
            if (line > widest)
            {
                widest = line;
            }
        }
        return new Vector2(widest, finalSize * lines);
    }

    // The length of the colour code at text[i], else 0.
    static int ColourCode(string text, int i)
    {
        if (string.CompareOrdinal(text, i, "[-]", 0, 3) == 0)
        {
            return 3;
        }
        if (i + 8 > text.Length || text[i] != '[' || text[i + 7] != ']')
        {
            return 0;
        }
        for (int k = i + 1; k < i + 7; k++)
        {
            if (!System.Uri.IsHexDigit(text[k]))
            {
                return 0;
            }
        }
        return 8;
    }
}

public static class NGUITools
{
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }
}

// Stand-in for the NGUI toolkit's NGUIText and NGUITools helpers.
using UnityEngine;

public static class NGUIText
{
    public static Font dynamicFont;
    public static int finalSize = 16;
    public static int fontSize = 16;

    // Plain fixed metric instead of font glyphs: a character is finalSize/2 px wide, a full-width one
    // (code point from U+2E80 up: CJK, kana, Hangul, full-width forms) finalSize px; each line is
    // finalSize px high. The width is that of the widest line.
    public static Vector2 CalculatePrintedSize(string text)
    {
        float widest = 0f;
        float line = 0f;
        int lines = 1;
        foreach (char c in text)
        {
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
}

public static class NGUITools
{
    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }
}

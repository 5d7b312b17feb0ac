// Stand-in for the NGUI toolkit's widgets and panel: plain data holders; a label sizes itself from its text.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public float alpha = 1f;
}

public class UIWidget : UIRect
{
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    public Color color = Color.white;
    public int width = 100;
    public int height = 100;
    public Pivot pivot = Pivot.Center;
}

public class UISprite : UIWidget
{
    public string spriteName;
}

public class UILabel : UIWidget
{
    public string text = "";
    public bool supportEncoding = true;
    public Font trueTypeFont;

    // Sizes the label to its text as NGUIText measures it.
    public void UpdateNGUIText()
    {
        NGUIText.encoding = supportEncoding;
        Vector2 size = NGUIText.CalculatePrintedSize(text);
        width = Mathf.CeilToInt(size.x);
        height = Mathf.CeilToInt(size.y);
    }
}

public class UIPanel : UIRect
{
    // No clipping bounds are simulated, so nothing is ever moved back inside.
    public bool ConstrainTargetToBounds(Transform target, bool immediate)
    {
        return false;
    }
}

public class UISpriteAnimation : MonoBehaviour
{
    public string namePrefix;
}

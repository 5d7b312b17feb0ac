using UnityEngine;

public static class ECUnityHelper
{
    /// <summary>
    /// The part after the last slash, without its extension when noExt is set:
    /// "ui/icon.png" gives "icon".
    /// </summary>
    public static string SplitFileName(string path, bool noExt)
    {
        string name = path.Substring(path.LastIndexOf('/') + 1);
        int dot = name.LastIndexOf('.');
        return (noExt && dot >= 0) ? name.Substring(0, dot) : name;
    }

    /// <summary>
    /// The part after the last underscore: "fire_loop" gives "loop".
    /// </summary>
    public static string SplitPostName(string name)
    {
        return name.Substring(name.LastIndexOf('_') + 1);
    }

    /// <summary>
    /// The file name up to its first underscore: "equip/man_head01" gives "man".
    /// </summary>
    public static string GetPrefixName(string prefabPath)
    {
        string name = SplitFileName(prefabPath, false);
        int i = name.IndexOf('_');
        return i < 0 ? name : name.Substring(0, i);
    }

    /// <summary>
    /// Depth-first search of all descendants by name; null when none matches.
    /// </summary>
    public static GameObject FindChild(GameObject go, string name)
    {
        foreach (Transform child in go.transform)
        {
            if (child.name == name)
            {
                return child.gameObject;
            }
            GameObject found = FindChild(child.gameObject, name);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    public static void SetLayer(GameObject go, int layer)
    {
        go.layer = layer;
        foreach (Transform child in go.transform)
        {
            SetLayer(child.gameObject, layer);
        }
    }
}

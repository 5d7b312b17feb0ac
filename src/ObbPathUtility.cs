using UnityEngine;

/// <summary>
/// Finds the Android expansion file (OBB): once the player has found it, it stands in
/// Application.dataPath. Never ready on other platforms.
/// </summary>
public class ObbPathUtility
{
    public static bool isObbPathReady = false;
    public static string RawObbPath = string.Empty;

    public void Start()
    {
        Update();
    }

    public void Update()
    {
        if (isObbPathReady || Application.platform != RuntimePlatform.Android)
        {
            return;
        }
        if (Application.dataPath.EndsWith(".obb"))
        {
            RawObbPath = Application.dataPath;
            isObbPathReady = true;
        }
    }
}

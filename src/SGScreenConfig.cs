/*
 * init only logs the screen size, for example as 1920x1080.
 */
using UnityEngine;

public static class SGScreenConfig
{
    public static void init()
    {
        Debug.Log(string.Format("Screen: {0}x{1}", Screen.width, Screen.height));
    }
}

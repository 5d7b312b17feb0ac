/*
 * Device queries for a Unity Android build. Brightness calls static Java methods through the
 * current Unity activity, battery level and disk space return fixed values, and IPv6 support comes
 * from a native library.
 */
using System;
using System.Runtime.InteropServices;

using UnityEngine;

public class NativePlatformMethod
{
    private const string IMPORT_NAME = "AngelicaMobile";

    public static float GetScreenBrightness()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        float brightness = jo.CallStatic<float>("GetScreenBrightness");
        // A negative reading is reported as full brightness, 1.0.
        if (brightness < 0)
        {
            brightness = 1.0f;
        }

        return brightness;
    }

    public static void SetScreenBrightness(float value)
    {
        // Values outside 0 to 1 are clamped first, so 1.4 is sent as 1.
        float brightness = Mathf.Clamp01(value);
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        jo.CallStatic("SetScreenBrightness", brightness);
    }

    public static void TryKillBackgroundProcesses()
    {
    }

    public static float GetBatteryLevel()
    {
        return 1.0f;
    }

    public static UInt64 GetDiskFreeSpace()
    {
        return 1024 * 1024 * 1024;
    }

    [DllImport(IMPORT_NAME)]
    public static extern bool IsSupportsIPv6([MarshalAs(UnmanagedType.LPStr)]string str);
}

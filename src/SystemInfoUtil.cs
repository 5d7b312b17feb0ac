/*
 * Thin wrappers that report device memory, graphics API and texture format support as plain ints.
 */
using UnityEngine;
public static class SystemInfoUtil
{
    public static int GetAvailMemory()
    {
        // Divides the native value by 1024 twice before narrowing it, so 3,221,225,472 becomes
        // 3072.
        return (int)(CNative.GetAvailMemory() / 1024 / 1024);
    }

    public static int GetGraphicsAPI()
    {
        return (int)SystemInfo.graphicsDeviceType;
    }

    public static bool SupprotTextureFormat(int texFormat)
    {
        return SystemInfo.SupportsTextureFormat((TextureFormat)texFormat);
    }
}

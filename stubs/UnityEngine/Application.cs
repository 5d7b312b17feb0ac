// Stand-in for the engine's Application, Screen and RuntimePlatform.
namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0,
        WindowsEditor = 7,
        Android = 11,
        LinuxPlayer = 13,
        LinuxEditor = 16,
    }

    public static class Application
    {
        public static string dataPath => EngineHost.s_dataPath;
        public static string streamingAssetsPath => EngineHost.s_streamingAssetsPath;
        public static string persistentDataPath => EngineHost.s_persistentDataPath;
        public static string temporaryCachePath => EngineHost.s_temporaryCachePath;
        public static RuntimePlatform platform => EngineHost.Platform;
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>
        /// This only sets a flag for the host to act on, while Unity's Quit ends the running
        /// player.
        /// </summary>
        public static void Quit() => EngineHost.QuitRequested = true;
    }

    public static class Screen
    {
        public static int width => EngineHost.s_screenWidth;
        public static int height => EngineHost.s_screenHeight;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
}

// Stand-in for the engine's device and platform services: SystemInfo, QualitySettings, Handheld, the Java bridge and AOT callbacks.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static GraphicsDeviceType graphicsDeviceType
        {
            get { return GraphicsDeviceType.Null; }
        }

        /// <summary>
        /// Every format counts as supported here, whatever the device; Unity answers for the actual
        /// graphics device.
        /// </summary>
        public static bool SupportsTextureFormat(TextureFormat format)
        {
            return true;
        }
    }

    public enum ShadowQuality
    {
        Disable = 0,
        HardOnly = 1,
    }

    public static class QualitySettings
    {
        static int s_level;

        public static ShadowQuality shadows { get; set; } = ShadowQuality.HardOnly;
        public static int masterTextureLimit { get; set; }

        public static int GetQualityLevel()
        {
            return s_level;
        }

        /// <summary>
        /// Only the index is stored; shadows and masterTextureLimit keep their values, whereas
        /// Unity applies that level's settings.
        /// </summary>
        public static void SetQualityLevel(int index)
        {
            s_level = index;
        }
    }

    public enum FullScreenMovieControlMode
    {
        CancelOnInput = 2,
    }

    public enum FullScreenMovieScalingMode
    {
        AspectFill = 2,
    }

    public static class Handheld
    {
        // No movie player here.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            return false;
        }
    }

    // No Java VM here: objects are made without one, calls do nothing and return default values.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public void CallStatic(string methodName, params object[] args)
        {
        }

        public ReturnType CallStatic<ReturnType>(string methodName, params object[] args)
        {
            return default(ReturnType);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject))
                return (FieldType)(object)new AndroidJavaObject(fieldName);
            return default(FieldType);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className)
            : base(className)
        {
        }
    }
}

namespace AOT
{
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }
}

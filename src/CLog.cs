/*
 * Routes messages to the Unity console by e_LogLevel. Exception goes to Debug.LogError, Warning
 * goes to Debug.LogWarning, and any other value goes to Debug.Log.
 */
using UnityEngine;

public enum e_LogLevel
{
    Normal,
    Warning,
    Exception,
}

/// <summary>
/// Logs through UnityEngine.Debug at the call's level. The context is not used.
/// </summary>
public static class CLog
{
    public static void Log(e_LogLevel level, Object context, object message)
    {
        switch (level)
        {
            case e_LogLevel.Exception:
                Debug.LogError(message);
                break;
            case e_LogLevel.Warning:
                Debug.LogWarning(message);
                break;
            default:
                Debug.Log(message);
                break;
        }
    }

    /// <summary>
    /// string.Format runs before Log, so a format that does not match args throws FormatException
    /// and nothing is logged.
    /// </summary>
    public static void LogFormat(e_LogLevel level, Object context, string format, params object[] args)
    {
        Log(level, context, string.Format(format, args));
    }
}

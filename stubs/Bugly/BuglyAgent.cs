// Stand-in for the Bugly crash-report SDK: nothing is collected or sent; logs go to UnityEngine.Debug.
using UnityEngine;

public enum LogSeverity
{
    LogInfo
}

public static class BuglyAgent
{
    public static void ConfigDebugMode(bool enable)
    {
    }

    public static void InitWithAppId(string appId)
    {
    }

    public static void EnableExceptionHandler()
    {
    }

    public static void PrintLog(LogSeverity level, string message)
    {
        Debug.Log("[" + level + "] " + message);
    }

    public static void SetUserId(string userId)
    {
    }
}

using System.Threading;

public static class CThread
{
    /// <summary>
    /// Taken on the first call, which GameEngine.Init makes on the main thread at start-up.
    /// </summary>
    private static readonly int s_gameThreadId = Thread.CurrentThread.ManagedThreadId;

    public static bool IsInGameThread()
    {
        return Thread.CurrentThread.ManagedThreadId == s_gameThreadId;
    }
}

using System.Threading;

public static class CThread
{
    /// <summary>
    /// Taken on the first call, so the first call must come from the game thread.
    /// </summary>
    private static readonly int s_gameThreadId = Thread.CurrentThread.ManagedThreadId;

    public static bool IsInGameThread()
    {
        return Thread.CurrentThread.ManagedThreadId == s_gameThreadId;
    }
}

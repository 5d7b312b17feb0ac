using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class CITCTests
{
    private class Ep : MonoBehaviour
    {
    }

    [Fact]
    public void WorkerTasksRunOnTheGameThreadAtEndTick()
    {
        EngineHost.Reset();
        GameEngine engine = GameEngine.Instance;
        engine.Ep = new GameObject("ep").AddComponent<Ep>();
        CITC itc = engine.Itc;
        int gameThread = Environment.CurrentManagedThreadId;

        // On the game thread an action runs at once, and a blocking task is refused.
        bool inline = false;
        itc.SyncRun(() => inline = true);
        Assert.True(inline);
        List<string> logs = new List<string>();
        Action<LogType, string> onLog = (type, text) => logs.Add(text);
        EngineHost.LogReceived += onLog;
        bool refused = true;
        itc.SyncRun(Flag(() => refused = false));
        engine.EndTick(0f);
        EngineHost.LogReceived -= onLog;
        Assert.True(refused);
        Assert.Equal(new[] { "Failed to call CITC.SyncRun from game thread" }, logs);

        int asyncRuns = 0;
        itc.AsyncRun(() => asyncRuns++);
        Assert.Equal(0, asyncRuns);
        engine.EndTick(0f);
        Assert.Equal(1, asyncRuns);

        int ranOn = 0;
        Task worker = Task.Run(() => itc.SyncRun(() => ranOn = Environment.CurrentManagedThreadId));
        Thread.Sleep(100);
        Assert.False(worker.IsCompleted);
        for (int i = 0; i < 500 && !worker.IsCompleted; i++)
        {
            engine.EndTick(0.02f);
            Thread.Sleep(10);
        }
        Assert.True(worker.IsCompleted);
        Assert.Equal(gameThread, ranOn);
    }

    private static System.Collections.IEnumerator Flag(Action action)
    {
        action();
        yield break;
    }
}

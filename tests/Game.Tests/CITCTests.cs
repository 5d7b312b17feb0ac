using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

// The game thread is the main one, taken at the start: a worker's task waits for a frame and runs
// there, and the game thread itself may not wait for a task.
[Collection(StartedGame.Name)]
public class CITCTests
{
    [Fact]
    public void J02_AWorkersTaskRunsOnTheMainThreadAtEndTick()
    {
        StartedGame.Ensure();
        CITC itc = GameEngine.Instance.Itc;
        int ranOn = 0;
        Task worker = Task.Run(() => itc.SyncRun(() => ranOn = Environment.CurrentManagedThreadId));
        Thread.Sleep(100);
        Assert.False(worker.IsCompleted);
        Assert.True(LogLines.Until(() => worker.IsCompleted));
        Assert.Equal(Environment.CurrentManagedThreadId, ranOn);

        Assert.True(CThread.IsInGameThread());
        bool refused = true;
        using (LogLines lines = new LogLines())
        {
            itc.SyncRun(Flag(() => refused = false));
            EngineHost.Step(Program.FrameTime);
            Assert.Contains("Failed to call CITC.SyncRun from game thread", lines.Lines);
        }
        Assert.True(refused);
    }

    private static System.Collections.IEnumerator Flag(Action action)
    {
        action();
        yield break;
    }
}

/*
 * Runs work on the game thread for any thread. AsyncRun puts a coroutine on a queue guarded by a
 * lock on the queue itself. Tick, driven from GameEngine.EndTick, drains that queue and starts
 * each entry as a coroutine on GameEngine.Instance.Ep. The enumerator form of SyncRun wraps the
 * task so that a volatile flag is set when the task ends, then sleeps in a loop until that flag
 * flips. It refuses to run on the game thread, because that thread would wait forever for a Tick
 * only it can perform.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;

/// <summary>
/// in-thread-call
/// </summary>
public class CITC
{
    private Queue<IEnumerator> m_taskQueue = new Queue<IEnumerator>();

    public CITC()
    {

    }

    public void SyncRun(IEnumerator task)
    {
        if (task == null)
            return;

        if (CThread.IsInGameThread())
        {
            CLog.LogFormat(e_LogLevel.Warning, null, "Failed to call CITC.SyncRun from game thread");
            return;
        }

        CFinishFlag finishFlag = new CFinishFlag();
        lock (m_taskQueue)
        {
            m_taskQueue.Enqueue(ToTask(task, finishFlag));
        }

        // Polls every 19 ms, so the caller stays blocked for as many frames as the wrapped
        // coroutine keeps yielding.
        while (finishFlag.IsFinished == false)
        {
            Thread.Sleep(19);
        }
    }
    public void SyncRun(Action callback)
    {
        if (callback == null)
            return;

        if (CThread.IsInGameThread())
        {
            callback();
        }
        else
        {
            SyncRun(ToTask(callback));
        }
    }
    public void AsyncRun(IEnumerator task)
    {
        if (task == null)
            return;

        lock (m_taskQueue)
        {
            m_taskQueue.Enqueue(task);
        }
    }
    public void AsyncRun(Action callback)
    {
        if (callback == null)
            return;

        AsyncRun(ToTask(callback));
    }

    public void Tick(float DeltaTime)
    {
        UpdateTasks();
    }

    private void UpdateTasks()
    {
        while (true)
        {
            IEnumerator task = null;

            lock (m_taskQueue)
            {
                if (m_taskQueue.Count == 0)
                    break;

                task = m_taskQueue.Dequeue();
            }

            GameEngine.Instance.Ep.StartCoroutine(task);
        }
    }

    private IEnumerator ToTask(Action callback)
    {
        callback();
        yield break;
    }
    private IEnumerator ToTask(IEnumerator task, CFinishFlag finishFlag)
    {
        try
        {
            while (task.MoveNext())
            {
                yield return task.Current;
            }
        }
        finally
        {
            // Runs whether the inner enumerator finishes or throws, so a waiting SyncRun caller is
            // released in either case.
            finishFlag.IsFinished = true;
        }
    }

    private class CFinishFlag
    {
        public volatile bool IsFinished;
    }
}

/*
 * Tracks frame timing: the launch time, the real time the current tick began, a lifetime summed
 * from frame deltas, and a flag that stays true from an unpause until the next tick end.
 */
using UnityEngine;

public class CRuntime  
{
    private const float TickExpireTime = 0.3f;

    public float LaunchTime;
    public float TickBeginTime;
    public float LifeTime;

    public bool IsJustResumed = false;

    public CRuntime()
    {
    }

    public void OnLaunch()
    {
        LaunchTime = Time.realtimeSinceStartup;
    }

    public void OnTickBegin(float fDeltaTime)
    {
        TickBeginTime = Time.realtimeSinceStartup;
        LifeTime += fDeltaTime;
    }

    public void OnTickEnd(float fDeltaTime)
    {
        if (IsJustResumed)
        {
            IsJustResumed = false;
        }
    }

    public bool IsTickExpire()
    {
        // Compares the real seconds since OnTickBegin against 0.3; for example, a tick begun at
        // 10.0 and checked at 10.31 has expired.
        return (Time.realtimeSinceStartup - TickBeginTime) >= TickExpireTime;
    }

    public void OnApplicationPause(bool bPause)
    {
        if (bPause == false)
        {
            IsJustResumed = true;
        }
    }
}

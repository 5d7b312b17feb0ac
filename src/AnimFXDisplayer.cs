/*
 * Drives one playback of a named AnimSet. It looks the set up, turns its gfx and sound entries
 * into timer events on CGame_TimerMgr, and keeps the timer id so the run can be paused, resumed or
 * ended. The timer length is the latest event end plus 0.1, or -1 for a set holding an endless
 * effect. When the timer ends, the displayer either goes back to the pool or, when iterating,
 * queues a replay that AnimFXRunningMgr.LateUpdate runs. reset marks every id as -1, which the
 * control methods treat as already finished.
 */
using System;
using System.Collections.Generic;

public class AnimFXDisplayer : INoKeyPoolObj
{
    public int id;
    public int timer_id;
    public int animSetID;
    public AnimFXRunningMgr mgr;
    public string animName = string.Empty;

    public void PlayAnimFX(string animSetName, bool iterate = false)
    {
        AnimSet set;
        try
        {
            // An unknown set name throws here; the error is logged and no timer is started.
            set = AnimSetMgr.Instance.anim_name_Dic[animSetName];
            animSetID = set.id;
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("PlayAnimFX error, " + animSetName + " , " + e.Message);
            return;
        }

        float longestTime = GetLongestTime(set);
        if (longestTime == -1f)
        {
            timer_id = CGame_TimerMgr.Instance.AddNewTimer(longestTime, Convert2TimerEvents(set, this), 1f, 1);
        }
        else
        {
            timer_id = CGame_TimerMgr.Instance.AddNewTimer(longestTime + 0.1f, Convert2TimerEvents(set, this), 1f, 1);
        }
        if (!iterate)
        {
            CGame_TimerMgr.Instance.t_Query[timer_id].AfterEndEvent = () =>
            {
                AnimFXDisplayMgr.Instance.t_pool.recycle(this);
            };
        }
        else
        {
            // The replay is not started from inside the timer callback. It is parked in
            // mgr.m_EndEvent_Dic under this id and run on the next LateUpdate, which runs it only
            // while this id is still in mgr.m_Dic.
            CGame_TimerMgr.Instance.t_Query[timer_id].AfterEndEvent = () =>
            {
                if (!mgr.m_EndEvent_Dic.ContainsKey(id))
                {
                    mgr.m_EndEvent_Dic.Add(id, null);
                }

                mgr.m_EndEvent_Dic[id] +=
                    () =>
                    {
                        PlayAnimFX(animSetName, iterate);
                    };
            };
        }
    }

    public void PauseAnimFX()
    {
        if (id == -1 || timer_id == -1 || animSetID == -1)
        {
            return;
        }
        CGame_TimerMgr.Instance.t_Query[timer_id].PauseWork();
    }

    public void ReStartAnimFX()
    {
        if (id == -1 || timer_id == -1 || animSetID == -1)
        {
            return;
        }
        CGame_TimerMgr.Instance.t_Query[timer_id].ReStartWork();
    }

    public void EndAnimFX()
    {
        if (id == -1 || timer_id == -1 || animSetID == -1)
        {
            return;
        }
        if (CGame_TimerMgr.Instance.t_Query.ContainsKey(timer_id))
        {
            CGame_TimerMgr.Instance.t_Query[timer_id].EndWork();
            CGame_TimerMgr.Instance.RemoveTimer(timer_id);
        }

        AnimFXDisplayMgr.Instance.t_pool.recycle(this);
    }

    private static TimerEvent[] Convert2TimerEvents(AnimSet set, AnimFXDisplayer p)
    {
        // Gfx events fill the first slots, and sounds follow.
        TimerEvent[] events = new TimerEvent[set.gfx_list.Length + set.sfx_list.Length];
        int i = 0;
        for (; i < set.gfx_list.Length; i++)
        {
            events[i] =
                TimerEventPool.Instance.GetGfxTimerEvent(set.gfx_list[i].param, set.gfx_list[i].time, p.mgr.owner);
        }

        for (int j = 0; j < set.sfx_list.Length; j++)
        {
            events[i + j] =
                TimerEventPool.Instance.GetSfxTimerEvent(set.sfx_list[j].param, set.sfx_list[j].time, p.mgr.owner);
        }

        return events;
    }

    /// <summary>
    /// A gfx counts until its start time plus its length, while a sound counts only its start time.
    /// Example: a gfx at 0.5 lasting 2 ends at 2.5, and a sound at 3 gives 3, so the result is 3.
    /// </summary>
    private static float GetLongestTime(AnimSet set)
    {
        float longest = 0f;
        for (int i = 0; i < set.gfx_list.Length; i++)
        {
            if (set.gfx_list[i].param.inf)
            {
                return -1f;
            }
            if (longest < set.gfx_list[i].time + set.gfx_list[i].param.length)
            {
                longest = set.gfx_list[i].time + set.gfx_list[i].param.length;
            }
        }

        for (int j = 0; j < set.sfx_list.Length; j++)
        {
            if (longest < set.sfx_list[j].time)
            {
                longest = set.sfx_list[j].time;
            }
        }

        return longest;
    }

    public void destory()
    {
        reset();
    }

    public void reset()
    {
        if (mgr != null)
        {
            mgr.m_Dic.Remove(id);
        }

        id = -1; // invalid id
        timer_id = -1;
        animSetID = -1;
    }
}

/*
 * Per-entity registry of running AnimFXDisplayers keyed by their ids. PlayAnimSet starts the set's
 * body animation on owner plus a displayer for its effects, and returns the id that the pause,
 * resume and stop calls take. Stops are only queued. LateUpdate later stops the animation, ends
 * the displayer, then runs the replay handlers that looping displayers parked in m_EndEvent_Dic.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class AnimFXRunningMgr
{
    public delegate void CircleFXEventHandler();
    public Game3DAbout.Entity owner;

    public Dictionary<int, AnimFXDisplayer> m_Dic = new Dictionary<int, AnimFXDisplayer>();
    public Dictionary<int, CircleFXEventHandler> m_EndEvent_Dic = new Dictionary<int, CircleFXEventHandler>();
    public List<int> m_lateUpdateList = new List<int>();

    public event CircleFXEventHandler CircleFXEvent;

    public AnimFXRunningMgr() { }

    public int PlayAnimSet(string name, float fadeTime, bool iterate = false)
    {
        string animName = string.Empty;
        try
        {
            // An unknown name throws here and is only logged. A displayer is still created below,
            // though its own lookup fails the same way and starts no timer.
            animName = AnimSetMgr.Instance.anim_name_Dic[name].anim;

            if (animName != string.Empty)
            {
                // Set names containing "common" have their clip name rebuilt by the owner before
                // playing.
                if (name.Contains("common"))
                {
                    animName = owner.BuildRealAnimName(animName);
                }
                owner.PlayAnimation(animName, fadeTime);
            }
        }
        catch (Exception e)
        {
            UnityEngine.Debug.LogError("PlayAnimSet error, " + name + " , " + e.Message);
        }

        AnimFXDisplayer displayer = AnimFXDisplayMgr.Instance.GetAnimDisplayer(this);
        displayer.animName = animName;
        displayer.PlayAnimFX(name, iterate);
        m_Dic.Add(displayer.id, displayer);

        return displayer.id;
    }

    /// <summary>
    /// An id not in m_Dic throws KeyNotFoundException, whereas a stop for an unknown id is skipped
    /// in LateUpdate.
    /// </summary>
    public void PauseDisplayer(int id)
    {
        m_Dic[id].PauseAnimFX();
    }

    public void ReStartDisplayer(int id)
    {
        m_Dic[id].ReStartAnimFX();
    }
    // end next frame
    public void StopDisplayer(int id)
    {
        m_lateUpdateList.Add(id);
    }

    [LuaInterface.NoToLuaAttribute]
    public void LateUpdate(bool immediate = false)
    {
        // in lateupdate phase, it is guaranteed that other 
        // sort of update is completed.
        foreach (int id in m_lateUpdateList)
        {
            // Skips ids no longer tracked.
            if (m_Dic.ContainsKey(id))
            {
                AnimFXDisplayer displayer = m_Dic[id];
                if (displayer.animName != string.Empty)
                {
                    this.owner.StopAnimation(displayer.animName);
                }
                m_Dic[id].EndAnimFX();
            }
        }
        m_lateUpdateList.Clear();

        // End events run after the stops in this same pass. When immediate is true they are
        // discarded without running, and so are those of displayers stopped and recycled above.
        foreach (KeyValuePair<int, CircleFXEventHandler> kv in m_EndEvent_Dic)
        {
            if (m_EndEvent_Dic[kv.Key] != null && !immediate && m_Dic.ContainsKey(kv.Key))
            {
                m_EndEvent_Dic[kv.Key]();
            }
        }
        m_EndEvent_Dic.Clear();
    }

    /// <summary>
    /// Only the owner link and the two id collections are cleared; pending end events stay in
    /// m_EndEvent_Dic.
    /// </summary>
    public void Release()
    {
        owner = null;
        m_Dic.Clear();
        m_lateUpdateList.Clear();
    }
}

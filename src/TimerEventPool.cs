/*
 * Pooled timer events that start a delayed visual effect, 3D sound or Lua skill callback when they
 * fire, and stop it when killed. TimerEvent carries the fire time in frame and an id, and orders
 * events by frame. Each subclass overrides OnTime, OnKilled and Release, where Release hands the
 * object back to TimerEventPool. The pool's Get methods reuse a pooled instance or create one,
 * fill it through Init and give it a fresh id from one shared allocator, while Recycle routes an
 * event to the pool for its own type.
 */
using System;
using UnityEngine;
using Game3DAbout;
using LuaInterface;

public class TimerEvent : ITimer, IComparable<TimerEvent>
{
    public TimerEvent() : base() { }
    public TimerEvent(float time) : base(){ frame = time; }
    public float frame;
    public int id;
    //当触发的时候
    public virtual void OnTime() { }
    //当杀死定时器的时候
    public virtual void OnKilled() { }
    //把这个定时器的东西全部都回收
    public virtual void Release() { }
    /// <summary>
    /// Sorts ascending by frame. Events with equal frames compare as 0, so their relative order is
    /// left to whatever sorts them, and a null argument throws.
    /// </summary>
    public int CompareTo(TimerEvent obj)
    {
        if (this.frame == obj.frame)
        {
            return 0;
        }
        else if (this.frame > obj.frame)
        {
            return 1;
        }
        return -1;
    }
}

public class GfxTimerEvent : TimerEvent, INoKeyPoolObj
{
    public GfxTimerEvent() : base() { }
    public GfxTimerEvent(OutLivedGFXParam param, float time, Entity obj) : base(time) { this.param = param; entity = obj; }
    /// <summary>
    /// Stays -1 until OnTime plays the effect; OnKilled passes it to OnDisplayerStop either way.
    /// </summary>
    public int gfxPlayerID = -1;

    public void Init(OutLivedGFXParam param, float time, Entity obj)
    {
        this.param = param;
        this.frame = time;
        this.entity = obj;
    }
    /// <summary>
    /// Any exception from the mount point lookup or PlayGfx is swallowed, which leaves gfxPlayerID
    /// unchanged and skips base.OnTime.
    /// </summary>
    public override void OnTime()
    {
        try
        {
            gfxPlayerID = GfxManager.Instance.PlayGfx(param.strFilePath,
                                                         entity.GetMountPoint(param.parentName, param.tag, param.isLink),
                                                         param.vPos, param.vRot, 1.0f, param.length, !param.isStatic);
            base.OnTime();
        }
        catch (Exception e)
        {
        }
    }
    public override void OnKilled()
    {
        GfxManager.Instance.OnDisplayerStop(gfxPlayerID);
        base.OnKilled();
    }
    public Entity entity;
    public OutLivedGFXParam param;

    public override void Release()
    {
        TimerEventPool.Instance.Recycle(this);
    }

    /// <summary>
    /// Drops the entity and parameter references and zeroes the time and handle, so a pooled object
    /// holds nothing from its last use; destory does the same.
    /// </summary>
    public void reset()
    {
        gfxPlayerID = -1;
        entity = null;
        param = null;
        frame = 0;
    }

    public void destory()
    {
        reset();
    }
}

public class SfxTimerEvent : TimerEvent, INoKeyPoolObj
{
    public SfxTimerEvent() : base() { }
    public SfxTimerEvent(OutLivedSoundParam param, float time, Entity obj) : base(time) { this.param = param; entity = obj; }
    /// <summary>
    /// This hides TimerEvent.id. It holds the sound handle that OnTime gets and OnKilled stops, and
    /// stays 0 (no sound) until then; the pool writes its allocated id into TimerEvent.id.
    /// </summary>
    public new int id;
    public void Init(OutLivedSoundParam param, float time, Entity obj)
    {
        this.param = param;
        this.frame = time;
        this.entity = obj;
    }
    public override void OnTime()
    {
        try
        {
            // With isFollow the sound is attached to the entity's transform; otherwise it plays at
            // the entity's position at fire time.
            id = AudioManager.Instance.Play3DSound(param.strFilePath, entity.Position, 10, param.isFollow ? entity.gameObject.transform : null);
            base.OnTime();
        }
        catch (Exception e)
        {
        }
    }
    public override void OnKilled()
    {
        AudioManager.Instance.Stop3DSound(id);
        base.OnKilled();
    }
    public OutLivedSoundParam param;
    public Entity entity;

    public override void Release()
    {
        TimerEventPool.Instance.Recycle(this);
    }

    public void reset()
    {
        param = null;
        entity = null;
        frame = 0;
        id = 0;
    }

    public void destory()
    {
        reset();
    }
}

public class LuaSkillTimerEvent : TimerEvent, INoKeyPoolObj
{
    public LuaSkillTimerEvent() : base() { }
    public void Init(LuaFunction ontime, LuaFunction onkill, LuaTable tab, float time)
    {
        onTime = ontime;
        onKill = onkill;
        skillTab = tab;
        this.frame = time;
    }
    /// <summary>
    /// Each callback gets skillTab as its argument, and a null callback is skipped.
    /// </summary>
    public override void OnTime()
    {
        if (onTime != null)
        {
            onTime.Call(skillTab);
        }
    }
    public override void OnKilled()
    {
        if (onKill != null)
        {
            onKill.Call(skillTab);
        }
    }
    public LuaFunction onTime;
    public LuaFunction onKill;
    public LuaTable skillTab;

    public override void Release() { TimerEventPool.Instance.Recycle(this); }

    /// <summary>
    /// Each Lua reference is disposed before being cleared, so a recycled event no longer keeps the
    /// Lua table and functions referenced.
    /// </summary>
    public void reset()
    {
        if (skillTab != null)
        {
            skillTab.Dispose();
        }
        skillTab = null;
        if (onTime != null)
        {
            onTime.Dispose();
        }
        onTime = null;
        if (onKill != null)
        {
            onKill.Dispose();
        }
        onKill = null;
        frame = 0;
    }

    public void destory()
    {
        reset();
    }
}

/// <summary>
/// 定时器事件池
/// </summary>
public class TimerEventPool
{
    private static TimerEventPool m_instance;
    public static TimerEventPool Instance
    {
        get
        {
            if (m_instance == null)
            {
                m_instance = new TimerEventPool();
            }
            return m_instance;
        }
    }

    /// <summary>
    /// All three event kinds draw their ids from this one allocator.
    /// </summary>
    IDAllocer_Int32 m_IDAllocer = new IDAllocer_Int32(1);
    StackObjPool luaSkill_Pool = new StackObjPool(40);
    StackObjPool gfx_Pool = new StackObjPool(100);
    StackObjPool sfx_Pool = new StackObjPool(40);
    public TimerEventPool() { }
    public GfxTimerEvent GetGfxTimerEvent(OutLivedGFXParam param, float time, Entity obj)
    {
        // If alloc returns null, or an object of another type, a new instance is created.
        GfxTimerEvent gfx = gfx_Pool.alloc() as GfxTimerEvent;
        if (gfx == null)
        {
            gfx = new GfxTimerEvent();
        }
        gfx.Init(param, time, obj);
        gfx.id = m_IDAllocer.AllocID();
        return gfx;
    }

    public SfxTimerEvent GetSfxTimerEvent(OutLivedSoundParam param, float time, Entity obj)
    {
        SfxTimerEvent sfx = sfx_Pool.alloc() as SfxTimerEvent;
        if (sfx == null)
        {
            sfx = new SfxTimerEvent();
        }
        sfx.Init(param, time, obj);
        ((TimerEvent)sfx).id = m_IDAllocer.AllocID();
        return sfx;
    }

    public LuaSkillTimerEvent GetLuaSkillTimerEvent(LuaFunction ontime, LuaFunction onkill, LuaTable tab, float time)
    {
        LuaSkillTimerEvent luaSkill = luaSkill_Pool.alloc() as LuaSkillTimerEvent;
        if (luaSkill == null)
        {
            luaSkill = new LuaSkillTimerEvent();
        }
        luaSkill.Init(ontime, onkill, tab, time);
        luaSkill.id = m_IDAllocer.AllocID();
        return luaSkill;
    }

    /// <summary>
    /// 回收一个定时器事件
    /// </summary>
    /// <param name="te"></param>
    public void Recycle(TimerEvent te)
    {
        // The three types are siblings, so the order of these tests does not matter; any other
        // TimerEvent is not pooled.
        if (te is GfxTimerEvent)
        {
            gfx_Pool.recycle((te as GfxTimerEvent));
            return;
        }
        else if (te is SfxTimerEvent)
        {
            sfx_Pool.recycle((te as SfxTimerEvent));
            return;
        }
        else if (te is LuaSkillTimerEvent)
        {
            luaSkill_Pool.recycle((te as LuaSkillTimerEvent));
            return;
        }
    }
}

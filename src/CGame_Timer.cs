using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Pooled timer that fires its TimerEvents in order of frame, then either loops or ends and asks
/// the manager to remove it.
/// </summary>
public sealed class CGame_Timer : INoKeyPoolObj
{
	#region Event

	public delegate void AfterEndHandler();

	#endregion


	#region Private
	//计数器标识
	public int id;
	public AfterEndHandler AfterEndEvent;
	private bool isWork;
	private float Life;			//播放时长
	private float StartTick;	//开始时间
	private float curTick;		//当前计数
	private float velocity;		//速度
	private uint loop;			//循环次数
	private int eventIndex;		//当前执行到的事件索引
	private List<TimerEvent> timerEvents;

	#endregion

	#region Unity 3d build-in function

	/// <summary>
	/// 添加事件
	/// </summary>
	/// <returns></returns>
	public bool AddEvent(TimerEvent new_event)
	{
		insertEvt(new_event);
		return true;
	}

	/// <summary>
	/// update函数
	/// </summary>
	/// <param name="deltaTime"></param>
	public void Tick(float deltaTime)
	{
		if (!isWork)
		{
			return;
		}

		// Scaled time: a velocity of 2 makes events and the end arrive twice as fast.
		curTick += deltaTime * velocity;
		// Every event that has fallen due fires in this Tick, in order of frame, so none is skipped
		// when the timer then loops or ends.
		while (timerEvents.Count > eventIndex && timerEvents[eventIndex].frame <= curTick)
		{
			timerEvents[eventIndex].OnTime();
			eventIndex++;
		}

		// A Life of -1 means the timer never ends. loop is unsigned: a loop of 0 wraps around to
		// uint.MaxValue here and effectively never ends.
		if (curTick >= Life && Life != -1)
		{
			loop--;
			if (loop > 0)
			{
				eventIndex = 0;
				// The overshoot is dropped when a loop restarts, so loops drift slightly long.
				curTick = 0;
				
			}
			else
			{				
				if (AfterEndEvent != null)
				{
					AfterEndEvent();
				}
				// Removal is deferred to EndLateTick, so the manager's dictionary is not changed
				// while it is being iterated.
				CGame_TimerMgr.Instance.RemoveTimer(id);
				return;
			}
		}
	}

	public void Init(float _start, float length, TimerEvent[] events, AfterEndHandler handler = null, float rate = 1.0f, uint _loop = 1)
	{
		this.isWork = true;
		StartTick = _start;
		Life = length;
		AfterEndEvent = handler;
		eventIndex = 0;
		velocity = rate;
		this.loop = _loop;

		timerEvents = new List<TimerEvent>();

		if (events != null)
		{
			timerEvents.AddRange(events);
			// Events are sorted so Tick can scan them with a single index. insertEvt keeps this
			// order among the events still to fire.
			timerEvents.Sort();
		}
	}

	public void SetVelocity(float new_rate)
	{
		this.velocity = new_rate;
	}

	public void PauseWork()
	{
		this.isWork = false;
	}

	public void ReStartWork()
	{
		this.isWork = true;
	}

	public void EndWork()
	{
		isWork = false;
		for (int i = 0; i < timerEvents.Count; i++)
		{
			timerEvents[i].OnKilled();
		}
	}

	#endregion

	/// <summary>
	/// Inserts among the events not yet fired, after the last whose frame is &lt;= evt.frame, so
	/// events with equal frames keep the order they were added in and no fired event runs again.
	/// An event earlier than all of them goes first and fires on the next Tick.
	/// </summary>
	void insertEvt(TimerEvent evt)
	{
		for (int i = timerEvents.Count - 1; i >= eventIndex; --i)
		{
			if (timerEvents[i].frame <= evt.frame)
			{
				timerEvents.Insert(i+1, evt);
				return;
			}
		}

		timerEvents.Insert(eventIndex, evt);
	}

	void ReleaseEvent()
	{
		foreach (var item in timerEvents)
		{
			item.Release();
		}
	}

	#region INoKeyPoolObj Members

	/// <summary>
	/// Run when the timer goes back to the pool. loop and eventIndex are not reset here; Init sets
	/// them again.
	/// </summary>
	public void reset()
	{
		id = -1;
		Life = 0;
		StartTick = 0;
		curTick = 0;
		velocity = 1;
		this.ReleaseEvent();
		timerEvents.Clear();
		isWork = false;
		AfterEndEvent = null;
	}

	public void destory()
	{
		reset();
	}

	#endregion
}

/// <summary>
/// Singleton owning all live timers, keyed by id, with deferred deletion back into a pool.
/// </summary>
internal class CGame_TimerMgr
{
	public StackObjPool t_pool = new StackObjPool(100);
	public IDAllocer_Int32 t_id_allocer = new IDAllocer_Int32(1);
	public List<CGame_Timer> to_delete_List = new List<CGame_Timer>();
	public Dictionary<int, CGame_Timer> t_Query = new Dictionary<int, CGame_Timer>();

	#region Singleton

	private static CGame_TimerMgr instance;
	public static CGame_TimerMgr Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new CGame_TimerMgr();
			}
			return instance;
		}
	}

	private CGame_TimerMgr()
	{
	}

	#endregion

	/// <summary>
	/// 增加一个新计时器
	/// </summary>
	/// <param name="length">长度，-1表示永久</param>
	/// <param name="events">事件</param>
	/// <param name="velocity">播放速度</param>
	/// <returns></returns>
	public int AddNewTimer(float length, TimerEvent[] events, float velocity = 1, uint loop = 1)
	{
		var new_timer_obj = t_pool.alloc() as CGame_Timer;
		if (new_timer_obj == null)
		{
			new_timer_obj = new CGame_Timer();
		}
		new_timer_obj.id = t_id_allocer.AllocID();
		// Handler is passed as null, so AfterEndEvent is never set through this path.
		new_timer_obj.Init(Time.time, length, events, null, velocity, loop);

		t_Query.Add(new_timer_obj.id, new_timer_obj);

		return new_timer_obj.id;
	}

	public void SetTimerVelocity(int id, float rate)
	{
		if (!t_Query.ContainsKey(id))
		{
			return;
		}
		t_Query[id].SetVelocity(rate);
	}

	public void StopTimer(int id)
	{
		if (!t_Query.ContainsKey(id))
		{
			return;
		}
		t_Query[id].PauseWork();
	}

	public void ReStartTimer(int id)
	{
		if (!t_Query.ContainsKey(id))
		{
			return;
		}
		t_Query[id].ReStartWork();
	}

	/// <summary>
	/// Iterates the dictionary directly; timers must not be added or removed synchronously during
	/// Tick.
	/// </summary>
	public void Tick(float deltaTime)
	{
		using (Dictionary<int, CGame_Timer>.Enumerator enumerator = t_Query.GetEnumerator())
		{
			CGame_Timer item = null;
			while (enumerator.MoveNext())
			{
				item = enumerator.Current.Value;
				item.Tick(deltaTime);
			}
		}
	}

	public void EndLateTick(float deltaTime)
	{
		DeleteTimer();
	}

	/// <summary>
	/// 删除一个timer
	/// </summary>
	/// <param name="id"></param>
	public void RemoveTimer(int id)
	{
		if ((id != -1) && t_Query.ContainsKey(id))
		{
			to_delete_List.Add(t_Query[id]);
		}
	}

	void DeleteTimer()
	{
		for (int i = 0; i < to_delete_List.Count; i++)
		{
			// Guards against the same timer being queued twice in one frame.
			if (t_Query.ContainsKey(to_delete_List[i].id))
			{
				t_Query.Remove(to_delete_List[i].id);
				t_pool.recycle(to_delete_List[i]);
			}
		}
		to_delete_List.Clear();
	}

	public void Release()
	{
		to_delete_List.Clear();
		t_pool.gc();
		t_id_allocer.Clear();
		t_Query.Clear();
	}

	public void AddTimerEvt(int id, TimerEvent evt)
	{
		if (!t_Query.ContainsKey(id))
		{
			return;
		}

		t_Query[id].AddEvent(evt);
	}
}

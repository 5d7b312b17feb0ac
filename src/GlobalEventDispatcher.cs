/*
 * Routes global events through one lazily created shared instance. For each key it keeps a
 * multicast delegate that takes an object argument and a separate one that takes none. Listeners
 * are combined with += and removed with -=. A dispatch calls every listener in that key's table
 * and reports whether any was registered. The two tables are independent, so dispatching with a
 * parameter never reaches parameterless listeners.
 */
using UnityEngine;

public class GlobalEventDispatcher
{
    private static GlobalEventDispatcher instance;
    /// <summary>
    /// Indexed by the GlobalEvents value cast to int, so only keys 0 to 2 fit; any other value
    /// throws IndexOutOfRangeException.
    /// </summary>
    private CommonEvent[] events = new CommonEvent[3];
    private CommonEvent2[] events2 = new CommonEvent2[3];
    public static GlobalEventDispatcher Instance
    {
        get
        {
            if (instance == null)
            { instance = new GlobalEventDispatcher(); }
            return instance;
        }
    }
    /// <summary>
    /// 响应事件
    /// </summary>
    /// <param name="key"></param>
    /// <param name="param"></param>
    /// <returns></returns>
    public bool dispatchEvent(GlobalEvents key, object param)
    {
        int keyIndex = (int)key;
        if (events[keyIndex] != null)
        {
            events[keyIndex](param);
            return true;
        }
        return false;
    }
    /// <summary>
    /// 添加事件监听
    /// </summary>
    /// <param name="key"></param>
    /// <param name="_event"></param>
    public void addEventListener(GlobalEvents key, CommonEvent _event)
    {
        int keyIndex = (int)key;
        events[keyIndex] += _event;
    }
    /// <summary>
    /// 移除监听
    /// </summary>
    /// <param name="key"></param>
    /// <param name="_event"></param>
    public void removeEventListener(GlobalEvents key, CommonEvent _event)
    {
        int keyIndex = (int)key;
        if (events[keyIndex] != null)
        {
            events[keyIndex] -= _event;
        }
        else
        {
            // Reached when the key has no listener at all, for example after its last listener was
            // removed.
            Debug.LogError("没有这个事件定义:" + key);
        }
    }

    public bool dispatchEvent(GlobalEvents key)
    {
        int keyIndex = (int)key;
        if (events2[keyIndex] != null)
        {
            events2[keyIndex]();
            return true;
        }
        return false;
    }
    public void addEventListener(GlobalEvents key, CommonEvent2 _event)
    {
        int keyIndex = (int)key;
        events2[keyIndex] += _event;
    }
    public void removeEventListener(GlobalEvents key, CommonEvent2 _event)
    {
        int keyIndex = (int)key;
        if (events2[keyIndex] != null)
        {
            events2[keyIndex] -= _event;
        }
        else
        {
            Debug.LogError("没有这个事件定义:" + key);
        }
    }

    public delegate void CommonEvent(object data);
    public delegate void CommonEvent2();
}

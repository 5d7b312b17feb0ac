/*
 * Pools keyless objects on a stack. alloc pops the most recently recycled object or returns null,
 * recycle resets and pushes an object, and gc destroys every cached object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

//简易对象池
public class StackObjPool : IPoolGCInterface
{
    private Stack<INoKeyPoolObj> m_data = new Stack<INoKeyPoolObj>();
    public int maxCount;
    public StackObjPool(int size)
    {
        maxCount = size;
        ObjPoolGCHolder.instance.RegPool(this);//设置全局池的gc方法，切换场景时可自动gc
    }

    public void recycle(INoKeyPoolObj obj)
    {
        obj.reset();
        // Once maxCount objects are held, a recycled object is destroyed instead of kept; a size
        // of 0 destroys every recycled object.
        if (maxCount > m_data.Count)
            m_data.Push(obj);
        else obj.destory();
    }

    public INoKeyPoolObj alloc()
    {
        INoKeyPoolObj ret = null;
        if (m_data.Count > 0)
        {
            ret = m_data.Pop();
            return ret;
        }
        return ret;
    }

    public void gc()
    {
        var it = m_data.GetEnumerator();
        while (it.MoveNext())
        {
            it.Current.destory();
        }
        it.Dispose();
        m_data.Clear();
    }
}

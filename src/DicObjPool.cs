/*
 * Keeps a list of free pooled objects per key in a dictionary. recycle resets an object and
 * appends it to its key's list, alloc takes the oldest one, and gc destroys everything. The
 * constructor registers the pool with ObjPoolGCHolder so the global GC reaches it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
//这个是一般的池效率略低，只用对对象key有限，并且池子元素维度很高的情况，如果key维度很有限，则用indexObjPool 速度接近直接使用对象
public class DicObjPool<KEY> : IPoolGCInterface
{
    public Dictionary<KEY, LinkedList<IPoolObj<KEY>>> m_data = new Dictionary<KEY, LinkedList<IPoolObj<KEY>>>();
    int _maxCnt = 50;
    public DicObjPool(int maxCnt)
    {
        _maxCnt = maxCnt;
        ObjPoolGCHolder.instance.RegPool(this);
    }

    public void recycle(IPoolObj<KEY> obj)
    {
        LinkedList<IPoolObj<KEY>> list = null;
        obj.reset();
        // A key's list is created on its first recycle, so alloc for a key that was never recycled
        // returns null.
        if (!m_data.TryGetValue(obj.key(), out list))
        {
            list = new LinkedList<IPoolObj<KEY>>();
            m_data.Add(obj.key(), list);
        }
        // Once a key holds _maxCnt objects, further recycled objects of that key are not kept by
        // the pool and are not destroyed here.
        if (list.Count < _maxCnt)
        {
            list.AddLast(obj);
        }
        //试图找到队列，如果没有则加进去 
        //对队列里增加进队列
    }

    public IPoolObj<KEY> alloc(KEY key)
    {
        IPoolObj<KEY> ret = null;
        LinkedList<IPoolObj<KEY>> queue = null;
        if (m_data.TryGetValue(key, out queue) && queue.Count > 0)
        {
            ret = queue.First.Value;
            queue.RemoveFirst();
            return ret;
        }
        return ret;
        //复用一个对象，试图找到队列成功且可用
    }

    public void gc()
    {
        //清除所有
        var iter = m_data.GetEnumerator();
        while (iter.MoveNext())
        {
            var objIter = iter.Current.Value.GetEnumerator();
            while (objIter.MoveNext())
            {
                objIter.Current.destory();
            }
            objIter.Dispose();
            iter.Current.Value.Clear();
        }
        iter.Dispose();
        m_data.Clear();
    }
}

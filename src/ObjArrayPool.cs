/*
 * Pools objects in an array of linked lists indexed by an int key, so reuse needs no dictionary
 * lookup. recycle resets an object and appends it to its key's list, alloc takes the first one,
 * and gc destroys every cached object. The constructor registers the pool with ObjPoolGCHolder.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

//这个是高效率通用池，对缓存的对象要求是有一个key用来做为数组下标使用,速度接近直接使用对象10%,这里直接做为一个双端队列来使用 ，默认规模数为50 注意池使用场景避免take与放回次数不一致造成内存溢出
public class ObjArrayPool : IPoolGCInterface
{
    public LinkedList<IPoolObj<int>>[] m_data;
    int _maxCnt = 50;
    public ObjArrayPool(int keySize, int maxCnt = 50)
    {
        _maxCnt = maxCnt;
        m_data = new LinkedList<IPoolObj<int>>[keySize];
        for (int i = 0; i < keySize; ++i)
        {
            m_data[i] = new LinkedList<IPoolObj<int>>();
        }
        ObjPoolGCHolder.instance.RegPool(this);
    }

    public void recycle(IPoolObj<int> obj)
    {
        obj.reset();
        int key = obj.key();
        // An object is not cached when its key is outside 0 to keySize-1 or its list is full, even
        // though it has already been reset. With keySize 5, key 7 is dropped; with maxCnt 50, the
        // 51st object for a key is dropped.
        if (key >= 0 && key < m_data.Length && m_data[key].Count < _maxCnt)
        {
            m_data[key].AddLast(obj);
        }
    }

    public IPoolObj<int> alloc(int key)
    {
        IPoolObj<int> ret = null;
        // An out-of-range or empty key yields null.
        if (key >= 0 && key < m_data.Length && m_data[key].Count > 0)
        {
            ret = m_data[key].First.Value;
            m_data[key].RemoveFirst();
        }
        return ret;
    }

    public void gc()
    {

        for (int i = 0; i < m_data.Length; ++i)
        {
            var objIter = m_data[i].GetEnumerator();
            while (objIter.MoveNext())
            {
                objIter.Current.destory();
            }
            objIter.Dispose();
            m_data[i].Clear();
        }
    }
}

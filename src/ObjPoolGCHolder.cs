/*
 * Singleton registry of pools: each pool's constructor adds itself through RegPool, and GC calls
 * gc on every registered pool.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
/// <summary>
/// 所有池的gc通过此handler触发
/// </summary>
public class ObjPoolGCHolder : Singleton<ObjPoolGCHolder>
{
    /// <summary>
    /// A HashSet, so registering the same pool twice keeps one entry.
    /// </summary>
    HashSet<IPoolGCInterface> m_pools = new HashSet<IPoolGCInterface>();
    public void RegPool(IPoolGCInterface pool)
    {
        m_pools.Add(pool);
    }
    public void GC()
    {
        var iter = m_pools.GetEnumerator();
        while (iter.MoveNext())
        {
            iter.Current.gc();
        }
        iter.Dispose();
    }
    public ObjPoolGCHolder()
    {
    }
}

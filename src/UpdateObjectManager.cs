/*
 * Base class for managers that drive IUpdater objects every frame while deferring changes to the
 * list. Adding queues an object in m_addCache; removing marks it invalid and queues it in
 * m_listToRemove. OnUpdate applies removals, then additions, then iterates the list. OnLateUpdate
 * and OnFixedUpdate walk the same list without applying pending changes.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 更新管理器基类
/// </summary>
public abstract class UpdateObjectManager
{
    /// <summary>
    /// 更新列表
    /// </summary>
    protected LinkedList<IUpdater> m_updateList = new LinkedList<IUpdater>();

    /// <summary>
    /// 删除列表
    /// </summary>
    protected LinkedList<IUpdater> m_listToRemove = new LinkedList<IUpdater>();

    /// <summary>
    /// 增加列表
    /// </summary>
    protected LinkedList<IUpdater> m_addCache = new LinkedList<IUpdater>();

    protected UpdateObjectManager()
    {
    }

    /// <summary>
    /// 增加一个更新节点
    /// </summary>
    public virtual void addToUpdateList(IUpdater obj)
    {
        // Adding is deferred because changing m_updateList while OnUpdate enumerates it would make
        // the enumerator throw. The object only becomes valid in BeforeUpdate.
        m_addCache.AddLast(obj);
    }

    /// <summary>
    /// 删除一个更新节点
    /// </summary>
    public virtual IUpdater removeFromUpdateList(IUpdater obj)
    {
        //先不删除，等到下一帧更新前再删除
        obj.valid = false;
        // Setting valid to false stops the per-frame loops from calling the object at once, while
        // the actual unlinking waits for BeforeUpdate.
        m_listToRemove.AddLast(obj);
        //add cache 里面也要删除掉，否则可能导致删除的时候还不会出最终删除，还会执行一次update到deactive的逻辑
        m_addCache.Remove(obj);
        return obj;
    }

    /// <summary>
    /// 清空
    /// </summary>
    protected virtual void clearUpdate()
    {
        //强行清除所有 
        m_updateList.Clear();
        m_listToRemove.Clear();
        m_addCache.Clear();
    }

    /// <summary>
    /// 做一些update前置处理
    /// </summary>
    protected virtual void BeforeUpdate(float deltaTime)
    {
        //删除
        if (m_listToRemove.Count > 0)
        {
            // Removals run before additions, so an object removed and then added again in the same
            // frame ends up back in the list.
            LinkedList<IUpdater>.Enumerator it = m_listToRemove.GetEnumerator();
            while (it.MoveNext())
            {
                m_updateList.Remove(it.Current);
            }
            it.Dispose();
            m_listToRemove.Clear();
        }

        //增加
        if (m_addCache.Count > 0)
        {
            LinkedList<IUpdater>.Enumerator it = m_addCache.GetEnumerator();
            while (it.MoveNext())
            {
                // Re-enables objects that an earlier removal had marked invalid.
                it.Current.valid = true;
                m_updateList.AddLast(it.Current);
            }
            it.Dispose();
            m_addCache.Clear();
        }
    }

    /// <summary>
    /// 可由子类继承重写
    /// </summary>
    public virtual void OnUpdate(float deltaTime)
    {
        BeforeUpdate(deltaTime);

        LinkedList<IUpdater>.Enumerator it = m_updateList.GetEnumerator();
        while (it.MoveNext())
        {
            // An object removed while this loop is running is skipped for the rest of the pass.
            if (it.Current.valid)
                it.Current.OnUpdate(deltaTime);
        }
        it.Dispose();
    }

    public virtual void OnLateUpdate(float deltaTime)
    {
        LinkedList<IUpdater>.Enumerator it = m_updateList.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.valid)
                it.Current.OnLateUpdate(deltaTime);
        }
        it.Dispose();
    }

    /// <summary>
    /// FixedUpdate
    /// </summary>
    public virtual void OnFixedUpdate(float deltaTime)
    {
        LinkedList<IUpdater>.Enumerator it = m_updateList.GetEnumerator();
        while (it.MoveNext())
        {
            if (it.Current.valid)
                it.Current.OnFixedUpdate(deltaTime);
        }
        it.Dispose();
    }
}

/*
 * Tracks objects that wait on asynchronous resource loads and polls them each time the queue is
 * updated. An IAsyncObject keeps its pending loaders sorted by priority and registers itself with
 * an AsyncObjectQueue whenever a loader is added with a queue. UpdateWaitResources calls
 * UpdateforWait on each registered object. That call removes loaders that have reached a final
 * state and hands each one to updateForItem or updateForBadResource. Once an object has nothing
 * left to wait for, the queue drops it and clears its m_queue.
 */
using System.Collections.Generic;
using UnityEngine;

//like a Furture,避免复用导致的内存错误,全部用这种对象经行资源调用
public abstract class IAsyncObject
{
    protected List<AsyncLoadInfo> m_waitResources = new List<AsyncLoadInfo>();
    public AsyncObjectQueue m_queue = null;
    protected bool m_isReady = false;
    public virtual void WaitforResource(AsyncObjectQueue theQueue, AsyncLoadInfo loadInfo)
    {
        // Stops at the first loader with a higher priority value, so the list stays sorted
        // ascending and equal priorities keep their insertion order; with priorities 1, 2, 2, 3 a
        // new 2 goes in at index 3.
        int index = 0;
        foreach (var waiting in m_waitResources)
        {
            if (waiting.m_loadPriority > loadInfo.m_loadPriority)
                break;
            index++;
        }
        m_waitResources.Insert(index, loadInfo);
        // Each call with a non-null queue appends another entry for this object to that queue.
        if (theQueue != null)
        {
            m_queue = theQueue;
            theQueue.AddAsyncObject(this);
        }
        m_isReady = false;
    }
    /// <summary>
    /// manager call this function for update wait resource
    /// </summary>
    public virtual bool UpdateforWait()
    {
        // Walks backwards so that RemoveAt does not shift loaders that are still to be visited.
        for (int i = m_waitResources.Count - 1; i >= 0; --i)
        {
            AsyncLoadInfo loadInfo = m_waitResources[i];
            // Loaded, invalid and failed are the final states; any other state stays in the list
            // for a later poll.
            if (loadInfo.m_state == LoadState.e_loaded || loadInfo.m_state == LoadState.e_invalid || loadInfo.m_state == LoadState.e_loadFailed)
            {
                m_waitResources.RemoveAt(i);

                //考虑性能的情况下，还是这样了 不然要额外加代码
                if (loadInfo.m_state == LoadState.e_loaded)
                {
                    updateForItem(loadInfo);
                }
                else
                {
                    updateForBadResource(loadInfo);
                }
            }
        }
        // True once every loader has finished, which tells the queue to drop this object.
        return m_waitResources.Count == 0;
    }
    public virtual void CancelWaitResources(AsyncLoadInfo loadInfo)
    {
        m_waitResources.Remove(loadInfo);
    }
    public bool isProcessing
    {
        get
        {
            return m_waitResources.Count == 0;
        }
    }
    public bool isReady
    {
        get
        {
            return m_isReady;
        }
    }
    public virtual void CancelAllWaitResources()
    {
        m_waitResources.Clear();
    }
    protected abstract void updateForItem(AsyncLoadInfo loadInfo);
    protected abstract void updateForBadResource(AsyncLoadInfo loadInfo);
}

//统一管理异步对象,需要原始监测处理过程
public class AsyncObjectQueue : Singleton<AsyncObjectQueue>
{
    LinkedList<IAsyncObject> m_asyncObjList = new LinkedList<IAsyncObject>();


    public void AddAsyncObject(IAsyncObject obj)
    {
        m_asyncObjList.AddLast(obj);
    }

    public void RemoveAsyncObject(IAsyncObject obj)
    {
        m_asyncObjList.Remove(obj);
    }
    public void UpdateWaitResources()
    {
        LinkedListNode<IAsyncObject> node = m_asyncObjList.First;
        // LinkedList.Remove detaches the node and nulls its Next, so the walk resumes from the
        // previous kept node, or from First when nothing was kept before it.
        LinkedListNode<IAsyncObject> last_node = null;
        while (node != null)
        {
            IAsyncObject obj = node.Value;
            if (obj.UpdateforWait() == true)
            {
                obj.m_queue = null;
                m_asyncObjList.Remove(node);
                if (last_node == null)
                {
                    node = m_asyncObjList.First;
                }
                else
                {
                    node = last_node.Next;
                }
            }
            else
            {
                last_node = node;
                node = node.Next;
            }
        }
    }
}

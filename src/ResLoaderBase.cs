/*
 * Holds the caching and the asynchronous load queue shared by both loaders. Requests wait in a
 * list ordered by priority. OnUpdate first starts waiting loads up to m_maxLoadingCnt, then polls
 * the running ones, caches successful results and returns released infos to the shared pool. An
 * info stays in _queryProcessingMap from queueing until it finishes, so requests for the same path
 * share it, counted by m_refCount.
 */
using System;
using System.Collections.Generic;
using Game3DAbout;
using UnityEngine;
/// <summary>
/// 都是小写，必须是小写
/// </summary>
abstract class ResLoaderBase
{
    /// <summary>
    /// Keyed by lowercased path; m_ObjToPath holds the reverse lookup used for unloading.
    /// </summary>
    protected Dictionary<string, UnityEngine.Object>    m_cacheData = new Dictionary<string,UnityEngine.Object>();
    protected Dictionary<UnityEngine.Object, string>    m_ObjToPath = new Dictionary<UnityEngine.Object, string>();

    /// <summary>
    /// Upper limit on how many loads run at once in the loading list.
    /// </summary>
    public int     m_maxLoadingCnt = 30;
    //等待处理队列
    protected List<AsyncLoadInfo> _waitToLoad = new List<AsyncLoadInfo>();

    //资源路径到asyncloadinfo映射
    protected Dictionary<string, AsyncLoadInfo> _queryProcessingMap = new Dictionary<string, AsyncLoadInfo>();

    //进行中的加载信息列表
    protected LinkedList<AsyncLoadInfo> _loadingList = new LinkedList<AsyncLoadInfo>();

    //对象池
    protected static StackObjPool s_pool = new StackObjPool(100); 

	protected ResLoaderBase() 
    {
	}
    public void OnUpdate()
    {
        handleWait();
        traversalLoaders();
    }
    /// <summary>
    /// At zero references the info is only flagged; handleWait or traversalLoaders returns it to
    /// the pool once it leaves their list.
    /// </summary>
    public void recycleLoader(AsyncLoadInfo loader)
    {
        if (--loader.m_refCount == 0)
        {
            loader.recycleFlag = true;
        }
    }

    /// <summary>
    /// Keeps the list in descending priority value, first come first served among equals. Example:
    /// with priorities [3,2,2,1] and a new 2, the scan stops at the 1, so the new info goes in at
    /// index 3.
    /// </summary>
    protected void insertWait(AsyncLoadInfo loader)
    {
        int i = 0;
        foreach (var obj in _waitToLoad)
        {
            if (obj.m_loadPriority < loader.m_loadPriority)
                break;
            ++i;
        }
        _waitToLoad.Insert(i, loader);
    }

    /// <summary>
    /// 处理需要加载的
    /// </summary>
    private void handleWait()
    {
        if (_waitToLoad.Count == 0)
            return;
        // With a limit of 30 and 28 loads running, at most two waiting infos start this frame.
        while (m_maxLoadingCnt - _loadingList.Count > 0 && _waitToLoad.Count > 0)
        {
            AsyncLoadInfo l = _waitToLoad[0];
            _waitToLoad.RemoveAt(0);
            // An info that was released before it started is dropped without loading.
            if (l.recycleFlag)
            {
                _queryProcessingMap.Remove(l.m_path);
                s_pool.recycle(l);
                continue;
            }
            if (l.DoLoad())
                _loadingList.AddLast(l);
            else
            {
                // A failed start leaves the path map, so a later request for that path starts a
                // fresh load; the info is not pooled, as its holders still use it.
                _queryProcessingMap.Remove(l.m_path);
                UnityEngine.Debug.LogError(string.Format("load asset failed ! path : {0}", l.m_path));
                continue;
            }
        }
    }

    /// <summary>
    /// 遍历判断是否加载完毕
    /// </summary>
    private void traversalLoaders()
    {
        LinkedListNode<AsyncLoadInfo> it = _loadingList.First;
        LinkedListNode<AsyncLoadInfo> preNode = null;
        // preNode stays null, so after each removal the walk restarts at the first node of the
        // list.
        while (it != null)
        {
            AsyncLoadInfo l = it.Value;
            if (l.OnUpdate())
            {
                _loadingList.Remove(it);
                if (preNode == null)
                    it = _loadingList.First;
                else
                    it = preNode.Next;

                //从正在查询队列中移除
                _queryProcessingMap.Remove(l.m_path);

                //加载成功后加入到缓存
                if (l.m_state == LoadState.e_loaded)
                {
                    addToCache(l);
                }

                if (l.recycleFlag)
                    s_pool.recycle(l);

                continue;
            }
            it = it.Next;
        }
    }

    /// <summary>
    /// 从缓存获取
    /// </summary>
    /// <param name="path">全部转为小写查询（加载的时候也做小写处理）</param>
    /// <returns></returns>
    public UnityEngine.Object GetCache(string path)
    {
        UnityEngine.Object obj = null;
        if (m_cacheData.TryGetValue(path, out obj))
            return obj;
        return null;
    }

    /// <summary>
    /// 获取尚在加载的loader
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    protected AsyncLoadInfo GetLoadingLoadInfo(string path)
    {
        AsyncLoadInfo loader = null;
        if (_queryProcessingMap.TryGetValue(path, out loader))
        {
            // A released info that is still in progress is revived for the new caller.
            loader.recycleFlag = false;
            loader.m_refCount++;
            return loader;
        }
        return null;
    }

    protected virtual void addToCache(AsyncLoadInfo loadinfo)
    {
        m_cacheData.Add(loadinfo.m_path, loadinfo.asset);
        m_ObjToPath.Add(loadinfo.asset, loadinfo.m_path);
    }

    public abstract T LoadResources<T>(string path,string ext) where T : UnityEngine.Object;

    public abstract AsyncLoadInfo AsyncLoadResources<T>(string path,string ext,LoadPriority priority) where T : UnityEngine.Object;

	public abstract void UnloadResources (UnityEngine.Object obj);

    public abstract void ReleaseCache();
}

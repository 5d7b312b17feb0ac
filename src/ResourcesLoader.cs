using System;
using System.Collections.Generic;
using Game3DAbout;
using UnityEngine;
class ResourcesLoader : ResLoaderBase
{
    public ResourcesLoader()
    {
    }

    /// <summary>
    /// 加载filePath路径的资源
    /// note：filePath中不应该有扩展名，比如Assets/xxx.png，正确的写法应该是 Assets/xxx
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
    override public T LoadResources<T>(string path,string ext)
    {
        path = path.ToLower();
        UnityEngine.Object obj = null;
        if (m_cacheData.TryGetValue(path, out obj))
            return obj as T;
        if (_queryProcessingMap.ContainsKey(path))
            return null;

        T asset = Resources.Load<T>(path);
        if (asset == null)
            asset = Resources.Load<T>(string.Format("inner/{0}", path));

        if (asset != null)
        {
            m_cacheData.Add(path, asset);
            m_ObjToPath.Add(asset, path);
        }

        return asset;
    }

    /// <summary>
    /// 异步加载filePath路径的资源
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <param name="priority"></param>
    /// <returns></returns>
    override public AsyncLoadInfo AsyncLoadResources<T>(string path, string ext, LoadPriority priority)
    {
        path = path.ToLower();

        AsyncResourcesLoadInfo loader = null;

        //直接读cache
        UnityEngine.Object obj = GetCache(path);
        if (obj != null)
        {
            loader = allocLoader();
            loader.m_path = path;
            loader.m_state = LoadState.e_loaded;
            loader.m_loadPriority = priority;
            loader.m_assetType = typeof(T);
            loader.asset = obj;
            loader.m_refCount = 1;
            return loader;
        }

        //读取处理队列
        loader = GetLoadingLoadInfo(path) as AsyncResourcesLoadInfo;
        if (loader != null)
            return loader;

        //创建一个loader，并放入等待队列insertWait
        loader = allocLoader();
        loader.m_path = path;
        loader.m_state = LoadState.e_waiting;
        loader.m_loadPriority = priority;
        loader.m_assetType = typeof(T);
        loader.m_refCount = 1;

        insertWait(loader);
        _queryProcessingMap.Add(path, loader);
        return loader;
    }
	/// <summary>
	/// 卸载
	/// </summary>
	/// <param name="obj"></param>
	override public void UnloadResources(UnityEngine.Object obj)
	{
        if (m_ObjToPath.ContainsKey(obj))
        {
            m_cacheData.Remove(m_ObjToPath[obj]);
            m_ObjToPath.Remove(obj);
        }

		#if UNITY_EDITOR
		Resources.UnloadAsset(obj);
		#else
		UnityEngine.Object.Destroy(obj);
		#endif
	}

    private AsyncResourcesLoadInfo allocLoader()
    {
        AsyncResourcesLoadInfo loader = s_pool.alloc() as AsyncResourcesLoadInfo;
        if (loader == null)
            loader = new AsyncResourcesLoadInfo();
        return loader;
    }

    /// <summary>
    /// 释放所有未使用的资源
    /// </summary>
    public override void ReleaseCache()
    {
        m_cacheData.Clear();
        m_ObjToPath.Clear();
        Resources.UnloadUnusedAssets();
    }
}

/*
 * Loads assets from asset bundles through an AssetBundleLoader, on top of the queue and cache in
 * ResLoaderBase. Each path is lowercased and turned into a bundle path under assets/resources with
 * its extension kept. Synchronous loads are cached at once; asynchronous ones go through the wait
 * queue and are cached by addToCache when done. Two maps record which bundle paths came from which
 * kind of load, so UnloadResources and ReleaseCache can release each through the matching loader
 * call.
 */
using System;
using System.Collections.Generic;
using Game3DAbout;
using UnityEngine;
using AssetBundleSystem;
class ABResourcesLoader : ResLoaderBase
{
    /// <summary>
    /// Set by ResourcesManager.Init before any load; every load and unload goes through it.
    /// </summary>
    public AssetBundleLoader m_abLoader;

    /// <summary>
    /// Maps a bundle path to its packed file name for asynchronous requests. It is filled when a
    /// request is queued, not when it finishes.
    /// </summary>
    private Dictionary<string, string> m_asyncPathToFileInPck = new Dictionary<string, string>();
    private Dictionary<string,string> m_PathToFileInPck = new Dictionary<string,string>();

    public ABResourcesLoader()
    {
    }

    /// <summary>
    /// 加载filePath路径的资源
    /// note：filePath中不应该有扩展名，比如Assets/xxx.png，正确的写法应该是 Assets/xxx
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <param name="path"></param>
    /// <returns></returns>
    override public T LoadResources<T>(string path, string ext)
    {
        // The lowercased path without extension is both the cache key and the in-progress key. An
        // asset still queued for asynchronous loading yields null here instead of a second,
        // synchronous load.
        string p = path.ToLower();

        UnityEngine.Object obj = null;
        if (m_cacheData.TryGetValue(p, out obj))
            return obj as T;
        if (_queryProcessingMap.ContainsKey(p))
            return null;

        // Example: path "UI/My Icon" with ext ".png" gives p "ui/my icon", fileInPck
        // "ui/my_icon.png.unity3d" and realPath "assets/resources/ui/my icon.png".
        string fileInPck = string.Format("{0}{1}.unity3d",p,ext);
		fileInPck = fileInPck.Replace(' ', '_');
        string assetName = ECUnityHelper.SplitFileName(path, true);
        string realPath = string.Format("assets/resources/{0}{1}", p, ext);

        T asset = (T)m_abLoader.LoadAssetObject<T>(realPath).obj;
        if (asset != null)
        {
            // The three maps are filled together, and UnloadResources and ReleaseCache rely on
            // that to find the bundle path of a cached object.
            m_cacheData.Add(p, asset);
            m_ObjToPath.Add(asset, realPath);
            m_PathToFileInPck.Add(realPath,fileInPck);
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
    override public AsyncLoadInfo AsyncLoadResources<T>(string path,string ext, LoadPriority priority)
    {
        string p = path.ToLower();
        string fileInPck = string.Format("{0}{1}.unity3d", p,ext);
        fileInPck = fileInPck.Replace(' ', '_');
        string assetName = ECUnityHelper.SplitFileName(path, true);
        string realPath = string.Format("assets/resources/{0}{1}", p, ext);

        ASyncABResourcesLoadInfo loader = null;

        //直接读cache
        UnityEngine.Object obj = GetCache(p);
        // A cache hit is returned as an info that is already loaded and holds one reference; it
        // never enters the wait queue.
        if (obj != null)
        {
            loader = allocLoader();
            loader.m_path = p;
            loader.m_fileInPck = fileInPck;
            loader.m_assetName = assetName;
            loader.m_realPath = realPath;
            loader.m_state = LoadState.e_loaded;
            loader.m_loadPriority = priority;
            loader.m_assetType = typeof(T);
            loader.asset = obj;
            loader.loader = m_abLoader;
            loader.m_refCount = 1;
            return loader;
        }

        //读取处理队列
        loader = GetLoadingLoadInfo(p) as ASyncABResourcesLoadInfo;
        if (loader != null)
            return loader;

        //创建一个loader，并放入等待队列insertWait
        loader = allocLoader();
        loader.m_path = p;
        loader.m_fileInPck = fileInPck;
        loader.m_assetName = assetName;
        loader.m_realPath = realPath;
        loader.m_state = LoadState.e_waiting;
        loader.m_loadPriority = priority;
        loader.loader = m_abLoader;
        loader.m_assetType = typeof(T);
        loader.m_refCount = 1;

        insertWait(loader);
        _queryProcessingMap.Add(p, loader);
        m_asyncPathToFileInPck.Add(loader.m_realPath, fileInPck);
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
            string path = m_ObjToPath[obj];
            if (m_asyncPathToFileInPck.ContainsKey(path))
            {
                m_abLoader.UnloadAssetObjectAsync(path, obj);
                m_asyncPathToFileInPck.Remove(path);
            }
            if (m_PathToFileInPck.ContainsKey(path))
            {
                m_abLoader.UnloadAssetObject(path, obj);
                m_PathToFileInPck.Remove(path);
            }
            // The cache is keyed by the short path, not realPath, so the entry is found by
            // scanning values. The break leaves right after Remove, because going on enumerating a
            // modified Dictionary throws.
            foreach (var pair in m_cacheData)
            {
                if (pair.Value == obj)
                {
                    m_cacheData.Remove(pair.Key);
                    break;
                }
            }
            m_ObjToPath.Remove(obj);
        }
    }
    private ASyncABResourcesLoadInfo allocLoader()
    {
        ASyncABResourcesLoadInfo loader = s_pool.alloc() as ASyncABResourcesLoadInfo;
        if (loader == null)
            loader = new ASyncABResourcesLoadInfo();
        return loader;
    }
    /// <summary>
    /// 释放所有未使用的资源
    /// </summary>
    public override void ReleaseCache()
    {
        foreach (var pair in m_cacheData)
        {
            var o = pair.Value;
            // Every cached object has an m_ObjToPath entry, since both maps are filled together;
            // otherwise the indexer would throw.
            var key = m_ObjToPath[o];
            if (m_asyncPathToFileInPck.ContainsKey(key))
            {
                m_abLoader.UnloadAssetObjectAsync(key,o);
                m_asyncPathToFileInPck.Remove(key);
            }
            else if(m_PathToFileInPck.ContainsKey(key))
            {
                m_abLoader.UnloadAssetObject(key, o);
                m_PathToFileInPck.Remove(key);
            }
        }
        m_cacheData.Clear();
        m_ObjToPath.Clear();
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Unlike the base version, this maps the object to realPath, which is the key the unload paths
    /// look up in the two file maps.
    /// </summary>
    protected override void addToCache(AsyncLoadInfo loadinfo)
    {
        ASyncABResourcesLoadInfo abLoadInfo = loadinfo as ASyncABResourcesLoadInfo;
        m_cacheData.Add(loadinfo.m_path, loadinfo.asset);
        m_ObjToPath.Add(abLoadInfo.asset, abLoadInfo.m_realPath);
    }
}

/*
 * Forwards load, cache and unload calls to one loader chosen at Init: the asset bundle loader when
 * useABResources is set, the Resources folder otherwise. The instance is created lazily, on first
 * access to Instance.
 */
using System;
using Game3DAbout;
using UnityEngine;

public class ResourcesManager
{
    private static ResourcesManager _instance = null;
    private ResLoaderBase m_resLoader = null;

    /// <summary>
    /// Read by Init and by SceneLoader_LoadLevel. It must be set before Init, because changing it
    /// later does not swap the loader.
    /// </summary>
    public bool useABResources = false;

    private ResourcesManager()
    {
    }
    public static ResourcesManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new ResourcesManager();
            }
            return _instance;
        }
    }
    /// <summary>
    /// Must run before any other call, since every method dereferences m_resLoader.
    /// </summary>
    public void Init()
    {
        if (useABResources)
        {
            ABResourcesLoader l = new ABResourcesLoader();
            l.m_abLoader = CGame.Instance.abLoader;
            m_resLoader = l;
        }
        else
            m_resLoader = new ResourcesLoader();
    }
    /// <summary>
    /// 加载文件转换成GameObject
    /// </summary>
    /// <param name="path"></param>
    public GameObject LoadGameObject(string path)
    {
        // Only the asset bundle loader uses the extension, which it puts into the bundle path;
        // ResourcesLoader ignores it.
        return m_resLoader.LoadResources<GameObject>(path,".prefab");
    }
    /// <summary>
    /// 加载UI Texture
    /// </summary>
    /// <param name="path"></param>
    /// <returns></returns>
    public UnityEngine.Texture LoadUITexture(string path)
    {
        return m_resLoader.LoadResources<UnityEngine.Texture>(path, ".png");
    }
    /// <summary>
    /// 加载文件转换成GameObject
    /// </summary>
    /// <param name="path"></param>
    public AsyncLoadInfo AsyncLoadGameObject(string path, LoadPriority priority)
    {
        return m_resLoader.AsyncLoadResources<GameObject>(path,".prefab", priority);
    }

    /// <summary>
    /// 加载资源
    /// </summary>
    /// <param name="path"></param>
    /// <param name="ext">拓展名，用于AB加载模式,正好解决了resources里同名文件问题</param>
    /// <returns></returns>
    public T LoadResource<T>(string path,string ext)where T:UnityEngine.Object
    {
        return m_resLoader.LoadResources<T>(path, ext);
    }

    public AsyncLoadInfo AsyncLoadResource<T>(string path, string ext, LoadPriority priority)where T:UnityEngine.Object
    {
        return m_resLoader.AsyncLoadResources<T>(path, ext, priority);
    }

    public void OnUpdate()
    {
        m_resLoader.OnUpdate();
    }

    public void ReleaseCache()
    {
        m_resLoader.ReleaseCache();
    }
    /// <summary>
    /// Drops one reference from an info returned by an asynchronous load; call it once for each
    /// info received.
    /// </summary>
    public void RecycleLoader(AsyncLoadInfo l)
    {
        m_resLoader.recycleLoader(l);
    }
    public void UnLoadResource(UnityEngine.Object obj)
    {
        m_resLoader.UnloadResources(obj);
    }
    public UnityEngine.Object GetCache(string path)
    {
        return m_resLoader.GetCache(path);
    }
    /// <summary>
    /// Sets m_maxLoadingCnt, the limit on how many queued asynchronous loads run at once.
    /// </summary>
    public void SetMaxSyncLoadingCnt(int count)
    {
        m_resLoader.m_maxLoadingCnt = count;
    }
}

using UnityEngine;
using System;

//使用者不需要知道具体加载类型,统一生成
public abstract class AsyncLoadInfo : INoKeyPoolObj
{
    public LoadPriority m_loadPriority;
    public string m_path = null;
    public LoadState m_state = LoadState.e_invalid;
    public int nCustomData = -1;
    /// <summary>
    /// 计数对象是否已经被外部引用。<strong>如果为0则cache中额外调用Recycle</strong>
    /// </summary>
    public int m_refCount = 0;
    /// <summary>
    /// 资源回收标记确认资源由cache回收,调用者不要回收
    /// </summary>
    public bool recycleFlag = false;
    /// <summary>
    /// This resets nCustomData to 0, while a fresh object starts at -1.
    /// </summary>
    public virtual void reset()
    {
        recycleFlag = false;
        m_state = LoadState.e_invalid;
        nCustomData = 0;
        m_refCount = 0;
        m_path = null;
    }
    public abstract bool DoLoad();
    public abstract bool OnUpdate();
    public abstract void destory();
    public abstract UnityEngine.Object asset { get; set; }
}
public class AsyncResourcesLoadInfo : AsyncLoadInfo, INoKeyPoolObj
{
    public System.Type m_assetType;
    UnityEngine.Object m_asset;
    ResourceRequest m_request;
    bool m_innerTried;
    public override UnityEngine.Object asset
    {
        get { return m_asset; }
        set { m_asset = value; }
    }
    /// <summary>
    /// Falls back to an "inner/" prefix if no request is returned; OnUpdate does the same when the
    /// request finds no asset. Always returns true; the outcome is carried in m_state.
    /// </summary>
    public override bool DoLoad()
    {
        m_request = Resources.LoadAsync(m_path, m_assetType);
        if (m_request == null)
        {
            string newPath = string.Format("inner/{0}",m_path);
            m_request = Resources.LoadAsync(newPath, m_assetType);
        }
        m_state = (m_request != null ? LoadState.e_loading : LoadState.e_invalid);
        return true;
    }
    /// <summary>
    /// Returns true once finished, or when the load is not in progress. An asset missing under both
    /// paths ends as e_invalid.
    /// </summary>
    public override bool OnUpdate()
    {
        if (m_state == LoadState.e_loading)
        {
            if (m_request.isDone)
            {
                m_asset = m_request.asset;
                if (m_asset == null && !m_innerTried)
                {
                    m_innerTried = true;
                    m_request = Resources.LoadAsync(string.Format("inner/{0}", m_path), m_assetType);
                    return false;
                }
                m_state = (m_asset != null ? LoadState.e_loaded : LoadState.e_invalid);
                return true;
            }
            return false;
        }
        return true;
    }

    public override void reset()
    {
        m_asset = null;
        m_request = null;
        m_innerTried = false;
        m_assetType = null;
        base.reset();
    }

    public override void destory()
    {
        this.reset();
    }
}

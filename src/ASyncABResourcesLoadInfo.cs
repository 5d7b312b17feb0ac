/*
 * Tracks one asynchronous asset bundle load. DoLoad starts the request, OnUpdate is polled until
 * the request finishes, and reset clears every reference so that a pooled instance can be reused.
 */
using System;
using UnityEngine;
public class ASyncABResourcesLoadInfo : AsyncLoadInfo,INoKeyPoolObj
{
    public string                       m_fileInPck;
    public string                       m_assetName;
    public string                       m_realPath;
    private UnityEngine.Object          m_asset;
    public Type                         m_assetType;
    public AssetBundleSystem.LoadAssetObjAsyncRequest m_result;
    public AssetBundleSystem.AssetBundleLoader  loader;
    public ASyncABResourcesLoadInfo()
    {

    }
    public override UnityEngine.Object asset
    {
        get { return m_asset; }
        set { m_asset = value; }
    }

    public override bool DoLoad()
    {
        // This always reports a started load; a request that yields no object is marked failed
        // later, in OnUpdate.
        m_result = loader.LoadAssetObjectAsync(m_realPath, m_assetType);
        m_state = LoadState.e_loading;
        return true;
    }

    public override bool OnUpdate()
    {
        if (m_state == LoadState.e_loading)
        {
            if (m_result.isDone)
            {
                m_asset = m_result.obj;
                // Returning true tells the base loader the info is finished, whether it loaded or
                // failed; false keeps it in the loading list.
                m_state = (m_asset == null) ? LoadState.e_loadFailed : LoadState.e_loaded;
                return true;
            }
            else
                return false;
        }
        return true;
    }

    public override void reset()
    {
        m_asset = null;
        m_result = null;
        m_assetType = null;
        m_fileInPck = null;
        m_assetName = null;
        m_realPath = null;
        loader = null;
        base.reset();
    }

    public override void destory()
    {
        reset();
    }
}

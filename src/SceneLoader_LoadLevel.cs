/*
 * Loads one scene at a time, either synchronously or through a coroutine; in asset bundle mode the
 * coroutine loads the scene's bundle first. Asynchronous loads stop short of activation: the
 * callback runs once the scene is ready, and AllowSceneActive must be called afterward to switch
 * to it.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SceneLoader_LoadLevel
{
    public delegate void LoadSceneCompleted();

    AsyncOperation m_op;
    private LoadState    _state = LoadState.e_invalid;
    public string m_sceneName;
    public LoadSceneCompleted m_cb;
    public LoadState state
    {
        get { return _state; }
        set { _state = value; }
    }

    public void reset()
    {
        _state = LoadState.e_invalid;
        m_op = null;
        m_cb = null;
    }

    public bool LoadScene(string sceneName,LoadSceneMode mode = LoadSceneMode.Single)
    {
        // A call made while a load is in progress is ignored.
        if (_state == LoadState.e_loading)
            return false;

        reset();
        _state = LoadState.e_loading;

        m_sceneName = sceneName;
		UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, mode);
		_state = LoadState.e_loaded;
        return true;
    }

    public void AsyncLoadScene(string sceneName, LoadSceneCompleted cb, LoadSceneMode mode = LoadSceneMode.Single)
    {
        if (_state == LoadState.e_loading)
            return;

        reset();
        _state = LoadState.e_loading;
        m_cb = cb;

        // The coroutine runs on GameEngine's Ep object, with this instance passed in for its state
        // and callback.
        if (ResourcesManager.Instance.useABResources)
            GameEngine.Instance.Ep.StartCoroutine(LoadSceneAsyncFromAB(sceneName, mode, this));
        else
            GameEngine.Instance.Ep.StartCoroutine(LoadSceneAsync(sceneName, mode, this));
    }
    /// <summary>
    /// 异步加载
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="mode"></param>
    /// <param name="sl"></param>
    /// <returns></returns>
    IEnumerator LoadSceneAsync(string sceneName, LoadSceneMode mode,SceneLoader_LoadLevel sl)
    {
        sl.m_op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);
        // With activation held back, Unity stops the reported progress at 0.9, so this loop waits
        // for that point instead of for isDone.
        sl.m_op.allowSceneActivation = false;

        while (sl.m_op.progress < 0.9f)
        {
            yield return null;
        }

        sl._state = LoadState.e_loaded;
        if (sl.m_cb != null)
            sl.m_cb();
    }
    /// <summary>
    /// ab load
    /// </summary>
    /// <param name="sceneName"></param>
    /// <param name="mode"></param>
    /// <param name="sl"></param>
    /// <returns></returns>
    IEnumerator LoadSceneAsyncFromAB(string sceneName, LoadSceneMode mode, SceneLoader_LoadLevel sl)
    {
        // Example: scene "forest" maps to the bundle path "assets/art/Scene/map/forest.unity".
        string realPath = string.Format("assets/art/Scene/map/{0}.unity", sceneName);
        var r = CGame.Instance.abLoader.LoadSceneAssetBundleAsync(realPath);
        while (!r.isDone)
            yield return null;

		sl.m_op = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);
        sl.m_op.allowSceneActivation = false;
        while (sl.m_op.progress < 0.9f)
        {
            yield return null;
        }

        // The bundle request is released after the scene data has loaded but before activation.
        CGame.Instance.abLoader.UnloadSceneAssetBundleAsync(realPath);

        sl._state = LoadState.e_loaded;
        if (sl.m_cb != null)
            sl.m_cb();
    }

    /// <summary>
    /// 允许场景激活
    /// </summary>
    public void AllowSceneActive()
    {
        // m_op exists only after an asynchronous load has started; after LoadScene or reset it is
        // null.
        m_op.allowSceneActivation = true;
    }
}

/*
 * Singleton that switches scenes asynchronously and notifies Lua once the new scene is usable.
 * LoadScene dispatches e_LoadScene, keeps the Lua callback and starts a single-mode load whose
 * completion activates the scene through AllowActive. OnSceneChanged, subscribed by Init, starts a
 * coroutine that, except on worldmap01, waits for the main player to be ready and aims both
 * cameras and the audio listener at it, then calls the Lua callback once. ClearScene releases
 * pools and caches and forces a collection.
 */
using UnityEngine;
using System.Collections;
using LuaInterface;
using UnityEngine.SceneManagement;
using Game3DAbout;

public class GameSceneManager
{
    public string m_currentSceneName = string.Empty;
    private SceneLoader_LoadLevel m_nextScene = new SceneLoader_LoadLevel();
    private LuaFunction _tellLuaSceneLoad;
    private static GameSceneManager _instance = null;
    private string toSceneName = string.Empty;// 要跳转的地图
    private GameSceneManager() { }
    public static GameSceneManager instance
    {
        get
        {
            if (_instance == null)
			{
				_instance = new GameSceneManager();
			}
			return _instance;
        }
    }
    public void Init()
    {
        // Call this once: every call adds another subscription, and OnSceneChanged would then run
        // once per subscription.
        SceneManager.activeSceneChanged += OnSceneChanged;		
    }
    private void AllowActive()
    {
        if( m_nextScene.state == LoadState.e_loaded )
        {
            m_nextScene.AllowSceneActive();
        }
    }
    public void LoadScene(string name, LuaFunction cb)
    {
        GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadScene);
        // A later LoadScene overwrites this field, so only the latest callback is called.
        _tellLuaSceneLoad = cb;
        m_nextScene.AsyncLoadScene(name, new SceneLoader_LoadLevel.LoadSceneCompleted(AllowActive), LoadSceneMode.Single);
    }
    private void OnSceneChanged(Scene previousScene, Scene newScene)
    {
        toSceneName = newScene.name;      
        GameEngine.Instance.Ep.StartCoroutine(BeforeEnterSceneUpdate());
    }
    public void ClearScene()
    {
		AudioManager.Instance.SetListener(AudioManager.Instance.gameObject);
        MainPlayerController.Instance.SetMainPlayer(null);
        C3DObjectManager.Instance.ClearAll();
        GameEngine.Instance.GfxMgr.ClearAll();
        AudioManager.Instance.Release();
		Singleton<ObjPoolGCHolder>.instance.GC();
		RenderEffectSystem.materialPool.ReleaseCache();
		GameObjectPool.Instance.ReleaseAll();
        C3DGameAssist.ClearCacheCombineData();
		ResourcesManager.Instance.ReleaseCache();
		System.GC.Collect();
    }
    private IEnumerator BeforeEnterSceneUpdate()
    {
        if (toSceneName != "worldmap01")
        {
            C3DCharacter player = MainPlayerController.Instance.GetChar();
            if (player == null)
            {
                // With no main player the coroutine ends here, and the callback stays stored for a
                // later scene change.
                yield break;
            }
            GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadSceneFinished);
            while (!player.isReady)
            {
                yield return null;
            }
            player.gameObject.tag = "Player";
            CMainCamera.instance.LookAtImmediate(player.gameObject);
            CMiniMapCamera.instance.LookAtImmediate(player.gameObject);
            AudioManager.Instance.SetListener(player.gameObject);
            yield return null;
        }
        if (_tellLuaSceneLoad != null)
        {
            _tellLuaSceneLoad.Call();
            // Disposed and cleared so the Lua callback runs only once.
            _tellLuaSceneLoad.Dispose();
            _tellLuaSceneLoad = null;
        }
    }
}

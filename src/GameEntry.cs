using System;
using System.Collections;
using UnityEngine;
using LuaInterface;
using Utility;
using LANRAREL;

public class GameEntry : MonoBehaviour
{
    public static GameEntry Instance;
    public bool isAllocConsole = false;
    public bool DebugDraw = false;
    public bool UseResourceUIPath = false;
    public bool NoProgramUpdate = false;
    public bool NoDataUpdate = false;
    public bool UnpackedDataOk = false;
    public string OuterDataParentFullPath;
    public bool DisableNetwork = false;
    public bool AutoQuality = false;
    public bool PrintDebugInfo = false;
    public bool PrintMonoHeapInfo = false;
    public bool isDataPoolReadFromDpc = false;
    public bool useABResources = false;
    public bool Android_LogMemoryInfo = false;
    public int Android_Low_systemMemorySize = 2000;
    public int Android_Low_graphicsMemorySize = 300;
    public int Android_Low_AvailMemory = 400;
    public int Battle_Low_FPS = 15;
    public bool IsLowFPS_Device = false;
    
    [NonSerialized]
    public string streamingAssetsPath;
    
    [NonSerialized]
    public string resBase;

    //NativeNet客户端回调相关
    private int isPlayerKickout = 0;
    private int isPlayerConnected = 0;
    private int isPlayerConnecting = 0;
    private int isPlayerOutDate = 0;
    private int isPlayerTimeOutClear = 0;
    private bool isPlayerReload = false;
    private int isServerMaintaining = 0;
    private string serverMaintainingString = string.Empty;
    private LuaFunction _ServerFunc;
    private LuaFunction _ServerKickout;
    private LuaFunction _ServerReload;
    
    enum e_InitStep
    {
        First,
        Engine,
        Update,
        Game,
    }

    e_InitStep m_eInitStep = e_InitStep.First;
    float m_fDeltaTime = 0.0f;
    
    private ObbPathUtility _obbPathUtility = new ObbPathUtility();
    
    private void Awake()
    {
        GameEntry.Instance = this;
        GameObject.DontDestroyOnLoad(this);
        streamingAssetsPath = Application.streamingAssetsPath;

        _obbPathUtility.Start();

#if UNITY_ANDROID && !UNITY_EDITOR
        long availMemory = CNative.GetAvailMemory();
        if (availMemory > 0)
        {
            UnityEngine.Debug.Log(string.Format("Android App Heap AvailMemory:{0} B", availMemory));

            if (availMemory / 1024 / 1024 < Android_Low_AvailMemory)
            {
                UnityEngine.Debug.LogError("Warning:Low AvailMemory Device!");
                UnityEngine.Debug.LogError(string.Format("AvailMemory:{0} MB", availMemory / 1024 / 1024));
            }
        }
#endif
        GameEngine.Instance.DataMgr.UnpackedDataOk = UnpackedDataOk;
        if (!string.IsNullOrEmpty(OuterDataParentFullPath))
        {
            GameEngine.Instance.DataMgr.OuterDataParentFullPath = OuterDataParentFullPath;
        }

        if (( Application.platform == RuntimePlatform.WindowsEditor ) ||
            (Application.platform == RuntimePlatform.OSXEditor) ||
            (Application.platform == RuntimePlatform.LinuxEditor))
        {
            DataPoolMgr.Instance.isReadDPC= isDataPoolReadFromDpc;
        }
        else
        {
            DataPoolMgr.Instance.isReadDPC = false;
        }
        ResourcesManager.Instance.useABResources = useABResources;

        StartCoroutine( co_Init() );

        //EntryPoint优化
        EntryPointCache.LastResumeTime = (EntryPointCache.LastUpdateTime = Environment.TickCount / 1000.0) - 10;
    }

    void Start()
    {
        BuglyAgent.EnableExceptionHandler();
        CFps.Start();
    }

    void Update()
    {
        CFps.Update();
        UpdateEntryPointCache();

        _obbPathUtility.Update();

#if UNITY_ANDROID && !UNITY_EDITOR
		if(Android_LogMemoryInfo)
		{
			CNative.LogAndroidMemoryDebugInfo(Android_LogMemoryInfo,(Time.frameCount % 60==0) ); //每60帧做一次本地native代码的详细计算
		}
#endif

        m_fDeltaTime = Time.deltaTime;
        if (m_eInitStep >= e_InitStep.Engine)
        {
            GameEngine.Instance.BeginTick( m_fDeltaTime );
        }
        if (m_eInitStep >= e_InitStep.Game)
        {
            CGame.Instance.Tick(m_fDeltaTime);
        }
        if (m_eInitStep >= e_InitStep.Engine)
        {
            GameEngine.Instance.EndTick( m_fDeltaTime );
        }
    }
    
    void FixedUpdate()
    {
	    if ( m_eInitStep >= e_InitStep.Game )
	    {
		    CGame.Instance.FixedTick( Time.deltaTime );
            //回调通知，对网络客户端的状态回调通知
            UpdatePlayerStatus();
	    }
    }

    void LateUpdate()
    {
        if (m_eInitStep >= e_InitStep.Engine)
        {
            GameEngine.Instance.BeginLateTick(m_fDeltaTime);
        }
        if (m_eInitStep >= e_InitStep.Game)
        {
            CGame.Instance.LateTick(m_fDeltaTime);
        }
        if (m_eInitStep >= e_InitStep.Engine)
        {
            GameEngine.Instance.EndLateTick(m_fDeltaTime);
        }
    }

    void OnDestroy()
    {
    }

    private void PlayLogoMovie()
    {
        string path = "movie/logo.mp4";
        Handheld.PlayFullScreenMovie(path, Color.black, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFill);
    }

    IEnumerator co_Init()
    {
        Debug.Log(" in co Init");
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        // 初始化引擎
        IEnumerator _initEp = GameEngine.Instance.Init(this).GetEnumerator();
        while (_initEp.MoveNext())
        {
            yield return _initEp.Current;
        }
        m_eInitStep = e_InitStep.Engine;
        
        SGScreenConfig.init();
        // 检查游戏更新
        GameUpdateManager.instance.noResourceUpdate = (PlatformConfig.GetConfig("no_resource_update") != null || NoDataUpdate);
        GameUpdateManager.instance.noProgramUpdate = (PlatformConfig.GetConfig("no_program_update") != null || NoProgramUpdate);
        IEnumerator _updateGameEp = GameUpdateManager.instance.UpdateCoroutine().GetEnumerator();
        while (_updateGameEp.MoveNext())
        {
            yield return _updateGameEp.Current;
        }
        
        m_eInitStep = e_InitStep.Update;
        // 初始化游戏
        CGame.Instance.Init();
        m_eInitStep = e_InitStep.Game;
        
        GameSceneManager.instance.Init();
        // 初始化动画集
        if (GameEngine.Instance.Anim_SetMgr.Init())
        {
            GameEngine.Instance.Anim_SetMgr.Convert2StaticData();
        }

        GameEngine.Instance.CreateMainCamera();

        MonoHeap.PrintMonoHeapInfo("InitFinish");

        resBase = ResourceUpdate.LoadResBaseVersion().ToString();
    }

    void OnApplicationQuit()
    {
        // 释放补丁模块
        CPatcher.instance.Release();
        // 释放游戏
        if (m_eInitStep >= e_InitStep.Game)
        {
            LuaClient.Instance.Release();
            CGame.Instance.Release();
        }
        // 释放引擎
        if (m_eInitStep >= e_InitStep.Engine)
        {
            GameEngine.Instance.Release();
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        Debug.Log(string.Format("****** game pause state: {0}", pauseStatus) );
        LANRAREL.Connection.GetInstance().Pause(pauseStatus);
        GameEngine.Instance.OnApplicationPause(pauseStatus);
    }

    void OnApplicationFocus(bool focusStatus)
    {
    }

    public void KickoutPlayer(int reason)
    {
        isPlayerKickout = reason;
    }

    public void ReloadScene()
    {
        isPlayerReload = true;
    }

    public void ConnectServer(int reason)
    {
        if (reason == 1)
        {
            isPlayerConnected = reason;
        }
        else if (reason == 2)
        {
            isPlayerConnecting = reason;
        }
        else if (reason == 3)
        {
            isPlayerOutDate = reason;
        }
        else if(reason == 4)
        {
            isPlayerTimeOutClear = reason;
        }
    }

    public void MaintainServer(int reason,string str)
    {
        isServerMaintaining = reason;
        serverMaintainingString = str;
    }

    private void UpdatePlayerStatus()
    {
        if (isPlayerKickout != 0)
        {
            int _status = isPlayerKickout;
            isPlayerKickout = 0;
            Debug.Log("NET_KICKOUT");
            if (_ServerKickout == null)
            {
                _ServerKickout = LuaClient.Instance.Lua.GetFunction("NetworkCmdEventMgr.ServerKickOut", true);
            }
            _ServerKickout.Call<int>(_status);
        }

        if (isPlayerConnected != 0)
        {
            int _status = isPlayerConnected;
            isPlayerConnected = 0;
            Debug.Log("NET_SERVER_CONNECTED");
            if (_ServerFunc == null)
            {
                _ServerFunc = LuaClient.Instance.Lua.GetFunction("NetworkCmdEventMgr.ServerFunc", true);
            }
            _ServerFunc.Call<int>(_status);
        }

        if (isPlayerConnecting != 0)
        {
            int _status = isPlayerConnecting;
            isPlayerConnecting = 0;
            Debug.Log("NET_SERVER_CONNECTING");
            if (_ServerFunc == null)
            {
                _ServerFunc = LuaClient.Instance.Lua.GetFunction("NetworkCmdEventMgr.ServerFunc", true);
            }
            _ServerFunc.Call<int>(_status);
        }

        if (isPlayerOutDate != 0)
        {
            isPlayerOutDate = 0;
            Debug.Log("NET_SERVER_CLIENT_OUTDATE");
        }

        if (isPlayerTimeOutClear != 0)
        {
            int _status = isPlayerTimeOutClear;
            isPlayerTimeOutClear = 0;
            Debug.Log("NET_SERVER_CLIENT_TIMEOUT_CLEAR");
            if (_ServerFunc == null)
            {
                _ServerFunc = LuaClient.Instance.Lua.GetFunction("NetworkCmdEventMgr.ServerFunc", true);
            }
            _ServerFunc.Call<int>(_status);
        }

        if (isServerMaintaining != 0)
        {
           isServerMaintaining = 0;
           Debug.Log("NET_SERVER_MAINTAINING");
        }

        if (isPlayerReload)
        {
            isPlayerReload = false;
            Debug.Log("NET_SERVER_RELOAD");
            if (_ServerReload == null)
            {
                _ServerReload = LuaClient.Instance.Lua.GetFunction("NetworkCmdEventMgr.Reload", true);
            }
            _ServerReload.Call();
        }
    }
    
    private void UpdateEntryPointCache()
    {
        double currTime = Environment.TickCount / 1000.0;
        double interval = currTime - EntryPointCache.LastUpdateTime;
        bool IsJustResumed = interval > 4;
        if (IsJustResumed)
        {
            UnityEngine.Debug.Log("EntryPoint just resumed after " + (int)interval + " s");
            EntryPointCache.LastResumeTime = currTime;
        }
        EntryPointCache.LastUpdateTime = currTime;
    }
    public int GetAndroidNetWorkStyle()
    {
		#if UNITY_ANDROID && !UNITY_EDITOR
						AndroidJavaObject currentActivity = PRIBERENPlatformManager.clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
					    return currentActivity.CallStatic<int>("GetNetWorkState");
		#endif
        return 0;
    }

    void OnReceiveAndroidMemoryWarning()
    {
        Debug.Log("Android:Receive Memory Warning");
        System.GC.Collect();
        Resources.UnloadUnusedAssets();
    }
}

public static class EntryPointCache
{
    static double m_lastResumeTime= 0;
    static double m_lastUpdateTime= 0;
    
    public static double LastUpdateTime
    {
        get {return m_lastUpdateTime;}
        set {m_lastUpdateTime = value;}
    }
    public static double LastResumeTime
    {
        get {return m_lastResumeTime;}
        set {m_lastResumeTime = value;}
    }

    public static bool IsJustResumed()
    {
        double currTime = System.Environment.TickCount / 1000.0;
        return (currTime - m_lastResumeTime < 4) || (currTime - m_lastUpdateTime > 4);
    }
}

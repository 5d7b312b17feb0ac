/*
 * Runs the game-side lifecycle through one eagerly created instance. Init opens the packed data
 * archives, sets up the asset-bundle loader, then initializes expansion packs, resources, servers,
 * shaders, the data pool, the Lua client and the 3D object manager. The per-frame ticks pass the
 * delta to the session, the object manager and the Lua client in fixed orders. Release clears game
 * caches before closing the archives that Init opened, and two helpers read and write loose UTF-8
 * files under the outer data directory.
 */
using System;
using System.IO;
using Wednesday;
using LuaInterface;
using Game3DAbout;
using UnityEngine;
using Utility;

public class CGame
{
    protected LuaClient luaClient;
    /// <summary>
    /// Built while CGame's static instance is being constructed, so GameEngine.Instance and its Ep
    /// must already be usable the first time CGame is touched.
    /// </summary>
    public AssetBundleSystem.AssetBundleLoader abLoader = new AssetBundleSystem.AssetBundleLoader(GameEngine.Instance.Ep, AssetBundleSystem.AssetBundleUnloadMode.Early);
    public ExpansionPackManager ExpansionPackMgr = new ExpansionPackManager();
    public ServerManager serverMgr = new ServerManager();
    public CGameSession GameSession = new CGameSession();

    private CGame()
    {
    }

	/// <summary>
	/// Created eagerly with the type; the private constructor keeps this the only instance.
	/// </summary>
	static CGame instance = new CGame();
    public static CGame Instance
    {
        get
        {
            return instance;
        }
    }

    /// <summary>
    /// Failures in every stage are only logged, later stages still run, and true is returned; when
    /// the packs fail to open, the asset-bundle loader is left uninitialized.
    /// </summary>
    public bool Init()
    {
        if ( !InitAFilePacks() )
        {
            UnityEngine.Debug.Log("Init File Packs Error");
        }
        else
        {
            string inStreamingAssets = GameEngine.Instance.DataMgr.InnerDataFullPath.Replace('\\', '/') + "/package";

            inStreamingAssets = Application.streamingAssetsPath + "/" + GameEngine.Instance.DataMgr.InnerDataPath + "/package";
                

			// Stays empty unless the OBB path utility reports ready, in which case its raw path
			// becomes the third root passed to the loader.
			string obbLocalPath = string.Empty;
			if (ObbPathUtility.isObbPathReady)
			{
				obbLocalPath = ObbPathUtility.RawObbPath;
			}

            abLoader.Init(GameEngine.Instance.DataMgr.OuterDataFullPath.Replace('\\', '/') + "/package", inStreamingAssets,obbLocalPath);
        }

        // 初始化额外数据包管理器
        ExpansionPackMgr.Init();

        ResourcesManager.Instance.Init();

        if (serverMgr.Init())
        {
            serverMgr.UpdateServerList();
        }
        else
        {
            UnityEngine.Debug.Log(string.Format( "Failed to Init Server Mgr" ));
        }

        // 初始化、载入所有的Shader
        LoadShaders();

        GameInit();
        return true;
    }

    /// <summary>
    /// Game logic ticks first, then resource release and waiting async work are processed after
    /// this frame's game logic.
    /// </summary>
    public bool Tick(float deltaTime)
    {
        GameTick(deltaTime);
        // 释放资源
        ResourcesManager.Instance.OnUpdate();
        // 异步流程
        Singleton<AsyncObjectQueue>.instance.UpdateWaitResources();
        return true;
    }

    public bool FixedTick(float deltaTime)
    {
        GameFixedTick(deltaTime);
        return true;
    }
    public bool LateTick(float deltaTime)
    {
        GameLateTick(deltaTime);
        return true;
    }

    /// <summary>
    /// Game-level caches are released first, then the path finder data and all opened file
    /// packages.
    /// </summary>
    public bool Release()
    {
        GameRelease();
        ReleaseAFilePacks();
        return true;
    }

    public void GameEventNotice(GAME_EVENT_TYPE eventType, object obj)
    {
    }


    /// <summary>
    /// Data pool and Lua client failures are logged as errors but do not stop the object manager
    /// from being initialized.
    /// </summary>
    public void GameInit()
    {
        if (!DataPoolMgr.Instance.Init())
        {
            UnityEngine.Debug.LogError("DataPoolMgr Init Error!");
        }
        if (!LuaClient.Instance.Init())
        {
            UnityEngine.Debug.LogError("LuaClient Init Error!");
        }
        C3DObjectManager.Instance.Init();
    }

    public void GameTick(float deltaTime)
    {
        GameSession.Tick(deltaTime);
        C3DObjectManager.Instance.OnUpdate(deltaTime);

        LuaClient.Instance.Tick();
    }
    public void GameLateTick(float deltaTime)
    {
        C3DObjectManager.Instance.OnLateUpdate(deltaTime);
        LuaClient.Instance.LateTick();
    }

    public void GameFixedTick(float deltaTime)
    {
        LuaClient.Instance.FixTick();
        C3DObjectManager.Instance.OnFixedUpdate(deltaTime);
    }
    
    public void GameRelease()
    {
        DataPoolMgr.Instance.Release();
		RenderEffectSystem.materialPool.ReleaseCache();
        GameObjectPool.Instance.ReleaseAll();
        ResourcesManager.Instance.ReleaseCache();
    }

    public void Exit()
    {
        LuaClient.Instance.Release();
        Application.Quit();
    }

    bool ReleaseShaders()
    {
        return true;
    }

    /// <summary>
    /// The holder object is loaded before WarmupAllShaders, which only warms shaders already loaded
    /// at that moment.
    /// </summary>
    void LoadShaders()
    {
        ResourcesManager.Instance.LoadGameObject( "other/ShadersHolder" );
	    Shader.WarmupAllShaders();
    }

    bool InitAFilePacks()
    {
        // Each row pairs an alias with a relative package path; the ten packages are opened in row
        // order.
        string[,] aFilePacks =
        {
            { "configs", "package/configs.pck" },
            { "datapool", "package/datapool.pck" },
            { "gfx", "package/gfx.pck" },
            { "models", "package/models.pck" },
            { "audio", "package/audio.pck" },
            { "other", "package/other.pck" },
            { "shader", "package/shader.pck" },
            { "lua", "package/lua.pck" },
            { "ui", "package/ui.pck" },
            { "scene", "package/scene.pck" },
        };

        AFileWrapper.exp_af_SetAlgorithmID(161);
		AFileWrapper.exp_af_SetUnity3dLZMA(false);

        // Primary packages come from the outer data path; the inner data path is registered as the
        // backup directory for the backup opens below.
        AFileWrapper.exp_af_SetBaseDir(GameEngine.Instance.DataMgr.OuterDataFullPath);
        AFileWrapper.exp_af_SetBackupBaseDir(GameEngine.Instance.DataMgr.InnerDataFullPath);

        AFileWrapper.exp_af_SetKeepFullPath(false);
        int iArrayLength = aFilePacks.GetLength(0);
        for ( int i = 0; i < iArrayLength; ++i )
        {
            AString name = new AString(aFilePacks[i, 1], true );
            AString alias = new AString(aFilePacks[i, 0], true );
            if (! AFileWrapper.exp_af_OpenFilePackage(name.AnsiStr, name.Length, alias.AnsiStr, alias.Length) )
            {
                Debug.Log( string.Format( "Failed to Open Package:{0}", name.ToString() ) );
                // A missing primary package is fatal only when unpacked data is not flagged
                // usable: the version file under the outer path is deleted and false is returned,
                // leaving later packages unopened.
                if (!GameEngine.Instance.DataMgr.UnpackedDataOk)
                {
                    Debug.LogError(string.Format("Failed to open: {0}", name));
                    string verFile = Path.Combine(GameEngine.Instance.DataMgr.OuterDataFullPath, "patcher/config/game_ver.sw");
                    if (File.Exists(verFile))
                        File.Delete(verFile);
                    return false;
                }
            }

            // Backup packages are tried for every entry, even after a failed primary open, and
            // their failures are only logged.
            if ( !AFileWrapper.exp_af_OpenBackupFilePackage(name.AnsiStr, name.Length, alias.AnsiStr, alias.Length) )
            {
                Debug.Log( string.Format( "Failed to Open Backup Package:{0}", name.ToString() ) );
            }
        }

        CGamePathFinder.InitMapDataPool();
        return true;
    }

    void ReleaseAFilePacks()
    {
        CGamePathFinder.Release();
        AFileWrapper.exp_af_CloseAllFilePackages();
    }

    /// <summary>
    /// Returns the bytes after a UTF-8 decode and re-encode, so invalid byte sequences come back as
    /// replacement characters; returns null when the stream cannot be opened, because the exception
    /// is swallowed.
    /// </summary>
    public byte[] LoadSepFile(string file)
    {
        byte[] buf = null;

        string path = Path.Combine( GameEngine.Instance.DataMgr.OuterDataFullPath, file );
        FileStream fs = null;
        try
        {
            fs = new FileStream( path, FileMode.OpenOrCreate, FileAccess.Read );
        }
        catch ( Exception )
        {
        }

        if ( fs != null )
        {
            buf = new byte[fs.Length];
            fs.Read( buf, 0, (int)fs.Length );
            fs.Close();
        }

        // 转成UTF8编码
        if ( buf != null )
        {
            string text = System.Text.Encoding.UTF8.GetString( buf );
            buf = null;
            buf = System.Text.Encoding.UTF8.GetBytes( text );
        }

        return buf;
    }

    /// <summary>
    /// Replaces the file relative to the outer data path with the UTF-8 bytes of str; an open
    /// failure is logged and nothing is written.
    /// </summary>
    public void WriteSepFile( string file, string str )
    {
        string path = Path.Combine( GameEngine.Instance.DataMgr.OuterDataFullPath, file );
        FileStream fs = null;
        try
        {
            // Create makes the file when it is missing and empties it when it exists.
            fs = new FileStream( path, FileMode.Create, FileAccess.Write );
        }
        catch ( Exception e )
        {
            Debug.LogError( string.Format( "Failed to write: {0} {1}", path, e.Message ) );
        }

        if ( fs != null )
        {
            byte[] arr = System.Text.Encoding.UTF8.GetBytes( str );
            fs.Write( arr, 0, arr.Length );
            fs.Close();
        }
    }
}

/*
 * Holds the game's subsystems as one static instance and drives them from a host MonoBehaviour's
 * frame callbacks. Init stores that MonoBehaviour, which CITC needs to start coroutines, and marks
 * the calling thread as the game thread. It then sets up the native runtime, logging, audio,
 * command line, data paths and network, in that order. Each frame, BeginTick polls input, timers
 * and the network; EndTick starts queued cross-thread tasks; EndLateTick updates both cameras, the
 * effects and the timers' late step.
 */
using UnityEngine;
using System.Collections;
using Game3DAbout;

public class GameEngine
{
    /// <summary>
    /// 实例化
    /// </summary>
    public static GameEngine Instance = new GameEngine();

    public CCommandLine CmdLine = new CCommandLine();

    public NetwokManager Network = NetwokManager.Instance;

    public CDataManager DataMgr = new CDataManager();

    public CITC Itc = new CITC();

    public Game3DAbout.CMainCamera mainCamera;

    public Game3DAbout.CMiniMapCamera miniMapCamera;

    public Game3DAbout.GfxManager GfxMgr = Game3DAbout.GfxManager.Instance;

    public AnimSetMgr Anim_SetMgr = AnimSetMgr.Instance;

    public AudioManager AudioMgr;

    public MonoBehaviour Ep;

    public GameEngine()
    {
       
    }   


    /// <summary>
    /// Init is an iterator, so none of its body runs until the caller enumerates the result.
    /// </summary>
    public IEnumerable Init(MonoBehaviour mbEp)
    {
        Ep = mbEp;
        CThread.IsInGameThread(); // the first call takes this thread, the main one, as the game thread
        ANativeRuntime.Init();
        CppLog.SetCppLog();

        AudioManager.Instance.Setup();

        CmdLine.Init();
        DataMgr.InitPaths();
        Network.Init();

        yield break;
    }

    public void CreateMainCamera()
    {
        // Creation is skipped only when both cameras already exist.
        if (mainCamera != null && miniMapCamera != null)
            return;

        GameObject mainCam = GameObject.Instantiate<GameObject>(ResourcesManager.Instance.LoadGameObject("other/MainCamera"));
        // Kept alive across scene loads, so later scenes reuse the same camera objects.
        Object.DontDestroyOnLoad(mainCam);
        this.mainCamera = mainCam.GetComponent<Game3DAbout.CMainCamera>();
        this.mainCamera.Init();

        GameObject miniMapCam = GameObject.Instantiate<GameObject>(ResourcesManager.Instance.LoadGameObject("other/MiniMapCamera"));
        Object.DontDestroyOnLoad(miniMapCam);
        this.miniMapCamera = miniMapCam.GetComponent<Game3DAbout.CMiniMapCamera>();
        this.miniMapCamera.Init();
    }

    public void Release()
    {
        NetwokManager.Instance.Close();
        NetwokManager.Instance.DeInit();
    }

    public void BeginTick(float fDeltaTime)
    {
        Inputer.Instance.OnUpdate();
        CGame_TimerMgr.Instance.Tick(fDeltaTime);
        Network.Tick(fDeltaTime);
    }

    public void EndTick(float fDeltaTime)
    {
        // Tasks queued by other threads during this frame start here, after the rest of the update
        // tick.
        Itc.Tick(fDeltaTime);
    }

    public void BeginLateTick(float fDeltaTime)
    {

    }

    public void EndLateTick(float fDeltaTime)
    {
        if (this.mainCamera != null) 
        {
            this.mainCamera.OnLateUpdate(fDeltaTime);
        }
        
        if (this.miniMapCamera != null)
        {
            this.miniMapCamera.OnLateUpdate(fDeltaTime);
        }

        GfxMgr.OnLateUpdate(fDeltaTime);

		CGame_TimerMgr.Instance.EndLateTick(fDeltaTime);
    }

    public void BeginRender()
    {

    }

    public void EndRender()
    {
    }

    public void OnApplicationPause(bool bPause)
    {
    }

    void InitUtilities()
    {
    }
}

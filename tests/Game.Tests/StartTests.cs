using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using Game3DAbout;
using UnityEngine;
using Utility;
using Xunit;

// The start (issue 6): boot, frame loop, loose files and quit on the started game; the update step and a
// missing pack on folders of their own (StartStepTests).
[Collection(StartedGame.Name)]
public class StartTests
{
    /// <summary>
    /// A timer event whose only effect is the "timer" log line, so J02 can place the timer's firing
    /// within the frame order.
    /// </summary>
    class Mark : TimerEvent
    {
        public override void OnTime() { Debug.Log("timer"); }
    }

    [Fact]
    public void J01_BootStartsEngineGameLuaAndCameras()
    {
        GameEntry entry = StartedGame.Ensure();
        GameEngine engine = GameEngine.Instance;
        // The entry that booted must be the same object the engine keeps as Ep.
        Assert.Same(entry, engine.Ep);
        Assert.All(new[] { "AudioMgr", "BGMPlayer", "AmbPlayer", "UIPlayer" }, n => Assert.NotNull(GameObject.Find(n)));
        // The outer data path is expected under the Persistent folder that was passed to
        // Program.Boot.
        Assert.Equal(Path.Combine(StartedGame.Persistent, "code_outlived1/pc"), engine.DataMgr.OuterDataFullPath);
        DataPoolMgr pools = DataPoolMgr.Instance;
        // Each of the three pools must have a native object behind it; IntPtr.Zero would mean that
        // none was created.
        Assert.All(new[] { pools.ElementDP, pools.VersionDP, pools.GameUIDP }, p => Assert.NotEqual(IntPtr.Zero, p.GetCObj()));
        Assert.NotNull(LuaClient.Instance.Lua.GetTable("NetworkCmdEventMgr"));
        Assert.NotEmpty(engine.Anim_SetMgr.anim_name_Dic);
        Assert.Same(engine.mainCamera, CMainCamera.instance);
        Assert.Same(engine.miniMapCamera, CMiniMapCamera.instance);
        Assert.Equal("1", entry.resBase);
    }

    [Fact]
    public void J02_OneFrameTicksEngineThenGameThenLateAndFixed()
    {
        StartedGame.Ensure();
        LuaClient client = LuaClient.Instance;
        // LuaClient looks the per-frame functions up as it starts: start one whose entry script, read
        // from the outer data first, defines them, then give the game its own Lua back.
        string main = Path.Combine(GameEngine.Instance.DataMgr.OuterDataFullPath, "lua/main.lua");
        Directory.CreateDirectory(Path.GetDirectoryName(main));
        // Each defined function prints its own mark, e.g. "function Tick() print('lua Tick') end",
        // so the log shows when Lua's per-frame calls run.
        File.WriteAllText(main, string.Concat(new[] { "Tick", "LateTick", "FixTick" }.Select(f => "function " + f + "() print('lua " + f + "') end\n")));
        // The game's own state is kept so the finally block can put it back after the test's state
        // is released.
        LuaInterface.LuaState game = client.Lua;
        LogLines lines = new LogLines();
        try
        {
            // Init must succeed and pick up the written main.lua, or the Lua marks below never
            // print.
            Assert.True(client.Init());
            // A 0.01 s timer with one Mark is expected to fall due within the single step below.
            CGame_TimerMgr.Instance.AddNewTimer(0.01f, new TimerEvent[] { new Mark() });
            GameEngine.Instance.Itc.AsyncRun(() => Debug.Log("itc"));
            // One frame only: every mark asserted below has to come from this step.
            EngineHost.Step(Program.FrameTime);
        }
        finally
        {
            lines.Dispose();
            File.Delete(main);
            // The test's Lua is released before the game's state is restored, so the release does
            // not touch the game's own state.
            client.Release();
            client.Lua = game;
        }
        string[] marks = { "timer", "lua Tick", "itc", "lua LateTick", "lua FixTick" };
        // Where(marks.Contains) drops all other log lines but keeps their order, so this checks
        // the frame order: timers, Lua Tick, Itc jobs, LateTick, FixTick.
        Assert.Equal(marks, lines.Lines.Where(marks.Contains));
    }

    [Fact]
    public void J04_SepFilesAreReadAsUtf8AndWritten()
    {
        StartedGame.Ensure();
        CGame game = CGame.Instance;
        string path = Path.Combine(GameEngine.Instance.DataMgr.OuterDataFullPath, "sep.txt");
        // Starting with no file makes the first load take the path that creates it.
        File.Delete(path);

        Assert.Empty(game.LoadSepFile("sep.txt"));
        Assert.True(File.Exists(path));
        File.Delete(path);
        game.WriteSepFile("sep.txt", "a new file");
        Assert.Equal("a new file", File.ReadAllText(path));
        // The accented text round-trips because the file is written as UTF-8, which is what
        // File.ReadAllText reads by default.
        game.WriteSepFile("sep.txt", "h\u00e9");
        Assert.Equal("h\u00e9", File.ReadAllText(path));
        // 0xFF is not valid UTF-8, so the load decodes and re-encodes: 0x61 stays "a" and the bad
        // byte becomes U+FFFD, whose UTF-8 form is EF BF BD.
        File.WriteAllBytes(path, new byte[] { 0x61, 0xFF });
        Assert.Equal(new byte[] { 0x61, 0xEF, 0xBF, 0xBD }, game.LoadSepFile("sep.txt"));
        // Unlike sep.txt, the name "serverlist" gives null rather than an empty array.
        Assert.Null(game.LoadSepFile("serverlist"));
    }

    // A file read through the native layer is copied to the given path; the native layer's own
    // failures reach the game's log at their level.
    [Fact]
    public void J06_OpenCopiesToDiskAndNativeFailuresAreLoggedAtTheirLevel()
    {
        StartedGame.Ensure();
        CDataManager dataMgr = GameEngine.Instance.DataMgr;
        // With the unpacked folder cleared, the copy can only exist if Open writes it.
        dataMgr.DeleteUnpackedAbDir();
        string copy = Path.Combine(dataMgr.UnpackedAbFullPath, "lua/main.lua");
        AFileImage image = new AFileImage();
        // Pack reports that the file came from the pack; the third argument is where the copy
        // goes.
        Assert.Equal(e_OpenAbRet.Pack, image.Open(new AString("lua/main.lua", true), true, new AString(copy, true)));
        Assert.Equal(image.GetBuffer(), File.ReadAllBytes(copy));

        List<(LogType, string)> logs = new List<(LogType, string)>();
        Action<LogType, string> onLog = (type, text) => logs.Add((type, text));
        EngineHost.LogReceived += onLog;
        Assert.Null(UIUtil.LoadAFile("lua/none.lua"));
        // The target is the unpacked folder itself, which cannot be written as a file, so Open
        // returns Fail and logs the write error.
        Assert.Equal(e_OpenAbRet.Fail, image.Open(new AString("lua/main.lua", true), true, new AString(dataMgr.UnpackedAbFullPath, true)));
        EngineHost.LogReceived -= onLog;
        // A missing file is logged as a warning, while a failed write is logged as an error.
        Assert.Contains((LogType.Warning, "Failed to open file: lua/none.lua"), logs);
        Assert.Contains((LogType.Error, "Failed to write file: " + dataMgr.UnpackedAbFullPath), logs);
    }
}

// The quit releases the patcher, Lua, the game, then the engine (the network).
[Collection(StartedGame.QuitName)]
public class QuitTests
{
    [Fact]
    public void J03_QuitReleasesLuaThenGameThenNetwork()
    {
        StartedGame.Ensure();
        GameServer.Server server = SessionTests.Start();
        // A connected session gives the quit a live network to release.
        SessionTests.LogIn();
        Assert.True(LogLines.Until(UIUtil.GetGameSession().IsConnected));
        // Seen when the game releases its first data pool: Lua is gone, the network not yet.
        string atPools = null;
        // ??= keeps only the first value set. Lines before "DataPoolRelease:" yield null and leave
        // it unset; at that line it records whether Lua is null and whether the session is still
        // connected. "True True" therefore means Lua is already gone while the network is still
        // up.
        Action<LogType, string> onLog = (type, text) => atPools ??= text.StartsWith("DataPoolRelease:")
            ? (LuaClient.Instance.Lua == null) + " " + UIUtil.GetGameSession().IsConnected() : null;
        EngineHost.LogReceived += onLog;
        // The release has to happen inside this call, because the handler is removed right after
        // it and atPools must already hold its value.
        EngineHost.SendApplicationQuit();
        EngineHost.LogReceived -= onLog;
        server.Stop();
        Assert.Equal("True True", atPools);
        Assert.False(UIUtil.GetGameSession().IsConnected());
    }
}

// Steps of the start on folders of their own, before the started game.
public class StartStepTests : IDisposable
{
    /// <summary>
    /// A native setter for the assets folder of the native file layer; the second test points it at
    /// the test data's StreamingAssets.
    /// </summary>
    [DllImport("AngelicaMobile")]
    static extern void exp_af_SetAssetsDir([MarshalAs(UnmanagedType.LPStr)] string dir);

    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own temp root, which
    /// Dispose deletes with everything in it.
    /// </summary>
    readonly string m_root = Path.Combine(Path.GetTempPath(), "start_" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured at construction, before a test changes them, so Dispose can restore them.
    /// </summary>
    readonly string[] m_paths = { Application.dataPath, Application.streamingAssetsPath, Application.persistentDataPath, EngineHost.ResourcesPath };

    public void Dispose()
    {
        EngineHost.SetPaths(m_paths[0], m_paths[1], m_paths[2], m_paths[3]);
        Directory.Delete(m_root, true);
    }

    /// <summary>
    /// Creates the parent folders and returns the full path of the written file.
    /// </summary>
    string Write(string file, string text)
    {
        string path = Path.Combine(m_root, file);
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, text);
        return path;
    }

    [Fact]
    public void J01_UpdateStepPatchesANewerResourceVersionUnlessSwitchedOff()
    {
        Write("sa/platform_config.xml", "<platform_config client_id=\"1\"><update_source>../update</update_source></platform_config>");
        // The resource base starts at version 1. The update source offers program version 2 and
        // resource version 3, with one new file under update/3.
        Write("sa/res_base/" + CPatcher.VersionFile, "1");
        Write("update/exe_ver.sw", "2");
        Write("update/game_ver.sw", "3");
        Write("update/3/lua/new.lua", "new");
        EngineHost.SetPaths(m_root, Path.Combine(m_root, "sa"), m_root, m_root);
        string outer = Path.Combine(m_root, "outer");
        GameEngine.Instance.DataMgr.OuterDataFullPath = outer;
        GameUpdateManager update = GameUpdateManager.instance;

        // With both switches off, the coroutine yields nothing and the version stays at 1.
        update.noResourceUpdate = update.noProgramUpdate = true;
        Assert.Empty(update.UpdateCoroutine().Cast<object>());
        Assert.Equal(1, ResourceUpdate.LoadResBaseVersion());

        update.noResourceUpdate = update.noProgramUpdate = false;
        using (LogLines lines = new LogLines())
        {
            // With updates on, the coroutine yields exactly one item. It logs that the program is
            // out of date and copies version 3's files into the outer folder, as the checks after
            // this block show.
            Assert.Single(update.UpdateCoroutine().Cast<object>());
            Assert.Contains("Program version 1 is out of date, install version 2", lines.Lines);
        }
        Assert.Equal("new", File.ReadAllText(Path.Combine(outer, "lua/new.lua")));
        Assert.Equal(3, ResourceUpdate.LoadResBaseVersion());
    }

    [Fact]
    public void J01_MissingPackWithoutUnpackedDataDropsTheVersionAndInitGoesOn()
    {
        string data = StartedGame.Data;
        // Real test data is used, but the persistent path is the temp root, so the version file
        // and serverlist land there.
        EngineHost.SetPaths(data, Path.Combine(data, "StreamingAssets"), m_root, Path.Combine(data, "Resources"));
        exp_af_SetAssetsDir(Application.streamingAssetsPath);
        CDataManager dataMgr = GameEngine.Instance.DataMgr;
        dataMgr.OuterDataFullPath = m_root;
        dataMgr.InnerDataFullPath = "assets://res_base";
        dataMgr.ServerListPath = m_root;
        // With no unpacked data to fall back on, a missing package/configs.pck makes init drop the
        // version file.
        dataMgr.UnpackedDataOk = false;
        string version = Write(CPatcher.VersionFile, "1");
        Type listener = typeof(GlobalEventDispatcher.CommonEvent2);
        // Delegates compare equal when they share a target and a method, so these two can remove
        // the scene-load handlers from the dispatcher in the finally block.
        Delegate onLoad = Delegate.CreateDelegate(listener, C3DObjectManager.Instance, "OnLoadScene");
        Delegate onLoaded = Delegate.CreateDelegate(listener, C3DObjectManager.Instance, "OnLoadSceneFinished");
        try
        {
            using (LogLines lines = new LogLines())
            {
                // On a CGame of its own: the game's one, made before the game starts, would keep no live GameEngine.Ep.
                Assert.True(((CGame)Activator.CreateInstance(typeof(CGame), true)).Init());
                Assert.Contains("Failed to open: package/configs.pck", lines.Lines);
                Assert.Contains("Init File Packs Error", lines.Lines);
            }
            // Despite the pack error, init carries on: the version file is gone, serverlist.xml is
            // written, the element pool exists and Lua is loaded.
            Assert.False(File.Exists(version));
            Assert.True(File.Exists(Path.Combine(m_root, "serverlist.xml")));
            Assert.NotEqual(IntPtr.Zero, DataPoolMgr.Instance.ElementDP.GetCObj());
            Assert.NotNull(LuaClient.Instance.Lua.GetTable("NetworkCmdEventMgr"));
        }
        finally
        {
            // The started game initialises these again.
            LuaClient.Instance.Release();
            GlobalEventDispatcher.Instance.removeEventListener(GlobalEvents.e_LoadScene, (GlobalEventDispatcher.CommonEvent2)onLoad);
            GlobalEventDispatcher.Instance.removeEventListener(GlobalEvents.e_LoadSceneFinished, (GlobalEventDispatcher.CommonEvent2)onLoaded);
        }
    }
}

// The log lines written while it lives, from any thread.
sealed class LogLines : IDisposable
{
    /// <summary>
    /// Guarded by a lock because lines may arrive from any thread.
    /// </summary>
    readonly List<string> m_lines = new List<string>();

    public LogLines() { EngineHost.LogReceived += Add; }

    /// <summary>
    /// A copy taken under the lock, so callers can enumerate it while new lines keep arriving.
    /// </summary>
    public List<string> Lines { get { lock (m_lines) return m_lines.ToList(); } }

    void Add(LogType type, string text) { lock (m_lines) m_lines.Add(text); }

    /// <summary>
    /// Only unsubscribes; Lines still returns what was captured.
    /// </summary>
    public void Dispose() { EngineHost.LogReceived -= Add; }

    // Steps the started game's frames until done, at most 300 frames and a few seconds.
    public static bool Until(Func<bool> done, int frames = 300)
    {
        // done is checked before each step, so a condition that already holds costs no frame. With
        // frames 0 no step runs and the result is done() at once. Until(() => false, 5) simply
        // waits out five frames.
        for (int i = 0; i < frames && !done(); i++)
        {
            EngineHost.Step(Program.FrameTime);
            Thread.Sleep(10);
        }
        // Checked once more, so the result reflects the state after the last frame even when the
        // frame budget runs out.
        return done();
    }
}

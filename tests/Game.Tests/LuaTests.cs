/*
 * Runs Lua against the game's C# side through LuaClient. Each test mounts a base dir with StartLua
 * and then drives Lua either through Run or through LuaState directly. Dispose releases the client
 * after every test, so each test builds its Lua state from scratch. Values coming back from Lua
 * arrive as object[]; Lua numbers show up as doubles.
 */
using System;
using System.IO;
using LuaInterface;
using Xunit;

/// <summary>
/// Jobs that run in LuaClient's Lua state: the wraps, data pools as Lua tables, Lua timer events
/// and game events, and the entry script. lua/main.lua comes from the repository's data/ (copied
/// as gamedata/), its StreamingAssets/res_base read through the file layer as the backup dir.
/// </summary>
public class LuaTests : IDisposable
{
    /// <summary>
    /// Holds the outer/ base dir, the same test data that NativeTests uses.
    /// </summary>
    static readonly string TestData = Path.Combine(AppContext.BaseDirectory, "Data");

    static readonly string ResBase = Path.Combine(AppContext.BaseDirectory, "gamedata", "StreamingAssets", "res_base");

    /// <summary>
    /// Closing all packages first drops any mounts left by an earlier test. The base and backup
    /// dirs must be set before Init, because Init loads lua/main.lua through them.
    /// </summary>
    static bool StartLua(string baseDir)
    {
        AFileWrapper.exp_af_CloseAllFilePackages();
        AFileWrapper.exp_af_SetBaseDir(baseDir);
        AFileWrapper.exp_af_SetBackupBaseDir(ResBase);
        return LuaClient.Instance.Init();
    }

    // Runs a chunk as the body of a Lua function and returns its results.
    static object[] Run(string body)
    {
        LuaState lua = LuaClient.Instance.Lua;
        // Each call redefines the same global, so one test can call Run many times with different
        // bodies.
        lua.DoString("function TestProbe() " + body + " end", "LuaTests");
        return lua.GetFunction("TestProbe").Invoke();
    }

    public void Dispose()
    {
        // Without this release, the next test's Init would start on a Lua state that still holds
        // this test's globals.
        LuaClient.Instance.Release();
    }

    [Fact]
    public void J39_EveryWrapWorksFromLua_AndAWrongArgumentIsACatchableError()
    {
        Assert.True(StartLua(Path.Combine(TestData, "outer")));

        object[] r = Run(@"
            local c = Game3DAbout.C3DCharacter.New()
            c:SetAnimGroup(2)
            c.angleSpeed = 90
            CharacterConst.MOVE_STOP_DISTANCE = 0.5
            local ok, err = pcall(c.ToState, c)
            local ok2, err2 = pcall(c.SetAnimGroup, c, 'two')
            return c:GetAnimGroup(), c.angleSpeed, CharacterConst.MOVE_STOP_DISTANCE,
                CharStates.IntToEnum(1) == CharStates.e_moving, tostring(CharStandState.e_prone),
                tostring(CharEquip.e_Leg) .. tostring(CharPart.e_torso), tostring(DataPoolMgr.EDataPoolStore.GameUI),
                DataPoolMgr.Instance, Game3DAbout.C3DDynamicObject.New() ~= nil, ChannelSdkManager.New() ~= nil,
                tostring(CustomQualitySetting.GetQuality()), type(sys.SendGameProtocol), ok, err, ok2, err2");

        // Lua numbers come back as double, which is why 2, 90 and 0.5 are compared as 2.0, 90.0
        // and 0.5.
        Assert.Equal(new object[] { 2.0, 90.0, 0.5, true, "e_prone", "e_Lege_torso", "GameUI", DataPoolMgr.Instance, true, true },
            r[..10]);
        Assert.Equal(CustomQualitySetting.GetQuality().ToString(), r[10]);
        Assert.Equal("function", r[11]);
        Assert.Equal(false, r[12]);
        // Calling ToState with no matching overload gives this message, and pcall catches it.
        Assert.Equal("invalid arguments to method: Game3DAbout.C3DCharacter.ToState", r[13]);
        Assert.Equal(false, r[14]);
        // A string passed where a number is expected fails argument #2, counting self as #1.
        Assert.Contains("bad argument #2 (number expected, got string)", (string)r[15]);
        // The Lua chunk wrote 0.5 into this static, and the value outlives the test, so it is set
        // back here.
        CharacterConst.MOVE_STOP_DISTANCE = 0.001f;
    }

    [Fact]
    public void J12_DataPoolsReachLuaAsTables_AndAReloadTellsLua()
    {
        Assert.True(StartLua(Path.Combine(TestData, "outer")));
        AString name = new AString("package/datapool.pck", true);
        AString alias = new AString("datapool", true);
        // Mounts the data pool pack under the alias "datapool", so that Init can read the pools
        // from it.
        AFileWrapper.exp_af_OpenFilePackage(name.AnsiStr, name.Length, alias.AnsiStr, alias.Length);
        // False reads the pools from the mounted pack instead of loose .dpc files.
        DataPoolMgr.Instance.isReadDPC = false;
        Assert.True(DataPoolMgr.Instance.Init());

        object[] r = Run(@"
            local Element = DataPoolMgr.EDataPoolStore.Element
            local npcs = DataPoolMgr.GetQueryTable(Element, 'npc_essence')
            local verts = DataPoolMgr.GetQueryTable(Element, 'sTestC').aVertices
            DataPoolMgr.SetKeyOfArray(Element, 'equipment_essence', 'equipment_essence', 'id')
            local sword = DataPoolMgr.TransVar2Table(DataPoolMgr.FindByKey(Element, 'equipment_essence', 20002))
            function API_ReloadDatapoolFinished(tabName) reloaded = tabName end
            DataPoolMgr.Instance:ReloadDPC('elementdata', 'elementdata')
            return #npcs, npcs[1].id, npcs[1].name, verts[2].y, sword.name, sword.weight, reloaded");

        // npcs[1] is Lua's first row, the same one NativeTests reads at C# index 0. The last value
        // shows that ReloadDPC called API_ReloadDatapoolFinished with the name of the reloaded
        // pool.
        Assert.Equal(new object[] { 1.0, 12610.0, "Guard", 5.0, "剑", 4.0, "elementdata" }, r);
        DataPoolMgr.Instance.Release();
    }

    [Fact]
    public void J15_LuaSkillTimerEvent_CallsLuaOnTimeAndOnKill()
    {
        Assert.True(StartLua(Path.Combine(TestData, "outer")));
        LuaState lua = LuaClient.Instance.Lua;
        lua.DoString("skill = { name = 'slash' } hits = '' " +
            "function onTime(t) hits = hits .. 'time:' .. t.name .. ' ' end " +
            "function onKill(t) hits = hits .. 'kill:' .. t.name end", "LuaTests");
        CGame_TimerMgr mgr = CGame_TimerMgr.Instance;
        TimerEvent skill = TimerEventPool.Instance.GetLuaSkillTimerEvent(lua.GetFunction("onTime"), lua.GetFunction("onKill"), lua.GetTable("skill"), 0.1f);
        // The skill event goes into a new timer, and the returned id is used to end and remove it
        // below.
        int id = mgr.AddNewTimer(1f, new TimerEvent[] { skill });

        mgr.Tick(0.2f);
        mgr.t_Query[id].EndWork();
        mgr.RemoveTimer(id);
        // The expected hits show one onTime call from the tick and one onKill call once the
        // timer's work is ended and removed.
        mgr.EndLateTick(0f);

        Assert.Equal(new object[] { "time:slash kill:slash" }, Run("return hits"));
    }

    [Fact]
    public void J16_GameEventRegisteredFromLua_GetsTheParametersAsOneArray()
    {
        Assert.True(StartLua(Path.Combine(TestData, "outer")));
        LuaState lua = LuaClient.Instance.Lua;
        // The handler receives the C# object[] itself, so Lua uses Length and zero-based indexes
        // on it.
        lua.DoString("function onScore(p) heard = p.Length .. ':' .. p[0] .. ':' .. p[1] end", "LuaTests");

        UIUtil.RegisterGameEvent("score", "lua", lua.GetFunction("onScore"));
        UIUtil.SendGameEvent("score", 7, "goal");
        UIUtil.RemoveGameEvent("score", "lua");

        Assert.Equal(new object[] { "2:7:goal" }, Run("return heard"));
    }

    [Fact]
    public void Init_FailsCleanlyOnASyntaxError()
    {
        // The file is reused from run to run and overwritten each time, so it always holds the
        // same broken chunk.
        string dir = Path.Combine(Path.GetTempPath(), "lua_tests_broken");
        Directory.CreateDirectory(Path.Combine(dir, "lua"));
        File.WriteAllText(Path.Combine(dir, "lua", "main.lua"), "function broken(\n");

        Assert.False(StartLua(dir));
        // The broken main.lua stops loading before InitNetwork is defined; the false argument
        // makes the lookup give null instead of throwing.
        Assert.Null(LuaClient.Instance.Lua.GetFunction("InitNetwork", false));
    }
}

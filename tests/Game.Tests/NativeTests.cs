using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs that run on the native library stand-in (stubs/AngelicaMobile): packs and files, ini,
/// script and string files, data pools, anim sets, path finding and the voice codec. Test data
/// is under Data/: outer/ is a base dir with two packs as folders, res_base/ a backup dir.
/// </summary>
public class NativeTests
{
    static readonly string DataDir = Path.Combine(AppContext.BaseDirectory, "Data");

    // The host's seam of the stand-in: the folder that "assets://" stands for.
    [DllImport("AngelicaMobile")]
    static extern void exp_af_SetAssetsDir([MarshalAs(UnmanagedType.LPStr)] string dir);

    /// <summary>
    /// Gives ASCII bytes with no terminating zero, and any non-ASCII character becomes '?'. Ini and
    /// script lookups take their keys in this byte form.
    /// </summary>
    static byte[] B(string s)
    {
        return Encoding.ASCII.GetBytes(s);
    }

    // Opens the two test packs the way CGame.InitAFilePacks opens packs, backup dir given as a folder.
    static void MountTestData()
    {
        // Closing every package first keeps packs opened by earlier tests out of the lookups.
        AFileWrapper.exp_af_CloseAllFilePackages();
        AFileWrapper.exp_af_SetBaseDir(Path.Combine(DataDir, "outer"));
        AFileWrapper.exp_af_SetBackupBaseDir(Path.Combine(DataDir, "res_base"));
        foreach (string alias in new[] { "configs", "datapool" })
        {
            AString name = new AString("package/" + alias + ".pck", true);
            AString aliasName = new AString(alias, true);
            // The file name is resolved against the base dir and mounted under the alias, so paths
            // such as "configs/…" reach inside it.
            AFileWrapper.exp_af_OpenFilePackage(name.AnsiStr, name.Length, aliasName.AnsiStr, aliasName.Length);
        }
    }

    static bool InitAFilePacks(string outer)
    {
        // Fills in the fields that CGame.InitAFilePacks reads, as if the unpack step had finished.
        CDataManager dataMgr = GameEngine.Instance.DataMgr;
        dataMgr.OuterDataFullPath = outer;
        dataMgr.InnerDataFullPath = "assets://res_base";
        dataMgr.UnpackedDataOk = true;
        // A renamed or removed method makes GetMethod return null, so the Invoke below throws
        // NullReferenceException.
        MethodInfo init = typeof(CGame).GetMethod("InitAFilePacks", BindingFlags.NonPublic | BindingFlags.Instance);
        // On a CGame of its own: the game's one, made before the game starts, would keep no live GameEngine.Ep.
        return (bool)init.Invoke(Activator.CreateInstance(typeof(CGame), true), null);
    }

    /// <summary>
    /// Calls next until it returns false and records current after each success, so a file with no
    /// tokens gives an empty list.
    /// </summary>
    static List<string> Tokens(Func<bool> next, Func<string> current)
    {
        List<string> tokens = new List<string>();
        while (next())
        {
            tokens.Add(current());
        }
        return tokens;
    }

    [Fact]
    public void J05_InitAFilePacks_MountsPrimaryAndBackupPacks()
    {
        ANativeRuntime.Init();
        exp_af_SetAssetsDir(DataDir);

        Assert.True(InitAFilePacks(Path.Combine(DataDir, "outer")));

        // A backslash path with different casing still finds the pool inside the primary pack.
        Assert.StartsWith("{", UIUtil.LoadAFile("DataPool\\elementdata.dpc"));
        // The test expects this file to come from the backup pack, which the primary packs do not
        // cover.
        Assert.Equal("from the backup pack\n", UIUtil.LoadAFile("ui/hello.txt"));
    }

    [Fact]
    public void J06_AFileImage_AFile_LoadAFile_Read()
    {
        MountTestData();
        AFileImage image = new AFileImage();
        // The path differs in case and separator from the folder on disk and still opens.
        Assert.True(image.Open(new AString("Configs\\SCRIPT.txt", true), false));
        // The pack is a plain folder, so the whole buffer can be compared with the file read
        // straight from disk.
        Assert.Equal(File.ReadAllBytes(Path.Combine(DataDir, "outer/package/configs.pck/script.txt")), image.GetBuffer());
        Assert.True(image.ReadLine(out AString line));
        Assert.Equal("a, b ;c // x", line.ToString());
        // Read hands back a fresh unmanaged copy of the next 3 bytes; the caller owns it and frees
        // it with FreeHGlobal.
        Assert.True(image.Read(out IntPtr copy, 3));
        Assert.Equal((byte)'"', Marshal.ReadByte(copy));
        Marshal.FreeHGlobal(copy);
        image.Close();

        // LoadAFile decodes the bytes as UTF-8: the raw bytes checked below are 'h' and then 0xC3,
        // and together with the next byte they give the single character é.
        Assert.Equal("h\u00e9llo\n", UIUtil.LoadAFile("readme.txt"));

        // AFile has no public constructor, hence the nonPublic flag.
        AFile file = (AFile)Activator.CreateInstance(typeof(AFile), true);
        // This opens a disk path directly, without going through the packs.
        Assert.True(file.Open(Path.Combine(DataDir, "outer/readme.txt"), AFile.AFILE_OPENEXIST));
        byte[] head = new byte[2];
        Assert.True(file.Read(head, 0, 2, out int read));
        Assert.Equal(new byte[] { (byte)'h', 0xC3 }, head);
        file.Close();
    }

    [Fact]
    public void J06_LoadAFile_MissingFile_ReturnsNull()
    {
        MountTestData();
        // A missing file gives null, not an exception.
        Assert.Null(UIUtil.LoadAFile("configs/missing.txt"));
    }

    [Fact]
    public void J07_AIniFile_ReadsWritesAndSaves()
    {
        MountTestData();
        AIniFile ini = new AIniFile();
        Assert.True(ini.Open(B("configs/game.ini")));
        // The key bytes carry no terminator, which the ini reader accepts.
        Assert.Equal(5, ini.GetValueAsInt(B("player"), B("level"), 0));
        // Section lookup ignores case, so "PLAYER" finds [player].
        Assert.Equal("hero", ini.GetValueAsString(B("PLAYER"), B("name")).ToString().TrimEnd());
        // A key or a section that the file lacks gives the default.
        Assert.Equal(3, ini.GetValueAsInt(B("player"), B("none"), 3));
        Assert.Equal(1.5f, ini.GetValueAsFloat(B("none"), B("level"), 1.5f));
        Assert.Equal("x", ini.GetValueAsString(B("player"), B("none"), B("x")).ToString());
        // The array getters report a missing key or section with false and leave the buffer alone.
        Assert.False(ini.GetValueAsIntArray(B("player"), B("none"), 1, new int[1]));
        Assert.False(ini.GetValueAsFloatArray(B("none"), B("level"), 1, new float[1]));

        // Commas and spaces both work as separators, so "1, 2 3,4" parses as 1, 2, 3, 4.
        Assert.True(ini.WriteStringValue(B("player"), B("rect"), B("1, 2 3,4")));
        ARectI rect = new ARectI();
        Assert.True(ini.GetValueAsIntRect(B("player"), B("rect"), ref rect));
        Assert.Equal(new ARectI(1, 2, 3, 4), rect);

        Assert.True(ini.WriteIntValue(B("player"), B("level"), 9));
        Assert.True(ini.WriteStringValue(B("player"), B("name"), new byte[] { 0xD6, 0xD0 }));
        // GetTempFileName makes an empty file, and Save writes over it.
        string saved = Path.GetTempFileName();
        Assert.True(ini.Save(saved));
        // Latin-1 turns each byte into the character with the same code, so bytes 0xD6 and 0xD0
        // show up as U+00D6 and U+00D0.
        string text = File.ReadAllText(saved, Encoding.Latin1);
        // Save keeps the comment line at the top of the source file.
        Assert.StartsWith("; settings", text);
        Assert.Contains("[player]", text);
        Assert.Contains("level = 9", text);
        // Code page 936 bytes are saved as they are.
        Assert.Contains("name = \u00D6\u00D0", text);
        File.Delete(saved);
    }

    // Decimals are written and read with a point, whatever the machine's culture.
    [Fact]
    public void J07_J08_DecimalsKeepTheirPointInEveryCulture()
    {
        MountTestData();
        CultureInfo culture = CultureInfo.CurrentCulture;
        // de-DE uses a decimal comma, so any parse or format that follows the culture would break
        // the 1.5 checks below.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            AIniFile ini = new AIniFile();
            Assert.True(ini.Open(B("configs/game.ini")));
            Assert.True(ini.WriteFloatValue(B("player"), B("speed"), 1.5f));
            Assert.Equal("1.5", ini.GetValueAsString(B("player"), B("speed")).ToString());
            Assert.Equal(1.5f, ini.GetValueAsFloat(B("player"), B("speed"), 0));

            AScriptFile script = new AScriptFile();
            Assert.True(script.Open(new AString("configs/numbers.txt", true)));
            // GetNext moves to the first number and gives 1.5.
            Assert.Equal(1.5f, script.GetNextTokenAsFloat(true));
            // Peek reads the next number without moving past it.
            Assert.Equal(2.5f, script.PeekNextTokenAsFloat(true));
            // The test expects the current token to be the peeked 2.5 rather than the earlier 1.5.
            Assert.Equal(2.5f, script.CurrentTokenAsFloat(true));
        }
        finally
        {
            // Restored in finally so that a failed assert cannot leave other tests running under
            // de-DE.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void J07_AIniFile_MissingFile_OpenFails()
    {
        MountTestData();
        Assert.False(new AIniFile().Open(B("configs/missing.ini")));
    }

    [Fact]
    public void J08_ScriptFiles_SplitTokens()
    {
        MountTestData();
        // According to the line read in J06, ',' and ';' separate tokens and the "//" part is
        // dropped; "d e" and "f g" keep their spaces as single tokens.
        string[] expected = { "a", "b", "c", "d e", "f g" };
        AScriptFile script = new AScriptFile();
        Assert.True(script.Open(new AString("configs/script.txt", true)));
        Assert.Equal(expected, Tokens(() => script.GetNextToken(true), () => script.CurrentTokenAstring(true)));

        // The wide-character reader has to produce the same tokens as the byte reader.
        AWScriptFile wide = new AWScriptFile();
        Assert.True(wide.Open(new AString("configs/wscript.txt", true)));
        Assert.Equal(expected, Tokens(() => wide.GetNextToken(true), () => wide.CurrentTokenAstring(true)));
    }

    // Without case the token is as it is; with case strcmp wants it zero-terminated.
    [Fact]
    public void J08_ScriptFiles_MatchTokenWithAndWithoutCase()
    {
        MountTestData();
        AScriptFile script = new AScriptFile();
        Assert.True(script.Open(new AString("configs/script.txt", true)));
        // MatchToken skips forward to the first match: "B" passes over "a", and "d e" then passes
        // over "c", so the next token is "f g".
        Assert.True(script.MatchToken(B("B"), false));
        Assert.True(script.MatchToken(B("d e\0"), true));
        Assert.True(script.GetNextToken(true));
        Assert.Equal("f g", script.CurrentTokenAstring(true));

        AWScriptFile wide = new AWScriptFile();
        Assert.True(wide.Open(new AString("configs/wscript.txt", true)));
        Assert.True(wide.MatchToken("B".ToCharArray(), false));
        Assert.True(wide.MatchToken("d e\0".ToCharArray(), true));
        Assert.True(wide.GetNextToken(true));
        Assert.Equal("f g", wide.CurrentTokenAstring(true));
    }

    [Fact]
    public void J09_ECStringTab_LoadsAnsiAndWideTables()
    {
        MountTestData();
        ECStringTab ansi = new ECStringTab();
        // False selects the ANSI table; the wide table below passes true.
        Assert.True(ansi.Init(new AString("configs/strings.txt", true), false));
        Assert.Equal("hello world", ansi.GetANSIString(1).ToString());
        Assert.Equal("bye", ansi.GetANSIString(2).ToString());

        ECStringTab wide = new ECStringTab();
        Assert.True(wide.Init(new AString("configs/wstrings.txt", true), true));
        Assert.Equal("a\nb", wide.GetWideString(1));
    }

    [Fact]
    public void J09_ECStringTab_MissingFile_InitFails()
    {
        MountTestData();
        Assert.False(new ECStringTab().Init(new AString("configs/missing.txt", true), false));
    }

    [Fact]
    public void J11_DataPool_QueriesIteratesAndFindsByKey()
    {
        MountTestData();
        DataPool pool = new DataPool();
        // The pool is read from inside the mounted datapool pack, found with a backslash path.
        Assert.True(pool.LoadFromPackage("DataPool\\elementdata.dpc", DataPool.DataPoolLoad.ReadOnly));

        List<string> names = new List<string>();
        // The loop walks the pool's top-level variables in file order, using postfix ++ and a
        // compare against end.
        for (DataPoolIterator it = pool.begin(), end = pool.end(); it != end; it++)
        {
            names.Add(it.VariableName());
        }
        Assert.Equal(new[] { "npc_essence", "equipment_essence", "emoji", "aDyn", "sTestC" }, names);

        DataPoolVariable equipment = pool.Query("equipment_essence");
        Assert.Equal(2, equipment.GetLength());
        Assert.True(equipment.IsDynamicArray());
        Assert.Equal(DataPool.TypeCategory.STRUCT, equipment.GetTypeCategory());
        // A query path can index an array and then name a member.
        Assert.Equal("\u5251", pool.Query("equipment_essence[1].name").ToString());
        Assert.Equal(DataPool.TypeCategory.DWORD, equipment[1]["equip_type"].GetTypeCategory());
        Assert.Equal(4.0f, equipment[1]["weight"].ToFloat());
        // ToInterger on a string member gives 0 instead of failing.
        Assert.Equal(0, equipment[1]["name"].ToInterger());
        Assert.Equal(2.0f, pool.Query("sTestC.aVertices[0]")["y"].ToFloat());
        Assert.False(pool.Query("sTestC.aVertices").IsDynamicArray());

        int index = 0;
        DataPoolElementIterator first = equipment.array_begin(), last = equipment.array_end();
        // The loop moves a clone, so first stays put, and it - first gives the element's index: 0,
        // then 1.
        for (DataPoolElementIterator it = first.Clone(); it != last; it++)
        {
            Assert.Equal(index++, it - first);
            Assert.Equal("equipment_essence", it.VariableName());
        }
        Assert.Equal(2, index);

        // Both arrays share the key table "essence", so FindByKey finds rows from either one.
        pool.SetKeyOfArray("essence", "npc_essence", "id");
        pool.SetKeyOfArray("essence", "equipment_essence", "id");
        Assert.Equal("Guard", pool.FindByKey("essence", 12610)["name"].ToString());
        Assert.Equal("\u5251", pool.FindByKey("essence", 20002)["name"].ToString());

        // Handles queued by finalizers go back to the native side here; a reused one would crash the run.
        GC.Collect();
        GC.WaitForPendingFinalizers();
        // Released only after the finalizers have run, so no finalizer returns a handle after the
        // pool is gone.
        pool.Release();
    }

    [Fact]
    public void J11_DataPool_UnknownNamesAndKeys_AreInvalid()
    {
        MountTestData();
        DataPool pool = new DataPool();
        pool.LoadFromPackage("DataPool\\elementdata.dpc", DataPool.DataPoolLoad.ReadOnly);
        pool.SetKeyOfArray("essence", "npc_essence", "id");

        // 20002 lives in equipment_essence, which is not keyed in this test, so the lookup gives
        // null.
        Assert.Null(pool.FindByKey("essence", 20002));
        Assert.False(pool.Query("equipment_essence[0]")["xxx"].IsValid());
        Assert.False(pool.Query("equipment_essence[0]")[10].IsValid());
        // Index 2 is one past the two elements; like the unknown member and position above, it
        // gives an invalid variable instead of throwing.
        Assert.False(pool.Query("equipment_essence[2]").IsValid());
        Assert.False(new DataPool().LoadFromStreamingAssets(Path.Combine(DataDir, "missing.dpc"), DataPool.DataPoolLoad.ReadOnly));
        pool.Release();
    }

    [Fact]
    public void J12_DataPoolMgr_LoadsPoolsAndFindsRows()
    {
        MountTestData();
        DataPoolMgr mgr = DataPoolMgr.Instance;
        // False loads the pools from the mounted pack.
        mgr.isReadDPC = false;
        Assert.True(mgr.Init());

        DataPoolMgr.SetKeyOfArray(DataPoolMgr.EDataPoolStore.Element, "emoji", "emoji", "id");
        DataPoolVariable row = DataPoolMgr.FindByKey(DataPoolMgr.EDataPoolStore.Element, "emoji", 1);
        // GetMember lists a row's members in declaration order.
        Assert.Equal(new[] { "id", "emoji_name" }, DataPoolMgr.GetMember(row).Select(v => v.VariableName()));
        Assert.Equal("smile", row["emoji_name"].ToString());
        Assert.Equal(new[] { 5, 6, 7 }, DataPoolMgr.GetArray(mgr.ElementDP.Query("aDyn")).Select(v => v.ToInterger()));

        Assert.Null(DataPoolMgr.FindByKey(DataPoolMgr.EDataPoolStore.Element, "emoji", 2));
        // The Server store has no emoji array, so the lookup gives null.
        Assert.Null(DataPoolMgr.FindByKey(DataPoolMgr.EDataPoolStore.Server, "emoji", 1));
        mgr.Release();
    }

    [Fact]
    public void J12_DataPoolMgr_MissingDpcFiles_InitFails()
    {
        // Loose .dpc files are read from <cwd>/DataPool, which the test output does not have.
        DataPoolMgr mgr = DataPoolMgr.Instance;
        mgr.isReadDPC = true;
        bool loaded = mgr.Init();
        // Reset before the assert, so that a failure cannot leave the singleton reading loose
        // files for later tests.
        mgr.isReadDPC = false;
        Assert.False(loaded);
        mgr.Release();
    }

    [Fact]
    public void J13_AnimSetsAndAnimEvents_ComeFromTheirPools()
    {
        MountTestData();
        DataPoolMgr.Instance.isReadDPC = false;
        AnimSetMgr mgr = AnimSetMgr.Instance;
        // Cleared first because the singleton may still hold sets from an earlier test.
        mgr.Release();
        Assert.True(mgr.Init());
        // The test reads anim_name_Dic only after this call.
        mgr.Convert2StaticData();

        AnimSet attack = mgr.anim_name_Dic["hero_attack"];
        Assert.Equal("attack01", attack.anim);
        Assert.Equal("fx/slash", attack.gfx_list.Single().param.strFilePath);
        Assert.Equal(0.2f, attack.gfx_list[0].time);
        Assert.Equal("PATH=sfx/swing", attack.sfx_list.Single().data);
        Assert.Empty(mgr.anim_name_Dic["hero_idle"].gfx_list);

        Assert.True(DataAnimEvent.LoadData());
        AnimationEvent[] events = DataAnimEvent.TryGetAnimEventByName("attack01");
        Assert.Equal(new[] { "OnHit", "OnEnd" }, events.Select(e => e.functionName));
        Assert.Equal(0.9f, events[1].time);
        // An animation with no events gives null, not an empty array.
        Assert.Null(DataAnimEvent.TryGetAnimEventByName("walk"));
        mgr.Release();
    }

    [Fact]
    public void J14_PathFinder_StopsAtTheWallAndFindsAWayAround()
    {
        MountTestData();
        Assert.True(CGamePathFinder.InitMapDataPool());
        // Map 7 from the datapool pack, 8 cells wide.
        Assert.True(CGamePathFinder.LoadMapData(7));
        Assert.Equal(8, CGamePathFinder.GetMapWidth());
        Vector3 from = new Vector3(1, 0, 3), to = new Vector3(7, 0, 3);

        // Column 6 (x 4.0 to 4.67) is red in every row but the last.
        Assert.False(CGamePathFinder.GetReachablePos(from, to, out Vector3 stop, out Vector3 lt, out Vector3 rb));
        Assert.InRange(stop.x, 3.5f, 4.0f);
        Assert.Equal(4.0f, lt.x, 3);
        Assert.Equal(4.667f, rb.x, 3);
        // Angle 90 heads toward +x: 1 + 6 would reach x = 7, but the wall cuts it off before 4.0.
        Assert.InRange(CGame3DUtility.GetDestPos(from, 90, 6).x, 3.5f, 4.0f);
        Assert.True(CGamePathFinder.isInObstacle(new Vector3(4.3f, 0, 3)));
        // Six cells counting blue as well, so the map has exactly one blue cell.
        Assert.Equal(5, CGamePathFinder.GetAllRedCells().Length);
        Assert.Equal(6, CGamePathFinder.GetAllBlueAndRedCells().Length);

        Pos2D[] path = CGamePathFinder.FindPath(new Pos2D(1, 3), new Pos2D(7, 3), false);
        Assert.True(path.Length >= 3);
        Assert.Equal((1f, 3f), (path[0].x, path[0].z));
        Assert.Equal((7f, 3f), (path[path.Length - 1].x, path[path.Length - 1].z));
        // Every leg of the path passes LinkCheck, so the path goes around the wall through the gap
        // rather than across it.
        for (int i = 1; i < path.Length; i++)
        {
            Assert.True(CGamePathFinder.LinkCheck(new Vector3(path[i - 1].x, 0, path[i - 1].z), new Vector3(path[i].x, 0, path[i].z)));
        }
        // A search into the wall finds nothing, not the path before it.
        Assert.Null(CGamePathFinder.FindPath(new Pos2D(1, 3), new Pos2D(4.3f, 3), false));
        Assert.NotNull(CGamePathFinder.FindPathV3(from, to, false));
        Assert.Null(CGamePathFinder.FindPathV3(from, new Vector3(4.3f, 0, 3), false));

        // The gap is cell 66 (row 5, column 6); a wall or a closed door on its west edge blocks it.
        Vector3 west = new Vector3(3, 0, 0.3f), east = new Vector3(5, 0, 0.3f);
        // AddWall returns the id that RemoveWall takes.
        int wall = CGamePathFinder.AddWall(65, 66, 1);
        Assert.False(CGamePathFinder.LinkCheck(west, east));
        CGamePathFinder.RemoveWall(wall);
        // With its last argument true, the door does not block LinkCheck across the gap.
        int door = CGamePathFinder.AddDoor(65, 66, 1, true);
        Assert.True(CGamePathFinder.LinkCheck(west, east));
        CGamePathFinder.RemoveDoor(door);
    }

    [Fact]
    public void J14_PathFinder_MissingMap_LeavesQueriesUngated()
    {
        MountTestData();
        CGamePathFinder.InitMapDataPool();
        // There is no map 99. The calls below show that path finding returns null while reach
        // checks let everything through.
        Assert.False(CGamePathFinder.LoadMapData(99));
        Assert.Null(CGamePathFinder.FindPath(new Pos2D(1, 3), new Pos2D(7, 3), false));
        Assert.True(CGamePathFinder.GetReachablePos(new Vector3(1, 0, 3), new Vector3(7, 0, 3), out Vector3 stop));
        // Nothing is blocked, so the reachable stop is the target itself.
        Assert.Equal(7f, stop.x);
        // The destination stays at the start's height.
        Assert.Equal(new Vector3(1, 2, 9), CGame3DUtility.GetDestPos(new Vector3(1, 2, 3), 0, 6));
    }

    [Fact]
    public void J26_AudioCode_RoundTripGivesTheSamplesBack()
    {
        float[] samples = { 0f, 0.5f, -1f, 0.25f };
        uint count = 0;
        // These sample values survive compression and decompression exactly, and count receives
        // the number of samples, 4.
        Assert.Equal(samples, AudioCode.Decompress(AudioCode.Compress(samples, 0), ref count));
        Assert.Equal(4u, count);
    }

    [Fact]
    public void J26_AudioCode_Garbage_DecompressesToNull()
    {
        uint count = 9;
        // Undecodable input gives null and also sets count to 0, overwriting the 9 passed in.
        Assert.Null(AudioCode.Decompress(new byte[] { 1, 2, 3 }, ref count));
        Assert.Equal(0u, count);
    }
}

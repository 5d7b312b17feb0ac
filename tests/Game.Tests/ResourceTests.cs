/*
 * Drives resource loading in the started game. It covers the Resources loader and its lower-case
 * cache, the prioritised async queue, and asset bundles from pack files in Late and Early unload
 * modes. It also covers scene loading in plain and AB mode, the GameObject and Material pools, and
 * audio. The Placeholders fixture writes small asset files into Resources once for the class and
 * removes them afterwards. Async tests call the loader's OnUpdate and the queue's
 * UpdateWaitResources alongside Step, and Waiter records each finish or failure in order.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using AssetBundleSystem;
using Game3DAbout;
using LuaInterface;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// J20-J25 in the started game: resources, the async queue, asset bundles, scenes, pools and audio.
[Collection(StartedGame.Name)]
public class ResourceTests : IClassFixture<ResourceTests.Placeholders>
{
    // The clips and the material these jobs load, written into the started game's Resources.
    public class Placeholders : IDisposable
    {
        /// <summary>
        /// Every written file sits under tests/ or inner/tests/, so Dispose clears them with two
        /// recursive deletes.
        /// </summary>
        static readonly string Res = Path.Combine(StartedGame.Data, "Resources");

        public Placeholders()
        {
            foreach (string f in new[] { "tests/m1.mp3", "tests/m2.mp3", "tests/rim.mat", "tests/shot.wav", "tests/hum_loop.wav", "inner/tests/deep.wav" })
            {
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(Res, f)));
                File.WriteAllText(Path.Combine(Res, f), f.EndsWith(".wav") ? "length = 1" : "length = 100");
            }
        }

        public void Dispose()
        {
            Directory.Delete(Path.Combine(Res, "tests"), true);
            Directory.Delete(Path.Combine(Res, "inner"), true);
        }
    }

    const string Box = "assets/resources/other/box.prefab", Mat = "assets/resources/other/mat.mat";

    /// <summary>
    /// Steps the engine frames times, one standard frame each unless dt is given.
    /// </summary>
    static void Step(int frames, float dt = Program.FrameTime)
    {
        for (int i = 0; i < frames; i++)
            EngineHost.Step(dt);
    }

    /// <summary>
    /// Appends "+" and the asset name on success, or "-" and the requested path on failure, so done
    /// records completion order.
    /// </summary>
    class Waiter : IAsyncObject
    {
        public string done = "";
        protected override void updateForItem(AsyncLoadInfo l) { done += "+" + l.asset.name; }
        protected override void updateForBadResource(AsyncLoadInfo l) { done += "-" + l.m_path; }
    }

    [Fact]
    public void ResourcesLoaderCachesByLowerCasePathFallsBackToInnerAndUnloads()
    {
        StartedGame.Ensure();
        ResourcesManager rm = ResourcesManager.Instance;
        GameObject cam = rm.LoadGameObject("Other/MainCamera");
        Assert.NotNull(cam.GetComponent<CMainCamera>());
        // The cache key is the lower-cased path: a mixed-case load returns the same object, only
        // the lower-case key finds it, and a missing path gives null.
        Assert.Same(cam, rm.LoadGameObject("other/maincamera"));
        Assert.Same(cam, rm.GetCache("other/maincamera"));
        Assert.Null(rm.GetCache("Other/MainCamera"));
        Assert.Null(rm.LoadGameObject("other/none"));

        // deep.wav exists only under inner/tests, so this load shows the fallback to inner while
        // it is still cached as tests/deep; unloading removes the entry.
        AudioClip deep = rm.LoadResource<AudioClip>("Tests/Deep", ".wav");
        Assert.Same(deep, rm.GetCache("tests/deep"));
        rm.UnLoadResource(deep);
        Assert.Null(rm.GetCache("tests/deep"));
    }

    [Fact]
    public void AsyncQueueStartsByPriorityWithinItsLimitAndSharesOneInfoPerPath()
    {
        StartedGame.Ensure();
        // A limit of one request loading at a time makes the start order visible.
        ResourcesLoader loader = new ResourcesLoader { m_maxLoadingCnt = 1 };
        AsyncObjectQueue queue = new AsyncObjectQueue();
        Waiter waiter = new Waiter();
        AsyncLoadInfo low = loader.AsyncLoadResources<AudioClip>("tests/m1", ".mp3", LoadPriority.eLow);
        AsyncLoadInfo missing = loader.AsyncLoadResources<AudioClip>("tests/none", ".mp3", LoadPriority.eNormal);
        AsyncLoadInfo high = loader.AsyncLoadResources<AudioClip>("tests/m2", ".mp3", LoadPriority.eHigh);
        AsyncLoadInfo inner = loader.AsyncLoadResources<AudioClip>("tests/deep", ".wav", LoadPriority.eLow);
        // The same path in a different case returns the existing info and raises its reference
        // count to 2.
        Assert.Same(low, loader.AsyncLoadResources<AudioClip>("Tests/M1", ".mp3", LoadPriority.eLow));
        Assert.Equal(2, low.m_refCount);
        foreach (AsyncLoadInfo l in new[] { low, missing, high, inner })
            waiter.WaitforResource(queue, l);

        // The first update starts only the high request; the normal one was queued earlier but
        // still waits.
        loader.OnUpdate();
        Assert.True(high.m_state == LoadState.e_loading && missing.m_state == LoadState.e_waiting);
        for (int i = 0; i < 10; i++)
        {
            Step(1);
            loader.OnUpdate();
            queue.UpdateWaitResources();
        }
        // Completion follows priority: m2 (high), then the missing normal request reported by
        // path, then the two low ones in request order.
        Assert.Equal("+m2-tests/none+m1+deep", waiter.done);
        Assert.Same(high.asset, loader.GetCache("tests/m2"));
    }

    // Pack files of the native stand-in (entries: a name line, then the bundle text up to a NUL), mounted:
    // "other" (manifest; box needing mat and a missing bundle; nothing.mat without its asset) and "scene"
    // (a scene) under <tmp>/outer, and "ob" only inside an OBB file at 4096 (its .txt entry skipped).
    static AssetBundleLoader NewBundleLoader(AssetBundleUnloadMode mode)
    {
        GameEntry entry = StartedGame.Ensure();
        // The mode goes into the folder name so the Late and Early loaders use separate files.
        string dir = Path.Combine(Path.GetTempPath(), "resource-tests-" + mode) + "/", b = "bundle assets/resources/other/";
        string[][] packs =
        {
            new[] { "outer/other.pck", "other", "assetbundles.unity3d\nAssetBundleManifest\n" + b + "box.prefab.unity3d : "
                + "assets/resources/other/mat.mat.unity3d, assets/resources/other/gone.unity3d\n" + b + "mat.mat.unity3d\n" + b
                + "nothing.mat.unity3d\nbundle assets/art/scene/map/town.unity.unity3d\0box.prefab.unity3d\n" + Box
                + "\0mat.mat.unity3d\n" + Mat + "\0nothing.mat.unity3d\nsomething" },
            new[] { "outer/scene.pck", "scene", "map/town.unity.unity3d\ntown" },
            new[] { "ob.pck", "ob", "cup.prefab.unity3d\nassets/resources/ob/cup.prefab" },
        };
        Directory.CreateDirectory(dir + "outer");
        foreach (string[] p in packs)
        {
            // A trailing NUL terminates the last entry like the others.
            File.WriteAllText(dir + p[0], p[2] + "\0");
            byte[] f = Encoding.ASCII.GetBytes(dir + p[0]), a = Encoding.ASCII.GetBytes(p[1]);
            // ob is opened as a backup package and the rest as normal packages; every open must
            // succeed.
            Assert.True(p[1] == "ob" ? AFileWrapper.exp_af_OpenBackupFilePackage(f, f.Length, a, a.Length) : AFileWrapper.exp_af_OpenFilePackage(f, f.Length, a, a.Length));
        }
        using (BinaryWriter w = new BinaryWriter(File.Create(dir + "main.obb")))
        {
            // The OBB begins with an int 0 and a count of 2 in network byte order, then one
            // 1032-byte record per entry with the name first and a flag at byte 1026 (16 for the
            // .pck, 0 for the .txt).
            w.Write(0);
            w.Write(IPAddress.HostToNetworkOrder(2));
            foreach (string name in new[] { "data/ob.pck", "data/ob.txt" })
            {
                byte[] n = new byte[1032];
                Encoding.UTF8.GetBytes(name).CopyTo(n, 0);
                n[1026] = (byte)(name.EndsWith(".pck") ? 16 : 0);
                w.Write(n);
            }
            // The pack's bytes go at offset 4096, where the loader reads them.
            w.Seek(4096, SeekOrigin.Begin);
            w.Write(File.ReadAllBytes(dir + "ob.pck"));
        }
        AssetBundleLoader loader = new AssetBundleLoader(entry, mode);
        // The middle folder does not exist, yet Init must still succeed from the outer folder and
        // the OBB.
        Assert.True(loader.Init(dir + "outer", dir + "none", dir + "main.obb"));
        return loader;
    }

    [Fact]
    public void LateBundlesLoadDependenciesLockAndDestroyTheirObjectsWhenUnusedAndReadTheObb()
    {
        AssetBundleLoader late = NewBundleLoader(AssetBundleUnloadMode.Late);
        // Box needs mat and gone, and no pack holds gone, so the request lists it as failed; in
        // Late mode unloading destroys the box object at once.
        LoadAssetObjRequest box = late.LoadAssetObject<GameObject>("Assets/Resources/Other/Box.prefab");
        Assert.Equal(new[] { "other/gone.unity3d" }, box.filesInPckFail);
        late.UnloadAssetObject(Box, box.obj);
        Assert.True(box.obj == null);
        // cup is only in the OBB's pack, so this load reads through it.
        Assert.Equal("cup", late.LoadAssetObject<GameObject>("assets/resources/ob/cup.prefab").obj.name);

        LoadAssetObjAsyncRequest async = late.LoadAssetObjectAsync<Material>(Mat);
        // While the async material load is pending, a synchronous load of the same asset reports
        // its bundle as locked.
        Assert.Equal(new[] { "other/mat.mat.unity3d" }, late.LoadAssetObject<Material>(Mat).filesInPckLocked);
        // The path's case differs from the pack entry yet town loads, while none.unity has no
        // bundle and its request names the missing file.
        LoadSceneAssetBundleAsyncRequest scene = late.LoadSceneAssetBundleAsync("assets/art/Scene/map/town.unity");
        LoadSceneAssetBundleAsyncRequest noScene = late.LoadSceneAssetBundleAsync("assets/art/Scene/map/none.unity");
        Step(4);
        Assert.True(async.obj is Material && scene.isDone && scene.filesInPckFail == null);
        // Once loaded, the sync load, the first async load and a second async request all share
        // one material.
        Assert.Same(async.obj, late.LoadAssetObject<Material>(Mat).obj);
        LoadAssetObjAsyncRequest again = late.LoadAssetObjectAsync<Material>(Mat);
        Step(2);
        Assert.Same(async.obj, again.obj);
        Assert.Equal(new[] { "scene/map/none.unity.unity3d" }, noScene.filesInPckFail);
    }

    [Fact]
    public void EarlyBundlesCountReferencesKeepObjectsAndTheBundleResourceLoaderCachesThem()
    {
        AssetBundleLoader early = NewBundleLoader(AssetBundleUnloadMode.Early);
        // Early mode keeps the object: three loads return the same one, and it is still alive
        // after three unloads.
        Func<Object> load = () => early.LoadAssetObject<GameObject>(Box).obj;
        Object box = load();
        Assert.Same(box, load());
        early.UnloadAssetObject(Box, box);
        Assert.Same(box, load());
        early.UnloadAssetObject(Box, box);
        early.UnloadAssetObject(Box, box);
        Assert.True(box != null);

        // Over a bundle loader, a Resources-style path gives an object distinct from the bundle's
        // box, cached under lower case; UnloadResources drops it, so the next load builds a new
        // one.
        ABResourcesLoader ab = new ABResourcesLoader { m_abLoader = early };
        GameObject cached = ab.LoadResources<GameObject>("Other/Box", ".prefab");
        Assert.NotSame(box, cached);
        Assert.Same(cached, ab.LoadResources<GameObject>("other/box", ".prefab"));
        ab.UnloadResources(cached);
        Assert.Null(ab.GetCache("other/box"));
        Assert.NotSame(cached, ab.LoadResources<GameObject>("other/box", ".prefab"));

        Waiter waiter = new Waiter();
        AsyncObjectQueue queue = new AsyncObjectQueue();
        // mat exists, nothing's bundle lacks its asset, and absent has no bundle; the waiter sees
        // absent fail first, then nothing, then mat loaded.
        foreach (string path in new[] { "other/mat", "other/nothing", "other/absent" })
            waiter.WaitforResource(queue, ab.AsyncLoadResources<Material>(path, ".mat", LoadPriority.eNormal));
        for (int i = 0; i < 5; i++)
        {
            ab.OnUpdate();
            queue.UpdateWaitResources();
            Step(1);
        }
        Assert.Equal("-other/absent-other/nothing+mat", waiter.done);
        UnloadSceneAssetBundleAsyncRequest unload = early.UnloadSceneAssetBundleAsync("assets/art/Scene/map/town.unity");
        Step(1);
        Assert.True(unload.isDone);
    }

    [Fact]
    public void LoadSceneWithoutPlayerHoldsSoundsAndCallsBackOnTheWorldMapOnlyAndClearSceneReleases()
    {
        StartedGame.Ensure();
        LuaState lua = LuaClient.Instance.Lua;
        // Global counters let the test count callback calls from C#.
        lua.DoString("sceneCalls = 0 function OnSceneTest() sceneCalls = sceneCalls + 1 end function SceneCalls() return sceneCalls end", "ResourceTests");
        string events = "";
        GlobalEventDispatcher d = GlobalEventDispatcher.Instance;
        GlobalEventDispatcher.CommonEvent2 onLoad = () => events += "load ";
        // activeSceneChanged passes the new scene second, so events logs each load followed by the
        // scene that became active.
        Action<Scene, Scene> onActive = (a, b) => events += b.name + " ";
        d.addEventListener(GlobalEvents.e_LoadScene, onLoad);
        SceneManager.activeSceneChanged += onActive;
        try
        {
            // Loading town fires e_LoadScene and activates town; during that load a 3D sound is
            // refused with 0.
            GameSceneManager.instance.LoadScene("town", lua.GetFunction("OnSceneTest"));
            Step(5);
            Assert.Equal("load town ", events);
            Assert.Equal(0, AudioManager.Instance.Play3DSound("tests/shot", Vector3.zero));
            GameSceneManager.instance.LoadScene("worldmap01", lua.GetFunction("OnSceneTest"));
            Step(5);
            Assert.Equal("load town load worldmap01 ", events);
            // Only the worldmap01 load called OnSceneTest.
            Assert.Equal(1L, Convert.ToInt64(lua.GetFunction("SceneCalls").Invoke()[0]));
        }
        finally
        {
            SceneManager.activeSceneChanged -= onActive;
            d.removeEventListener(GlobalEvents.e_LoadScene, onLoad);
            // Dispatched in finally so that later tests in the shared game do not start in the
            // loading state these loads began.
            d.dispatchEvent(GlobalEvents.e_LoadSceneFinished);
        }

        ResourcesManager.Instance.LoadGameObject("other/maincamera");
        GameObject go = new GameObject("listener");
        AudioListener own = AudioManager.Instance.GetComponent<AudioListener>();
        // SetListener disables the manager's own listener; ClearScene must enable it again,
        // disable go's, and empty the cache, including the maincamera loaded just above.
        AudioManager.Instance.SetListener(go);
        Assert.False(own.enabled);
        GameSceneManager.instance.ClearScene();
        Assert.True(own.enabled && !go.GetComponent<AudioListener>().enabled);
        Assert.Null(ResourcesManager.Instance.GetCache("other/maincamera"));
        Object.Destroy(go);
    }

    // AB mode: the scene's bundle is read from the scene pack, opened as CGame.InitAFilePacks opens it.
    [Fact]
    public void AbSceneLoadsItsBundleFromTheScenePackEachTime()
    {
        StartedGame.Ensure();
        LuaState lua = LuaClient.Instance.Lua;
        lua.DoString("abCalls = 0 function OnAbScene() abCalls = abCalls + 1 return abCalls end", "ResourceTests");
        // The pack is opened by a relative name with alias scene, the way the game opens its
        // packs.
        string pck = Path.Combine(GameEngine.Instance.DataMgr.OuterDataFullPath, "package/scene.pck");
        Directory.CreateDirectory(Path.GetDirectoryName(pck));
        File.WriteAllText(pck, "map/worldmap01.unity.unity3d\nworldmap01\0");
        byte[] name = Encoding.ASCII.GetBytes("package/scene.pck"), alias = Encoding.ASCII.GetBytes("scene");
        Assert.True(AFileWrapper.exp_af_OpenFilePackage(name, name.Length, alias, alias.Length));
        ResourcesManager.Instance.useABResources = true;
        try
        {
            GameSceneManager.instance.LoadScene("worldmap01", lua.GetFunction("OnAbScene"));
            Step(6);
            GameSceneManager.instance.LoadScene("worldmap01", lua.GetFunction("OnAbScene"));
            Step(6);
            // Each of the two loads calls OnAbScene once, and the direct invoke is the third call,
            // so 3 shows the bundle was loaded both times.
            Assert.Equal(3L, Convert.ToInt64(lua.GetFunction("OnAbScene").Invoke()[0]));
        }
        finally
        {
            // Restored in finally because the flag is shared by the whole started game.
            ResourcesManager.Instance.useABResources = false;
            GlobalEventDispatcher.Instance.dispatchEvent(GlobalEvents.e_LoadSceneFinished);
            File.Delete(pck);
        }
    }

    [Fact]
    public void PoolsReuseRecycledCopiesAndDestroyStrangersAndOverflow()
    {
        StartedGame.Ensure();
        GameObjectPool pool = GameObjectPool.Instance;
        GameObject proto = new GameObject("proto"), stray = new GameObject("stray");
        GameObject a = pool.Instantiate(proto), b;
        // Layer 8 lets the test see the recycle reset it to 0 under poolRoot; the next Instantiate
        // of proto returns a, active and unparented.
        a.layer = 8;
        pool.Recycle(a);
        Assert.True(!a.activeSelf && a.transform.parent.name == "poolRoot" && a.layer == 0);
        Assert.Same(a, pool.Instantiate(proto));
        Assert.True(a.activeSelf && a.transform.parent == null);
        // stray never came from the pool; after the size drops to 0, neither b nor a is kept, and
        // all three are destroyed.
        pool.Recycle(stray);
        b = pool.Instantiate(proto);
        pool.Recycle(b);
        pool.SetPoolSize(0);
        pool.Recycle(a);
        pool.SetPoolSize(100);

        TUnityObjectPool<Material> mats = TUnityObjectPool<Material>.instance;
        // A missing material gives null, a recycled rim is reused, and a copy made outside the
        // pool is destroyed when recycled.
        Assert.Null(mats.InstantiateObject("tests/none", ".mat"));
        Material m = mats.InstantiateObject("tests/rim", ".mat");
        mats.Recycle(m);
        Assert.Same(m, mats.InstantiateObject("tests/rim", ".mat"));
        Material other = Object.Instantiate(m);
        mats.Recycle(other);
        Step(1);
        // Destroy is deferred, so the step comes first; Unity's == null is true for destroyed
        // objects.
        Assert.True(stray == null && a == null && b == null && other == null && m != null);
        Object.Destroy(proto);
    }

    [Fact]
    public void AudioManagerFadesMusicMutesAndPlaysNearSounds()
    {
        StartedGame.Ensure();
        AudioManager am = AudioManager.Instance;
        AudioSource bgm = GameObject.Find("BGMPlayer").GetComponent<AudioSource>();
        // The BGM fades in: quiet after 3 frames, about half after 5 s, full after 10 s.
        am.PlayBGM("tests/m1");
        Step(3);
        Assert.True(bgm.isPlaying && bgm.clip.name == "m1" && bgm.volume < 0.1f);
        Step(10, 0.5f);
        Assert.InRange(bgm.volume, 0.4f, 0.6f);
        Step(10, 0.5f);
        Assert.Equal(1f, bgm.volume);
        // Switching tracks fades the old one out first: m1 is still the clip after 1.5 s and m2
        // plays after 3.5 s.
        am.PlayBGM("tests/m2");
        Step(3, 0.5f);
        Assert.True(bgm.clip.name == "m1" && bgm.volume < 0.9f);
        Step(4, 0.5f);
        Assert.True(bgm.isPlaying && bgm.clip.name == "m2");
        // Muting stops the BGM and refuses 3D sounds; unmuting resumes m2.
        am.isMute = true;
        Assert.True(!bgm.isPlaying && am.Play3DSound("tests/shot", Vector3.one) == 0);
        am.isMute = false;
        Step(3);
        Assert.True(bgm.isPlaying && bgm.clip.name == "m2");
        am.StopBGM(false);

        am.PlayUISound("tests/shot");
        Assert.Equal("shot", GameObject.Find("UIPlayer").GetComponent<AudioSource>().clip.name);
        // The far sound is refused with id 0, while nearer ones get nonzero ids that
        // is3DSoundPlaying and Stop3DSound take.
        Assert.Equal(0, am.Play3DSound("tests/shot", new Vector3(21, 0, 0), 100f));
        int shot = am.Play3DSound("tests/shot", new Vector3(19, 0, 0), 1f);
        int hum = am.Play3DSound("tests/hum_loop", Vector3.zero);
        Step(3);
        Assert.True(am.is3DSoundPlaying(shot) && am.is3DSoundPlaying(hum));
        // After 30 more frames the one-shot has ended, while the looping hum plays on until it is
        // stopped.
        Step(30);
        Assert.True(!am.is3DSoundPlaying(shot) && am.is3DSoundPlaying(hum));
        am.Stop3DSound(hum);
        Step(1);
        Assert.False(am.is3DSoundPlaying(hum));
    }
}

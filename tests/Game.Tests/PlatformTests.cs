/*
 * Runs quality, platform-SDK, notification and diagnostics checks inside the shared started game,
 * driving some of them through Lua snippets. The constructor snapshots every global setting the
 * tests change and hooks EngineHost.LogReceived. Dispose restores those settings, unhooks,
 * destroys root and steps one frame so Unity's deferred Destroy takes effect before the next test.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using Xunit;

// Quality, platform and SDK glue, diagnostics (J40-J42) in the started game; no Android: the Java bridge answers defaults.
[Collection(StartedGame.Name)]
public class PlatformTests : IDisposable
{
    /// <summary>
    /// Parent for components a test adds, such as fps, so that Dispose removes them in one go.
    /// </summary>
    readonly GameObject root = new GameObject("platform-tests");
    readonly List<string> logs = new List<string>();
    /// <summary>
    /// Taken at construction; xUnit builds a new instance per test, so each test restores exactly
    /// the values it found.
    /// </summary>
    readonly int quality = QualitySettings.GetQualityLevel(), frameRate = Application.targetFrameRate;
    readonly ShadowQuality shadows = QualitySettings.shadows;
    readonly int mipmap = QualitySettings.masterTextureLimit, lod = Shader.globalMaximumLOD, atlas = Game3DAbout.C3DGameAssist.maxAltasSize;

    public PlatformTests()
    {
        StartedGame.Ensure();
        // Collected so that J41 can check which Java bridge calls were attempted.
        EngineHost.LogReceived += OnLog;
    }

    void OnLog(LogType type, string text) => logs.Add(text);

    public void Dispose()
    {
        EngineHost.LogReceived -= OnLog;
        QualitySettings.SetQualityLevel(quality);
        QualitySettings.shadows = shadows;
        QualitySettings.masterTextureLimit = mipmap;
        Shader.globalMaximumLOD = lod;
        Game3DAbout.C3DGameAssist.maxAltasSize = atlas;
        Application.targetFrameRate = frameRate;
        UnityEngine.Object.Destroy(root);
        EngineHost.Step(Program.FrameTime);
    }

    static object[] Lua(string body)
    {
        LuaState lua = LuaClient.Instance.Lua;
        // Every call redefines the same global function, so only the latest body is ever invoked.
        lua.DoString("function PlatformTestProbe() " + body + " end", "PlatformTests");
        return lua.GetFunction("PlatformTestProbe").Invoke();
    }

    [Fact]
    public void J40_QualityFromLua_LevelsMapToLowMiddleHigh_AndEachSettingLands()
    {
        // Levels 0 to 3 are set in turn and the name is read after each; the expectation maps 0 to
        // low, 1 to middle, and both 2 and 3 to high. EnableShadow given a number must raise, so
        // pcall returns false.
        object[] r = Lua(@"
            local Q = CustomQualitySetting
            local names = {}
            for _, lv in ipairs({ 0, 1, 2, 3 }) do
                Q.SetQualityLevel(lv)
                names[#names + 1] = tostring(Q.GetQuality())
            end
            Q.EnableShadow(false)
            Q.SetMipmapLevel(1)
            Q.SetShaderLOD(300)
            Q.SetCombineTexSize(1024)
            local ok, err = pcall(Q.EnableShadow, 1)
            return table.concat(names, ' '), ok");

        Assert.Equal(new object[] { "low middle high high", false }, r);
        Assert.Equal(ShadowQuality.Disable, QualitySettings.shadows);
        Assert.Equal((1, 300, 1024), (QualitySettings.masterTextureLimit, Shader.globalMaximumLOD, Game3DAbout.C3DGameAssist.maxAltasSize));
        // EnableShadow(false) left shadows Disabled, so HardOnly shows that this call itself took
        // effect.
        Lua("CustomQualitySetting.EnableHardShadow(true)");
        Assert.Equal(ShadowQuality.HardOnly, QualitySettings.shadows);

        // The figures a level is picked from.
        Assert.True(SystemInfoUtil.GetAvailMemory() > 0);
    }

    [Fact]
    public void J41_NotificationTimeBeforeItIsSet_AndTheSignInSdkAnswersNotLoggedIn()
    {
        Assert.Equal("00:00:00", LocalNotificationManager.GetStringDateTime());

        // With no Android device, the SDK answers NOT_LOGGED_IN both in C# and, through tostring
        // of the enum, in Lua.
        Assert.Equal(PRIBERENPlatform.RESULT.NOT_LOGGED_IN, ChannelSdkManager.Login());
        object[] r = Lua(@"
            ChannelSdkManager.Init()
            local ok = pcall(ChannelSdkManager.CallCustomizedFunc, 1, 2)
            return tostring(ChannelSdkManager.Login()), tostring(ChannelSdkManager.GetLoginResult()), ok");

        Assert.Equal(new object[] { "NOT_LOGGED_IN", "NOT_LOGGED_IN", false }, r);
        // The log lines show that Init went through the bridge's plain static call and Login
        // through the one that returns a value.
        Assert.Contains("CallStatic :Init", logs);
        Assert.Contains("CallStaticWithReturnParam :Login", logs);
    }

    [Fact]
    public void J42_FpsAndItsColours_TickExpiry_UpdateHandlersOnce()
    {
        // Two fixed-length frames let CFps settle at about 30.
        EngineHost.Step(Program.FrameTime);
        EngineHost.Step(Program.FrameTime);
        Assert.InRange(CFps.FPS, 29.5f, 30.5f);

        // Adding fps sets the target rate to 100; its label colour then follows each step: 0 s and
        // 0.1 s give red, 0.02 s white, 0.04 s yellow.
        root.AddComponent<fps>();
        Assert.Equal(100, Application.targetFrameRate);
        var colours = new List<Color>();
        foreach (float dt in new[] { 0f, 0.02f, 0.04f, 0.1f })
        {
            EngineHost.Step(dt);
            colours.Add(GUI.skin.label.normal.textColor);
        }
        Assert.Equal(new[] { Color.red, Color.white, Color.yellow, Color.red }, colours);
        Assert.Equal(22, GUI.skin.label.fontSize);

        // The test expects a tick begun with 0.1 to be still live after a 0.25 step and expired
        // after a further 0.1 step.
        CRuntime runtime = new CRuntime();
        runtime.OnTickBegin(0.1f);
        EngineHost.Step(0.25f);
        Assert.False(runtime.IsTickExpire());
        EngineHost.Step(0.1f);
        Assert.True(runtime.IsTickExpire());

        int calls = 0;
        // One delegate is added twice but fires once, so a duplicate Add must not register a
        // second entry; after one Remove, the second OnUpdate adds no call.
        TempUpdateManager.CommonEvent count = dt => calls++;
        TempUpdateManager updates = new TempUpdateManager();
        updates.Add(count);
        updates.Add(count);
        updates.OnUpdate(0.1f);
        updates.Remove(count);
        updates.OnUpdate(0.1f);
        Assert.Equal(1, calls);
    }
}

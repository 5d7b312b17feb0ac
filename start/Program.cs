// The start: does what the boot scene and the player do, and no more. It points the engine stand-in
// at data/ and a writable persistent folder, creates the GameObject with GameEntry and the boot
// scene's inspector values, steps frames until Application.Quit or the frame count, then quits.
// Arguments: [frames (default 300)] [data folder (default ./data)] [persistent folder (default <tmp>/game-persistent)]
using System;
using System.IO;
using System.Runtime.InteropServices;
using UnityEngine;

public static class Program
{
    public const float FrameTime = 1.0f / 30;

    // The player's part: the folder that "assets://" stands for in the native library.
    [DllImport("AngelicaMobile")]
    static extern void exp_af_SetAssetsDir([MarshalAs(UnmanagedType.LPStr)] string dir);

    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        string data = args.Length > 1 ? args[1] : "data";
        string persistent = args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "game-persistent");
        Boot(data, persistent, true);
        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Step(FrameTime);
        }
        EngineHost.SendApplicationQuit();
        return 0;
    }

    // The boot scene: one GameObject holding GameEntry, its inspector values set before Awake.
    public static GameEntry Boot(string data, string persistent, bool unpackedDataOk)
    {
        data = Path.GetFullPath(data);
        string streamingAssets = Path.Combine(data, "StreamingAssets");
        EngineHost.SetPaths(data, streamingAssets, Path.GetFullPath(persistent), Path.Combine(data, "Resources"));
        exp_af_SetAssetsDir(streamingAssets);

        GameObject boot = new GameObject("GameEntry");
        boot.SetActive(false);
        GameEntry entry = boot.AddComponent<GameEntry>();
        entry.UnpackedDataOk = unpackedDataOk;
        boot.SetActive(true);
        return entry;
    }
}

// The start: does what the boot scene and the player do, and no more. It points the engine stand-in
// at data/ and a writable persistent folder, creates the GameObject with GameEntry and the boot
// scene's inspector values, steps frames until Application.Quit or the frame count, then quits.
// Arguments: [frames (default 300)] [data folder (default ./data)] [persistent folder (default <tmp>/game-persistent)]
using System;
using System.IO;
using UnityEngine;

static class Program
{
    static int Main(string[] args)
    {
        int frames = args.Length > 0 ? int.Parse(args[0]) : 300;
        string data = Path.GetFullPath(args.Length > 1 ? args[1] : "data");
        string persistent = Path.GetFullPath(args.Length > 2 ? args[2] : Path.Combine(Path.GetTempPath(), "game-persistent"));
        Directory.CreateDirectory(persistent);
        EngineHost.SetPaths(data, Path.Combine(data, "StreamingAssets"), persistent, Path.Combine(data, "Resources"));

        // the boot scene: one GameObject holding GameEntry, its inspector values set before Awake
        GameObject boot = new GameObject("GameEntry");
        boot.SetActive(false);
        GameEntry entry = boot.AddComponent<GameEntry>();
        entry.UnpackedDataOk = true;
        boot.SetActive(true);

        for (int i = 0; i < frames && !EngineHost.QuitRequested; i++)
        {
            EngineHost.Step(1.0f / 30);
        }
        EngineHost.SendApplicationQuit();
        return 0;
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

/// <summary>
/// The game started the way the start program starts it (Program.Boot on the repo's data/), once per
/// test run: the game's own singletons can't start twice in one process. Tests of jobs that run
/// inside the started game are in the collection Name and never reset the engine stand-in; the
/// quit comes last, in the collection QuitName.
/// </summary>
public static class StartedGame
{
    public const string Name = "~1 started game";
    public const string QuitName = "~2 quit";
    public static readonly string Data = Path.Combine(AppContext.BaseDirectory, "gamedata");
    public static readonly string Persistent = Path.Combine(Path.GetTempPath(), "game-tests-persistent");
    static bool s_booted;

    public static GameEntry Ensure()
    {
        if (!s_booted)
        {
            s_booted = true;
            EngineHost.Reset();
            // a fresh process has no packs open: close what plain tests opened
            AFileWrapper.exp_af_CloseAllFilePackages();
            Program.Boot(Data, Persistent, true);
            EngineHost.Step(Program.FrameTime);
        }
        Assert.True(GameEntry.Instance != null, "the started game was reset by another test");
        return GameEntry.Instance;
    }
}

[CollectionDefinition(StartedGame.Name)]
public class StartedGameCollection
{
}

[CollectionDefinition(StartedGame.QuitName)]
public class QuitCollection
{
}

// Collections run in name order, so the started game's ("~...") come after the tests that reset the engine.
public class ByNameOrderer : ITestCollectionOrderer
{
    public IEnumerable<ITestCollection> OrderTestCollections(IEnumerable<ITestCollection> collections)
    {
        return collections.OrderBy(c => c.DisplayName, StringComparer.Ordinal);
    }
}

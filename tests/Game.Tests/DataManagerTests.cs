/*
 * Checks CDataManager.InitPaths against a throwaway folder that stands in for all four engine
 * paths. The test seeds stale folders, a file and an unrelated folder, then checks which of them
 * survive and where the outer and inner data paths end up. Dispose puts back the engine paths
 * captured when the instance was made, then deletes the folder.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class DataManagerTests : IDisposable
{
    /// <summary>
    /// A new GUID per test instance, so no two runs share or inherit a folder.
    /// </summary>
    private readonly string m_root = Path.Combine(Path.GetTempPath(), "dm_" + Guid.NewGuid().ToString("N"));

    /// <summary>
    /// Read before the test calls SetPaths, so these are the values Dispose restores.
    /// </summary>
    private readonly string[] m_paths = { Application.dataPath, Application.streamingAssetsPath, Application.persistentDataPath, EngineHost.ResourcesPath };

    public void Dispose()
    {
        EngineHost.SetPaths(m_paths[0], m_paths[1], m_paths[2], m_paths[3]);
        Directory.Delete(m_root, true);
    }

    [Fact]
    public void InitPathsMakesTheOuterFolderAndDropsStaleOnes()
    {
        foreach (string dir in new[] { "code_outlived0", "code_outlived1", "code_outlived7", "other" })
        {
            Directory.CreateDirectory(Path.Combine(m_root, dir));
        }
        File.WriteAllText(Path.Combine(m_root, "code_outlived3"), "a file is kept");
        EngineHost.SetPaths(m_root, m_root, m_root, m_root);

        CDataManager data = new CDataManager();
        data.InitPaths();

        Assert.False(Directory.Exists(Path.Combine(m_root, "code_outlived0")));
        Assert.False(Directory.Exists(Path.Combine(m_root, "code_outlived7")));
        Assert.True(File.Exists(Path.Combine(m_root, "code_outlived3")));
        Assert.True(Directory.Exists(Path.Combine(m_root, "other")));
        // The test expects code_outlived1 to be the one kept and the outer data path to be its pc
        // subfolder.
        Assert.Equal(Path.Combine(m_root, "code_outlived1/pc"), data.OuterDataFullPath);
        Assert.True(Directory.Exists(Path.Combine(data.OuterDataFullPath, "serverlist")));
        Assert.Equal("assets://res_base", data.InnerDataFullPath);
    }
}

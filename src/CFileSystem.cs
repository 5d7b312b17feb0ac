using System;
using System.IO;

public static class CFileSystem
{
    /// <summary>
    /// Calls back for every file and folder directly inside dir, with its full path. The entries are
    /// listed first, so the callback may delete them.
    /// </summary>
    public static void TraverseDir(string dir, Action<string, bool> callback)
    {
        foreach (string path in Directory.GetFileSystemEntries(dir))
        {
            callback(path, Directory.Exists(path));
        }
    }
}

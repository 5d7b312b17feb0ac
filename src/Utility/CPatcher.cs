using System.Collections;
using System.IO;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Copies a resource version's files into OuterDataFullPath, one per frame, and only then writes
    /// that version into patcher/config/game_ver.sw, so a copy cut short is done again on the next start.
    /// </summary>
    public class CPatcher : Singleton<CPatcher>
    {
        public const string VersionFile = "patcher/config/game_ver.sw";

        public IEnumerable Patch(string filesDir, int version)
        {
            string outer = GameEngine.Instance.DataMgr.OuterDataFullPath;
            foreach (string file in Directory.GetFiles(filesDir, "*", SearchOption.AllDirectories))
            {
                string target = Path.Combine(outer, Path.GetRelativePath(filesDir, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
                Debug.Log("Patched " + target);
                yield return null;
            }
            string verFile = Path.Combine(outer, VersionFile);
            Directory.CreateDirectory(Path.GetDirectoryName(verFile));
            File.WriteAllText(verFile, version.ToString());
        }

        public void Release()
        {
            // Nothing stays open between patches.
        }
    }
}

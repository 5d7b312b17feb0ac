using System.Collections;
using System.IO;
using UnityEngine;

namespace Utility
{
    /// <summary>
    /// Checks the update source named by update_source in the platform config (a folder, relative
    /// to the streaming assets): exe_ver.sw holds the newest program version, game_ver.sw the newest
    /// resource version, whose files lie in a folder named after it, laid out as under
    /// OuterDataFullPath.
    /// </summary>
    public class GameUpdateManager : Singleton<GameUpdateManager>
    {
        public bool noResourceUpdate = false;
        public bool noProgramUpdate = false;

        public IEnumerable UpdateCoroutine()
        {
            if (noProgramUpdate && noResourceUpdate)
            {
                yield break;
            }
            string source = Path.Combine(Application.streamingAssetsPath, PlatformConfig.GetConfig("update_source"));

            if (!noProgramUpdate)
            {
                int programVersion = int.Parse(File.ReadAllText(Path.Combine(source, "exe_ver.sw")));
                // A program cannot replace itself: the player has to install the new one.
                if (programVersion > ProgramUpdate.GetProgramCurrentVersion())
                {
                    Debug.LogError(string.Format("Program version {0} is out of date, install version {1}", ProgramUpdate.GetProgramCurrentVersion(), programVersion));
                }
            }

            if (!noResourceUpdate)
            {
                int resVersion = int.Parse(File.ReadAllText(Path.Combine(source, "game_ver.sw")));
                int current = ResourceUpdate.LoadResBaseVersion();
                if (resVersion > current)
                {
                    Debug.Log(string.Format("Resource update {0} -> {1}", current, resVersion));
                    foreach (object item in CPatcher.instance.Patch(Path.Combine(source, resVersion.ToString()), resVersion))
                    {
                        yield return item;
                    }
                }
            }
        }
    }
}

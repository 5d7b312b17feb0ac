using System.IO;
using UnityEngine;

namespace Utility
{
    public static class ResourceUpdate
    {
        /// <summary>
        /// The resource version in use: the one the patcher wrote under OuterDataFullPath, else the
        /// base version shipped at the same place under the streaming assets' res_base.
        /// </summary>
        public static int LoadResBaseVersion()
        {
            CDataManager dataMgr = GameEngine.Instance.DataMgr;
            string file = Path.Combine(dataMgr.OuterDataFullPath, CPatcher.VersionFile);
            if (!File.Exists(file))
            {
                file = Path.Combine(Application.streamingAssetsPath, dataMgr.InnerDataPath, CPatcher.VersionFile);
            }
            return int.Parse(File.ReadAllText(file));
        }
    }
}

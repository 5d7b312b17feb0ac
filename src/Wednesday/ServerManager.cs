using System.IO;
using UnityEngine;

namespace Wednesday
{
    /// <summary>
    /// Brings the server list, the file named by server_list_source in the platform config (relative
    /// to the streaming assets), into CDataManager.ServerListPath.
    /// </summary>
    public class ServerManager
    {
        string m_source;

        public bool Init()
        {
            string source = PlatformConfig.GetConfig("server_list_source");
            if (source == null)
            {
                return false;
            }
            m_source = Path.Combine(Application.streamingAssetsPath, source);
            return File.Exists(m_source);
        }

        public void UpdateServerList()
        {
            string target = Path.Combine(GameEngine.Instance.DataMgr.ServerListPath, Path.GetFileName(m_source));
            File.Copy(m_source, target, true);
            Debug.Log("Server list: " + target);
        }
    }
}

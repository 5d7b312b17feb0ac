/*
 * Supplies the network client layer with callbacks and local data. An outdated client, a send
 * timeout and a timeout reset each call GameEntry.ConnectServer with a distinct code. Maintenance
 * and kick events go to their own GameEntry handlers, and each received game protocol is handed to
 * CGameSession. The remaining members answer queries: wall-clock time, random numbers, the client
 * ID from platform configuration, and the program and resource versions as Octets.
 */
using System;
using System.Xml;
using UnityEngine;
using LANRAREL.Common;
using LANRAREL.IO;

namespace LANRAREL
{
    /// <summary>
    /// 客户端绑定
    /// </summary>
    public class GameClientNet : IGameClient
    {
        System.Random _rand = new System.Random(); //随机数   

        public GameClientNet()
        {
        }

        #region IGameClient 成员
        /// <summary>
        /// 客户端版本过期
        /// </summary>
        public void OnClientOutOfDate()
        {
            GameEntry.Instance.ConnectServer(3);
        }

        /// <summary>
        /// 服务器维护
        /// </summary>
        /// <param name="info"></param>
        public void OnServerMaintaining(Octets info)
        {
            // The maintenance message is passed on as the text from Octets.ToString.
            GameEntry.Instance.MaintainServer(5, info.ToString());
        }

        /// <summary>
        /// 认证失败
        /// </summary>
        public void OnAuthFailed()
        {
            
        }    

        /// <summary>
        /// 发送协议超时
        /// </summary>
        public void OnSendGameProtocolTimeout()
        {
            GameEntry.Instance.ConnectServer(2);
        }

        /// <summary>
        /// 重置
        /// </summary>
        public void OnTimeoutClear()
        {
            GameEntry.Instance.ConnectServer(4);
        }

        /// <summary>
        /// 踢人操作
        /// </summary>
        /// <param name="reason"></param>
        public void OnKickout(int reason)
        {
            GameEntry.Instance.KickoutPlayer(reason);
        }

        /// <summary>
        /// 重新加载场景
        /// </summary>
        public void DoReload()
        {
            GameEntry.Instance.ReloadScene();
        }

        /// <summary>
        /// 接受协议
        /// </summary>
        /// <param name="lua_prot"></param>
        public void OnRecvGameProtocol(Octets lua_prot)
        {
            // Received bytes go to CGameSession.AddProtocol unchanged.
            CGameSession.AddProtocol(lua_prot);
        }

        /// <summary>
        /// Unix epoch in UTC, the base for both time queries.
        /// </summary>
        DateTime _epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// 获取时间
        /// </summary>
        /// <returns></returns>
        public int GetLocalTime()
        {
            // Whole seconds since the epoch, truncated by the int cast.
            return (int)(DateTime.UtcNow - _epoch).TotalSeconds;
        }

        /// <summary>
        /// 得到当前时间（微秒）
        /// </summary>
        /// <returns></returns>
        public long GetLocalTimeInMicroSec()
        {
            // Millisecond precision scaled up, so the last three digits are always zero: 1500.7 ms
            // becomes 1500 and then 1500000.
            long time = (long)(DateTime.UtcNow - _epoch).TotalMilliseconds;
            return time * 1000;
        }

        /// <summary>
        /// 得到设备ID
        /// </summary>
        /// <returns></returns>
        public string GetDeviceID()
        {
            return string.Empty;
        }

        /// <summary>
        /// 随机数
        /// </summary>
        /// <returns></returns>
        public int RandomInt()
        {
            // Non-negative and below int.MaxValue, from one generator seeded when this object is
            // built.
            return _rand.Next();
        }

        /// <summary>
        /// 获取客户端id
        /// </summary>
        /// <returns></returns>
        public Octets GetClientId()
        {
            XmlNode node;
            PlatformConfig.GetAllConfig(out node);
            // The client ID is the Value of the configuration node returned through the out
            // parameter.
            return new Octets(node.Value);
        }

        /// <summary>
        /// 获取应用镜像版本号
        /// </summary>
        /// <returns></returns>
        public Octets GetExeVer()
        {
            // The current program version is turned into text before wrapping.
            return new Octets(ProgramUpdate.GetProgramCurrentVersion().ToString());
        }

        /// <summary>
        /// 获取资源包版本号
        /// </summary>
        /// <returns></returns>
        public Octets GetResVer()
        {
            return new Octets(GameEntry.Instance.resBase);
        }
        #endregion
    }
}

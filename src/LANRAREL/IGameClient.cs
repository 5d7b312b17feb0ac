using LANRAREL.Common;

namespace LANRAREL
{
    /// <summary>
    /// What the network library asks of the game and tells it. The outcomes are called on the network
    /// thread, except OnRecvGameProtocol, OnSendGameProtocolTimeout and OnTimeoutClear (NetwokManager.Tick).
    /// </summary>
    public interface IGameClient
    {
        void OnClientOutOfDate();
        void OnServerMaintaining(Octets info);
        void OnAuthFailed();
        void OnSendGameProtocolTimeout();
        void OnTimeoutClear();
        void OnKickout(int reason);
        void DoReload();
        void OnRecvGameProtocol(Octets data);
        int GetLocalTime();
        long GetLocalTimeInMicroSec();
        string GetDeviceID();
        int RandomInt();
        Octets GetClientId();
        Octets GetExeVer();
        Octets GetResVer();
    }
}

using LANRAREL;
using LANRAREL.IO;

/// <summary>
/// The game's door to the network: Init starts the network thread, Open logs in to the game server
/// through LANRAREL.Connection, Tick hands what arrived to CallBack on the main thread.
/// </summary>
public class NetwokManager
{
    static NetwokManager instance = new NetwokManager();

    public IGameClient CallBack = new GameClientNet(); // CGameSession.Init opens without setting it

    public static NetwokManager Instance
    {
        get { return instance; }
    }

    public void Init()
    {
        PollIO.Start();
    }

    public void Open(string ip, ushort port, string user, string password, string statusdIp, ushort statusdPort)
    {
        Connection.GetInstance().Open(CallBack, ip, port, user, password, statusdIp, statusdPort);
    }

    public void Tick(float deltaTime)
    {
        Connection.GetInstance().Tick();
    }

    public void Close()
    {
        Connection.GetInstance().Close();
    }

    public void DeInit()
    {
        PollIO.Stop();
    }
}

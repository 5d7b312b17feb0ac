using System.Linq;
using System.Net;
using System.Net.Sockets;
using GameServer;
using LANRAREL;
using UnityEngine;
using Xunit;

// The started game logs in to the server stand-in through CGameSession as Lua does: game protocols
// come back to Lua, and the server's commands reach Lua through GameEntry's flags.
[Collection(StartedGame.Name)]
public class SessionTests
{
    static ushort s_port;

    // The stand-in server on a free loopback port (TCP and UDP).
    internal static Server Start()
    {
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        s_port = (ushort)((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Server server = new Server();
        server.Start(s_port, s_port, "tester", "secret");
        return server;
    }

    internal static void LogIn()
    {
        UIUtil.GetGameSession().LoginServer("127.0.0.1", s_port, "tester", "secret", "127.0.0.1", s_port);
    }

    [Fact]
    public void J17_LogInThenGameProtocolsComeBackToLuaInOrder()
    {
        StartedGame.Ensure();
        LuaClient.Instance.Lua.DoString("function DeserializeAndProcessCommand(self, data) print('got ' .. tostring(self) .. ' ' .. data) end");
        CGameSession session = UIUtil.GetGameSession();
        Server server = Start();
        try
        {
            using (LogLines lines = new LogLines())
            {
                LogIn();
                Assert.True(LogLines.Until(session.IsConnected));
                session.SendGameProtocol("abc", "1:2", "");
                session.SendGameProtocol("de", "", "3");
                Assert.True(LogLines.Until(() => lines.Lines.Contains("got nil de")));
                Assert.Equal(new[] { "got nil abc", "got nil de" }, lines.Lines.Where(t => t.StartsWith("got ")));
            }
        }
        finally
        {
            session.Close();
            server.Stop();
        }
    }

    // The game's own client, on a clock that only the test moves.
    class StoppedClock : GameClientNet, IGameClient
    {
        public int Now;

        public new int GetLocalTime() { return Now; }
    }

    [Fact]
    public void J18_ServerCommandsAndTheSendTimeoutReachLuaThroughGameEntry()
    {
        StartedGame.Ensure();
        CGameSession session = UIUtil.GetGameSession();
        GameClientNet game = session.CallBack;
        StoppedClock clock = new StoppedClock();
        session.CallBack = clock;
        Server server = Start();
        try
        {
            using (LogLines lines = new LogLines())
            {
                LogIn();
                Assert.True(LogLines.Until(session.IsConnected));
                server.Maintain("back soon");
                Assert.True(LogLines.Until(() => lines.Lines.Contains("NET_SERVER_MAINTAINING")));
                server.Reload();
                Assert.True(LogLines.Until(() => lines.Lines.Contains("[lua] NetworkCmdEventMgr.Reload()")));
                server.Kick(7);
                Assert.True(LogLines.Until(() => lines.Lines.Contains("[lua] NetworkCmdEventMgr.ServerKickOut(7)") && !session.IsConnected()));

                // Unanswered for 10 s of the client's clock, a game protocol times out, but not while the game is paused.
                EngineHost.SendApplicationPause(true);
                session.SendGameProtocol("lost", "", "");
                clock.Now += 10;
                LogLines.Until(() => false, 5);
                Assert.Contains("****** game pause state: True", lines.Lines);
                Assert.DoesNotContain("[lua] NetworkCmdEventMgr.ServerFunc(2)", lines.Lines);
                EngineHost.SendApplicationPause(false);
                clock.Now += 10;
                Assert.True(LogLines.Until(() => lines.Lines.Contains("[lua] NetworkCmdEventMgr.ServerFunc(2)")));

                // The next answer clears the timeout; this server finds the program out of date.
                server.ExeVer = "9";
                LogIn();
                Assert.True(LogLines.Until(() => lines.Lines.Contains("NET_SERVER_CLIENT_OUTDATE") && lines.Lines.Contains("[lua] NetworkCmdEventMgr.ServerFunc(4)")));
                Assert.False(session.IsConnected());
            }
        }
        finally
        {
            session.CallBack = game;
            session.Close();
            server.Stop();
        }
    }
}

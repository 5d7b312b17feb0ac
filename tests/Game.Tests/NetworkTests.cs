/*
 * Checks the client networking layer three ways. An ARCFOUR pair keyed alike must undo each other,
 * several wire types must survive one marshal and unmarshal round trip, and a login with a wrong
 * password must end in OnAuthFailed with no established connection. The login test uses Open to
 * start a local Server and point the NetwokManager singleton at a TestClient. Until then polls
 * while ticking the manager, and Close runs in finally so a failed assertion still tears down
 * both.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using GameServer;
using LANRAREL;
using LANRAREL.Common;
using LANRAREL.Common.Security;
using LANRAREL.Rpcdata;
using Xunit;

public class NetworkTests
{
    /// <summary>
    /// A callback sink where only OnAuthFailed records anything; the identity and version getters
    /// return fixed values, so every run presents the same client.
    /// </summary>
    class TestClient : IGameClient
    {
        /// <summary>
        /// volatile so that a write made on another thread is seen by the loop in Until on the test
        /// thread.
        /// </summary>
        public volatile bool authFailed;

        public void OnClientOutOfDate() { }
        public void OnServerMaintaining(Octets info) { }
        public void OnAuthFailed() { authFailed = true; }
        public void OnSendGameProtocolTimeout() { }
        public void OnTimeoutClear() { }
        public void OnKickout(int reason) { }
        public void DoReload() { }
        public void OnRecvGameProtocol(Octets data) { }
        public int GetLocalTime() { return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds(); }
        /// <summary>
        /// Built from milliseconds, so the last three digits are always zero; for example, 1234 ms
        /// gives 1234000.
        /// </summary>
        public long GetLocalTimeInMicroSec() { return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() * 1000; }
        public string GetDeviceID() { return "device-1"; }
        public int RandomInt() { return 42; }
        public Octets GetClientId() { return new Octets("client-1"); }
        public Octets GetExeVer() { return new Octets("1.0"); }
        public Octets GetResVer() { return new Octets("7"); }
    }

    [Fact]
    public void ARCFourKeyedAlikeGivesTheTextBack()
    {
        Security enc = Security.Create(Security.ARCFOUR);
        enc.SetParameter(new Octets("key"));
        // The clone is taken before enc.Update advances the keystream, so dec starts from the same
        // keyed state; RC4 applies the same XOR keystream to encrypt and to decrypt.
        Security dec = (Security)enc.Clone();
        Octets text = enc.Update(new Octets("hello, world"));
        Assert.NotEqual("hello, world", text.ToString());
        Assert.Equal("hello, world", dec.Update(text).ToString());
    }

    [Fact]
    public void WireClassesMarshalRoundTrip()
    {
        Challenge challenge = new Challenge();
        challenge.server_rand1 = new Octets("nonce");
        C2SGameProtocol game = new C2SGameProtocol();
        game.data = new Octets(new string('x', 300));
        ByteVector bytes = new ByteVector();
        bytes.Add((byte)1);
        bytes.Add((byte)255);
        LongVector longs = new LongVector();
        longs.Add(-5L);
        longs.Add(long.MaxValue);

        // All four values go into one stream, which is wrapped in a fresh OctetsStream for
        // reading, so each unmarshal must consume exactly its item's bytes in the same order or
        // every later field shifts.
        OctetsStream os = new OctetsStream(new OctetsStream().marshal(challenge).marshal(game).marshal(bytes).marshal(longs));
        Challenge challenge2 = new Challenge();
        C2SGameProtocol game2 = new C2SGameProtocol();
        ByteVector bytes2 = new ByteVector();
        LongVector longs2 = new LongVector();
        os.unmarshal(challenge2).unmarshal(game2).unmarshal(bytes2).unmarshal(longs2);

        Assert.Equal("nonce", challenge2.server_rand1.ToString());
        Assert.Equal(game.data.ToString(), game2.data.ToString());
        // 255 and long.MaxValue check the top of each element range.
        Assert.Equal(new object[] { (byte)1, (byte)255 }, bytes2.ToArray());
        Assert.Equal(new object[] { -5L, long.MaxValue }, longs2.ToArray());
    }

    [Fact]
    public void LogInWithAWrongPasswordFails()
    {
        TestClient client = new TestClient();
        Server server = Open(client, "wrong");
        try
        {
            Assert.True(Until(() => client.authFailed));
            Assert.False(Connection.GetInstance().IsEstablished());
        }
        finally
        {
            Close(server);
        }
    }

    // The stand-in server on a free loopback port (TCP and UDP), and the client logging in to it.
    static Server Open(TestClient client, string password)
    {
        // Port 0 lets the OS pick a free port, and the listener is stopped so that Server can bind
        // that number for both TCP and UDP.
        TcpListener l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        int port = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Server server = new Server();
        server.Start(port, port, "tester", "secret");
        NetwokManager.Instance.CallBack = client;
        NetwokManager.Instance.Init();
        // The user name matches the one the server started with, so only the password decides the
        // outcome.
        NetwokManager.Instance.Open("127.0.0.1", (ushort)port, "tester", password, "127.0.0.1", (ushort)port);
        return server;
    }

    static void Close(Server server)
    {
        NetwokManager.Instance.Close();
        NetwokManager.Instance.DeInit();
        server.Stop();
    }

    static bool Until(Func<bool> done)
    {
        // Polls up to 500 times at 10 ms each, about five seconds, ticking the manager by 0.01
        // between checks; returning done() once more lets a success on the last pass count.
        for (int i = 0; i < 500 && !done(); i++)
        {
            Thread.Sleep(10);
            NetwokManager.Instance.Tick(0.01f);
        }
        return done();
    }
}

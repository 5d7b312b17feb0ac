/*
 * Open ends any earlier link through Close and starts two sessions: a GameSession to HostName:Port
 * and a plain NetSession to the status address. Network-thread callbacks record the session,
 * answer the login, count every received protocol and queue game data under a lock. Tick, called
 * repeatedly on the game thread after Open, hands that data to the client, decides the send
 * timeout from the count and sends status pings.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LANRAREL.Common;
using LANRAREL.Common.Security;
using LANRAREL.IO;

namespace LANRAREL
{
    /// <summary>
    /// The link to the game server (TCP) and to its status address (UDP pings). The login: the server
    /// sends Challenge on connect, the client answers Response, the server replies LoginResult. The
    /// client's frames after Response and the server's after LoginResult OK go through ARCFourSecurity,
    /// keyed with Digest(password, server_rand1, client_rand, use): use 1 client to server, 2 the other
    /// way. Network-thread events reach the IGameClient at once; game protocols, the send timeout and
    /// its clearing in Tick.
    /// </summary>
    public class Connection : Manager
    {
        static Connection instance = new Connection();

        const int SEND_TIMEOUT = 10; // seconds without an answer after a game protocol was sent

        IGameClient client;
        string user, password;
        /// <summary>
        /// Raised by every Close, and so by every Open. Each GameSession keeps the value it was
        /// made with, and OnAddSession closes one whose value is stale, so a connect that completes
        /// after a newer Open or Close never becomes the session.
        /// </summary>
        int gen;
        /// <summary>
        /// Volatile because the network thread sets it in OnAddSession and OnDelSession while the
        /// game thread reads it when sending.
        /// </summary>
        volatile NetSession session;
        volatile bool established;
        /// <summary>
        /// Kept from Challenge so LoginResult can key the input cipher with the same values as the
        /// Response.
        /// </summary>
        Octets nonce;
        int clientRand;
        Queue<Octets> received = new Queue<Octets>();
        /// <summary>
        /// recvCount counts every protocol from the current session. recvAtSend is its value when
        /// the pending send started, and any difference seen in Tick counts as an answer.
        /// </summary>
        int recvCount, recvAtSend, sendTime;
        /// <summary>
        /// pending means a send awaits an answer; timedOut means the timeout callback fired and has
        /// not been cleared; paused means Tick still delivers data but skips the timeout and the
        /// ping.
        /// </summary>
        bool pending, timedOut, paused;
        long lastPing;
        StatusLink status = new StatusLink();

        class GameSession : NetSession
        {
            public int gen;

            public GameSession(Manager manager, int gen) : base(manager)
            {
                this.gen = gen;
            }
        }

        class StatusLink : Manager
        {
            public volatile NetSession session;
            public volatile int latency;
            public IGameClient client;

            public override void OnAddSession(NetSession s)
            {
                session = s;
            }

            public override void OnRecvProtocol(NetSession s, Protocol p)
            {
                // The cast needs every protocol on this link to be a StatusPing. The echoed
                // microsecond time gives milliseconds: a ping sent at 5,000,000 and read at
                // 5,042,000 gives 42.
                latency = (int)((client.GetLocalTimeInMicroSec() - ((StatusPing)p).time) / 1000);
            }
        }

        public static Connection GetInstance()
        {
            return instance;
        }

        public static Octets Digest(string password, Octets serverRand, int clientRand, byte use)
        {
            OctetsStream os = new OctetsStream();
            os.marshal(serverRand).marshal(clientRand).marshal(use);
            // The key is the password's UTF-8 bytes. The message is serverRand with its compact
            // size, then clientRand as 4 big-endian bytes, then use as one byte. The span stops at
            // size() because the buffer has spare room.
            byte[] h = HMACSHA256.HashData(Encoding.UTF8.GetBytes(password), new ReadOnlySpan<byte>(os.buffer(), 0, os.size()));
            return new Octets(h, 0, h.Length);
        }

        public static Security NewSecurity(string password, Octets serverRand, int clientRand, byte use)
        {
            Security sec = Security.Create(Security.ARCFOUR);
            sec.SetParameter(Digest(password, serverRand, clientRand, use));
            return sec;
        }

        public void Open(IGameClient client, string ip, ushort port, string user, string password, string statusIp, ushort statusPort)
        {
            // Close runs first so gen is raised before the new GameSession captures it.
            Close();
            this.client = client;
            this.user = user;
            this.password = password;
            HostName = ip;
            Port = port;
            // session stays null until OnAddSession accepts this one, and established stays false
            // until LoginResult is OK.
            ActiveIO.Open(new GameSession(this, gen), this, false);
            status.client = client;
            status.HostName = statusIp;
            status.Port = statusPort;
            ActiveIO.Open(new NetSession(status), status, true);
        }

        public void Close()
        {
            ++gen;
            NetSession s = session;
            session = null;
            established = false;
            if (s != null)
            {
                s.Close();
            }
            s = status.session;
            status.session = null;
            if (s != null)
            {
                s.Close();
            }
            lock (received)
            {
                received.Clear();
            }
            pending = false;
            status.latency = 0;
        }

        public void Pause(bool pause)
        {
            paused = pause;
            if (!pause && client != null)
            {
                // Restarts the timeout clock so time spent paused does not count toward
                // SEND_TIMEOUT.
                sendTime = client.GetLocalTime();
            }
        }

        public void SendGameProtocol(Octets data, LongVector roles, LongVector camps)
        {
            NetSession s = session;
            if (established && s != null)
            {
                ClientGameProtocol p = new ClientGameProtocol();
                p.body.data = data;
                p.roles = roles;
                p.camps = camps;
                s.Send(p);
            }
            else
            {
                Console.WriteLine("Connection: not established, game protocol dropped");
            }
            // Runs even when the protocol was dropped, and only the first unanswered send sets
            // sendTime: sent at 100 with nothing received, a Tick at 110 times out however many
            // sends followed.
            if (!pending && client != null)
            {
                pending = true;
                sendTime = client.GetLocalTime();
                recvAtSend = recvCount;
            }
        }

        public bool IsEstablished()
        {
            return established;
        }

        public int GetLatency()
        {
            return status.latency;
        }

        public void Tick()
        {
            if (client == null)
            {
                return;
            }
            Octets[] got;
            lock (received)
            {
                // Copied out under the lock so the client's handlers run without holding it while
                // the network thread queues more.
                got = received.ToArray();
                received.Clear();
            }
            foreach (Octets data in got)
            {
                client.OnRecvGameProtocol(data);
            }
            if (paused)
            {
                return;
            }
            // Any protocol received since the send counts as an answer, not only game data.
            if (Volatile.Read(ref recvCount) != recvAtSend)
            {
                pending = false;
                if (timedOut)
                {
                    timedOut = false;
                    client.OnTimeoutClear();
                }
            }
            else if (pending && !timedOut && client.GetLocalTime() - sendTime >= SEND_TIMEOUT)
            {
                // timedOut makes the callback fire once until an answer clears it.
                timedOut = true;
                client.OnSendGameProtocolTimeout();
            }
            long now = client.GetLocalTimeInMicroSec();
            NetSession st = status.session;
            if (st != null && now - lastPing >= 1000000)
            {
                lastPing = now;
                StatusPing ping = new StatusPing();
                ping.time = now;
                st.Send(ping);
            }
        }

        public override void OnAddSession(NetSession s)
        {
            if (((GameSession)s).gen != gen)
            {
                s.Close();
                return;
            }
            session = s;
        }

        public override void OnDelSession(NetSession s)
        {
            if (s == session)
            {
                session = null;
                established = false;
                Console.WriteLine("Connection: closed");
            }
        }

        public override void OnAbortSession(NetSession s)
        {
            Console.WriteLine("Connection: connect to {0}:{1} failed", HostName, Port);
        }

        public override void OnRecvProtocol(NetSession s, Protocol p)
        {
            // Drops protocols from any session other than the current one, so they neither count
            // as answers nor reach the client.
            if (s != session)
            {
                return;
            }
            Interlocked.Increment(ref recvCount);
            switch (p.type)
            {
                case Challenge.PROTOCOL_TYPE:
                    nonce = ((Challenge)p).server_rand1;
                    clientRand = client.RandomInt();
                    Response r = new Response();
                    r.user = new Octets(user);
                    r.key = Digest(password, nonce, clientRand, 0);
                    r.client_rand = clientRand;
                    r.client_id = client.GetClientId();
                    r.exe_ver = client.GetExeVer();
                    r.res_ver = client.GetResVer();
                    r.device_id = new Octets(client.GetDeviceID());
                    s.Send(r);
                    s.SetOSecurity(NewSecurity(password, nonce, clientRand, 1));
                    break;
                case LoginResult.PROTOCOL_TYPE:
                    int ret = ((LoginResult)p).retcode;
                    // Only OK sets established. AUTH_FAILED calls OnAuthFailed and any other code
                    // calls OnClientOutOfDate, and in both cases game protocols keep being
                    // dropped.
                    if (ret == LoginResult.OK)
                    {
                        s.SetISecurity(NewSecurity(password, nonce, clientRand, 2));
                        established = true;
                    }
                    else if (ret == LoginResult.AUTH_FAILED)
                    {
                        client.OnAuthFailed();
                    }
                    else
                    {
                        client.OnClientOutOfDate();
                    }
                    break;
                case ServerGameProtocol.PROTOCOL_TYPE:
                    lock (received)
                    {
                        // Queued rather than delivered, so the client sees game data only in Tick
                        // on the game thread.
                        received.Enqueue(((ServerGameProtocol)p).data);
                    }
                    break;
                case Kickout.PROTOCOL_TYPE:
                    client.OnKickout(((Kickout)p).reason);
                    break;
                case ServerMaintain.PROTOCOL_TYPE:
                    client.OnServerMaintaining(((ServerMaintain)p).info);
                    break;
                case ServerReload.PROTOCOL_TYPE:
                    client.DoReload();
                    break;
            }
        }
    }
}

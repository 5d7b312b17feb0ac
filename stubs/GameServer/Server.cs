// Stand-in for the game server: loopback only, speaking the client's own LANRAREL wire format.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading;
using LANRAREL;
using LANRAREL.Common;
using LANRAREL.IO;

namespace GameServer
{
    // Accepts game connections on a TCP port: sends Challenge, checks the Response against the one
    // account it was given (and ExeVer when set), answers LoginResult, then echoes each game protocol's
    // data back as a ServerGameProtocol. Echoes every datagram on the UDP (status) port as it came.
    // Kick, Maintain and Reload go to every logged-in client.
    public class Server : Manager
    {
        public string ExeVer;       // when set, a login with another exe version is out of date

        string user, password;
        TcpListener listener;
        UdpClient udp;
        List<Client> clients = new List<Client>();

        class Client : NetSession
        {
            public Octets nonce;
            public bool logged;

            public Client(Manager manager) : base(manager)
            {
            }
        }

        public void Start(int tcpPort, int udpPort, string user, string password)
        {
            this.user = user;
            this.password = password;
            PollIO.Start();
            listener = new TcpListener(IPAddress.Loopback, tcpPort);
            listener.Start();
            udp = new UdpClient(new IPEndPoint(IPAddress.Loopback, udpPort));
            new Thread(Accept) { IsBackground = true }.Start();
            new Thread(EchoStatus) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Stop();
            udp.Close();
            foreach (Client c in Clients(false))
            {
                c.Close();
            }
        }

        public void Kick(int reason)
        {
            foreach (Client c in Clients(true))
            {
                c.Send(new Kickout { reason = reason });
                c.Close();
            }
        }

        public void Maintain(string text)
        {
            foreach (Client c in Clients(true))
            {
                c.Send(new ServerMaintain { info = new Octets(text) });
            }
        }

        public void Reload()
        {
            foreach (Client c in Clients(true))
            {
                c.Send(new ServerReload());
            }
        }

        Client[] Clients(bool loggedOnly)
        {
            lock (clients)
            {
                return clients.FindAll(c => c.logged || !loggedOnly).ToArray();
            }
        }

        void Accept()
        {
            try
            {
                for (;;)
                {
                    Socket sock = listener.AcceptSocket();
                    Client c = new Client(this);
                    c.InitSession();
                    c.setPeerAddress((IPEndPoint)sock.RemoteEndPoint);
                    PollIO.register(new StreamIO(sock, c));
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        void EchoStatus()
        {
            try
            {
                for (;;)
                {
                    IPEndPoint from = null;
                    byte[] d = udp.Receive(ref from);
                    udp.Send(d, d.Length, from);
                }
            }
            catch (Exception)
            {
                // stopped
            }
        }

        public override void OnAddSession(NetSession s)
        {
            Client c = (Client)s;
            byte[] rand = RandomNumberGenerator.GetBytes(16);
            c.nonce = new Octets(rand, 0, rand.Length);
            lock (clients)
            {
                clients.Add(c);
            }
            Challenge ch = new Challenge();
            ch.server_rand1 = c.nonce;
            c.Send(ch);
        }

        public override void OnDelSession(NetSession s)
        {
            lock (clients)
            {
                clients.Remove((Client)s);
            }
        }

        public override void OnRecvProtocol(NetSession s, Protocol p)
        {
            Client c = (Client)s;
            if (p is Response r && !c.logged)
            {
                LoginResult res = new LoginResult();
                Octets key = Connection.Digest(password, c.nonce, r.client_rand, 0);
                if (r.user.ToString() != user || Convert.ToBase64String(r.key.buffer(), 0, r.key.size()) != Convert.ToBase64String(key.buffer(), 0, key.size()))
                {
                    res.retcode = LoginResult.AUTH_FAILED;
                }
                else if (ExeVer != null && r.exe_ver.ToString() != ExeVer)
                {
                    res.retcode = LoginResult.OUT_OF_DATE;
                }
                Console.WriteLine("GameServer: login {0} from {1}: {2}", r.user, c.getPeerAddress(), res.retcode);
                if (res.retcode != LoginResult.OK)
                {
                    c.Send(res);
                    c.Close();
                    return;
                }
                // Logged in first, under the lock that Send takes, so a command from another thread
                // finds the client and goes out after the LoginResult, with the key.
                lock (c)
                {
                    c.logged = true;
                    c.SetISecurity(Connection.NewSecurity(password, c.nonce, r.client_rand, 1));
                    c.Send(res);
                    c.SetOSecurity(Connection.NewSecurity(password, c.nonce, r.client_rand, 2));
                }
            }
            else if (p is ClientGameProtocol g && c.logged)
            {
                c.Send(new ServerGameProtocol { data = g.body.data });
            }
        }
    }
}

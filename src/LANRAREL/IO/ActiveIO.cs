/*
 * Opens client connections and hands them to PollIO. Open builds an IPv4 socket with large send
 * and receive buffers. For UDP it needs HostName to be an IP literal; it registers a DgramClientIO
 * with a clone of the session and returns null in every UDP case. For TCP it enables keep-alive
 * and NoDelay and returns an ActiveIO whose constructor initializes the template session and
 * starts an asynchronous connect, by endpoint or by host name. ConnectCallback finishes the
 * connect, gives a cloned session the peer address and registers a StreamIO; on a socket error it
 * aborts the template session.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.IO;
using System.Runtime.InteropServices;
using LANRAREL.Common;
using LANRAREL.Common.Security;
using LANRAREL.IO;
using LANRAREL.Rpcdata;
using LANRAREL;

namespace LANRAREL.IO
{
    //客户端主动连接
    public class ActiveIO
    {
        enum Type
        {
            STREAM=0,
            DGRAM=1
        }

        /// <summary>
        /// Template session; each successful connection gets its own clone, so this object is not
        /// bound to a peer here.
        /// </summary>
        NetSession assoc_session;

        private const string IMPORT_NAME = "AngelicaMobile";
        /// <summary>
        /// 655350 bytes, applied to both TCP and UDP sockets.
        /// </summary>
        private const int SO_SENDBUF = 655350;
        private const int SO_RECVBUF = 655350;

        /// <summary>
        /// Native check exported by the library named in IMPORT_NAME; the host string is marshalled
        /// as an ANSI C string.
        /// </summary>
        [DllImport(IMPORT_NAME)]        
        public extern static bool IsSupportsIPv6([MarshalAs(UnmanagedType.LPStr)]string str);

        ActiveIO(Socket sock, IPEndPoint addr, NetSession session)
        {
            assoc_session = session;
            assoc_session.InitSession();
            sock.BeginConnect(addr, new AsyncCallback(ConnectCallback), sock);
        }

        ActiveIO(Socket sock, NetSession session, string hostName, int port)
        {
            assoc_session = session;
            assoc_session.InitSession();
            sock.BeginConnect(hostName, port, new AsyncCallback(ConnectCallback), sock);
        }

        /// <summary>
        /// Runs on a thread chosen by the socket's asynchronous machinery, not necessarily the game
        /// thread.
        /// </summary>
        void ConnectCallback(IAsyncResult ar)
        {
            try
            {
                Socket sock = (Socket)ar.AsyncState;
                sock.EndConnect(ar);
                NetSession session = (NetSession)(assoc_session.Clone());
                session.setPeerAddress((IPEndPoint)(sock.RemoteEndPoint));
                PollIO.register(new StreamIO(sock,session));
            }
            catch (SocketException e)
            {
                Console.WriteLine("Connect failed, error code {0}", e.ErrorCode);
                assoc_session.OnAbort();
            }
            catch (Exception e)
            {
                // Other exceptions are only written to the console; the session is not aborted.
                Console.WriteLine(e.StackTrace);
                Console.WriteLine(e.Message);
            }
        }

        public static ActiveIO Open(NetSession assoc_session, Manager manager, bool udp)
        {
            Console.WriteLine("ActiveIO::Open");

            // Null input returns null before any socket is created.
            if (assoc_session == null || manager == null)
                return null;

            AddressFamily family = AddressFamily.InterNetwork;

            Socket sock;

            if (udp)
            {
                sock = new Socket(family, SocketType.Dgram, ProtocolType.Udp);
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, SO_SENDBUF);
                sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, SO_RECVBUF);
                NetSession session = (NetSession)(assoc_session.Clone());
                IPAddress ipaddr;
                if (IPAddress.TryParse(manager.HostName,out ipaddr))
                {
                    IPEndPoint addr = new IPEndPoint(ipaddr, manager.Port);
                    session.setPeerAddress(addr);
                }
                else
                {
                    // A host name cannot be resolved on this path, so the socket is closed and
                    // null is returned.
                    sock.Close();
                    return null;
                }
                PollIO.register(new DgramClientIO(sock,session));
                return null;
            }

            sock = new Socket(family, SocketType.Stream, ProtocolType.Tcp);
            sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.KeepAlive, true);
            sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.SendBuffer, SO_SENDBUF);
            sock.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReceiveBuffer, SO_RECVBUF);
            sock.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);

            try
            {
                IPAddress ipaddr;
                if (IPAddress.TryParse(manager.HostName, out ipaddr))
                {
                    IPEndPoint addr = new IPEndPoint(ipaddr, manager.Port);

                    return new ActiveIO(sock, addr, assoc_session);
                }
                else
                {
                    // BeginConnect resolves the host name itself.
                    return new ActiveIO(sock, assoc_session, manager.HostName, manager.Port);
                }
            }
            catch (Exception e)
            {
                // A failure in the constructor, such as BeginConnect throwing, closes the socket
                // and falls through to return null.
                Console.WriteLine(e.StackTrace);
                Console.WriteLine(e.Message);
                if (sock != null) sock.Close();
            }
            return null;
        }
    }
}

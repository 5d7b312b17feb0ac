/*
 * Keeps a static list of open PollIO objects, which one background thread polls. register adds an
 * object and reports the open to its session. Run copies the list on each pass, selects readable
 * sockets with a 10 ms timeout and calls PollIn for each ready one. PollIn passes the bytes to
 * NetSession.OnRecv, or closes the object on end of data or on error. Close removes the object
 * from the list first. Stop ends the thread, waits for it and then closes what remains.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Threading;
using LANRAREL.Common;

namespace LANRAREL.IO
{
    /// <summary>
    /// A socket bound to a NetSession. One background thread (Start..Stop) waits on every registered
    /// socket and hands what arrives to its session; sends are made by the caller's thread.
    /// </summary>
    public abstract class PollIO
    {
        /// <summary>
        /// This list's lock also guards thread in Start and Stop.
        /// </summary>
        static List<PollIO> ios = new List<PollIO>();
        static Thread thread;
        /// <summary>
        /// Run reads this flag without the lock, so it is volatile and sees Stop's write.
        /// </summary>
        static volatile bool running;

        protected Socket sock;
        protected NetSession session;
        /// <summary>
        /// Every PollIn of this object reuses this buffer, and only the poll thread runs PollIn.
        /// One Receive takes at most 65536 bytes.
        /// </summary>
        byte[] rbuf = new byte[65536];

        protected PollIO(Socket sock, NetSession session)
        {
            this.sock = sock;
            this.session = session;
            // NetSession.Send and Close reach the socket through this link.
            session.io = this;
        }

        public static void register(PollIO io)
        {
            lock (ios)
            {
                ios.Add(io);
            }
            // OnOpen runs on the caller's thread, outside the lock.
            io.session.OnOpen();
        }

        public static void Start()
        {
            lock (ios)
            {
                // A second Start is a no-op while a thread exists.
                if (thread != null)
                {
                    return;
                }
                running = true;
                thread = new Thread(Run);
                thread.IsBackground = true;
                thread.Start();
            }
        }

        public static void Stop()
        {
            Thread t;
            lock (ios)
            {
                // The Join happens outside the lock, because Run takes this lock on every pass and
                // would block forever if Stop held it while waiting.
                running = false;
                t = thread;
                thread = null;
            }
            if (t != null)
            {
                t.Join();
            }
            PollIO[] all;
            lock (ios)
            {
                // Close removes entries from ios, so the loop runs over a copy.
                all = ios.ToArray();
            }
            foreach (PollIO io in all)
            {
                io.Close();
            }
        }

        static void Run()
        {
            // Socket.Select trims this list down to the ready sockets, so it is refilled on every
            // pass.
            List<Socket> read = new List<Socket>();
            while (running)
            {
                PollIO[] all;
                lock (ios)
                {
                    all = ios.ToArray();
                }
                if (all.Length == 0)
                {
                    // With no sockets registered, the thread sleeps instead of spinning.
                    Thread.Sleep(10);
                    continue;
                }
                read.Clear();
                foreach (PollIO io in all)
                {
                    read.Add(io.sock);
                }
                try
                {
                    Socket.Select(read, null, null, 10000);
                }
                catch (Exception)
                {
                    continue; // a socket was closed meanwhile
                }
                // Only sockets still in read are ready. For example, with three registered sockets
                // and one readable, only that one's PollIn runs.
                foreach (PollIO io in all)
                {
                    if (read.Contains(io.sock))
                    {
                        io.PollIn();
                    }
                }
            }
        }

        void PollIn()
        {
            try
            {
                int n = sock.Receive(rbuf);
                // A Receive that returns 0 means the peer closed its side, which is treated like
                // an error.
                if (n > 0)
                {
                    session.OnRecv(rbuf, n);
                }
                else
                {
                    OnError();
                }
            }
            catch (ObjectDisposedException)
            {
                // closed by another thread meanwhile
            }
            catch (Exception e)
            {
                Console.WriteLine("PollIO: {0}", e.Message);
                // This also catches exceptions thrown by the session's handlers, such as an
                // unknown protocol type from Protocol.Decode.
                OnError();
            }
        }

        internal void Send(Octets o)
        {
            try
            {
                sock.Send(o.buffer(), 0, o.size(), SocketFlags.None);
            }
            catch (Exception e)
            {
                Console.WriteLine("PollIO: {0}", e.Message);
                OnError();
            }
        }

        protected virtual void OnError()
        {
            Close();
        }

        public void Close()
        {
            lock (ios)
            {
                // Only the first of repeated closes gets past this check, whether the close comes
                // from Stop, OnError or NetSession.Close. So the socket is closed and OnClose is
                // called once.
                if (!ios.Remove(this))
                {
                    return;
                }
            }
            try
            {
                sock.Shutdown(SocketShutdown.Send); // a plain close here may reset the link
            }
            catch (Exception)
            {
            }
            sock.Close();
            session.OnClose();
        }
    }
}

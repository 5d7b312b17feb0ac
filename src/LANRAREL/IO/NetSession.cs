/*
 * Carries protocols between one Manager and the PollIO bound to this session. Send encodes a
 * protocol, passes it through osec if one is set, and writes it through io. OnRecv runs on the
 * poll thread: it passes the new bytes through isec, appends them to ibuf, and hands each complete
 * frame to the Manager. Clone gives a copy that keeps the manager and peer but has its own empty
 * buffer, no securities and a null io until a PollIO is built for it.
 */
using System;
using System.Net;
using LANRAREL.Common;
using LANRAREL.Common.Security;

namespace LANRAREL.IO
{
    /// <summary>
    /// One end of a link: frames protocols out through its PollIO and back in to its Manager. Each
    /// direction may run through a Security; received bytes are deciphered as the frames are read, so
    /// a Security set while handling a frame applies from the next frame on.
    /// </summary>
    public class NetSession : ICloneable
    {
        protected Manager manager;
        internal PollIO io;
        IPEndPoint peer;
        OctetsStream ibuf;
        Security isec, osec;

        public NetSession(Manager manager)
        {
            this.manager = manager;
        }

        public void InitSession()
        {
            ibuf = new OctetsStream();
            isec = null;
            osec = null;
            io = null;
        }

        public object Clone()
        {
            NetSession s = (NetSession)MemberwiseClone();
            // MemberwiseClone shares ibuf and both securities with the prototype, so the copy is
            // reset to get its own buffer and start in clear.
            s.InitSession();
            return s;
        }

        public void setPeerAddress(IPEndPoint addr)
        {
            peer = addr;
        }

        public IPEndPoint getPeerAddress()
        {
            return peer;
        }

        public void OnAbort()
        {
            manager.OnAbortSession(this);
        }

        public void SetISecurity(Security sec)
        {
            isec = sec;
            // Bytes after Position were appended before this security existed, so they are passed
            // through it and copied back in place. For example, with 10 bytes buffered and
            // Position 4 just past the frame being handled, the last 6 bytes are updated.
            int pos = ibuf.Position, rest = ibuf.size() - pos;
            Octets o = sec.Update(new Octets(ibuf.buffer(), pos, rest));
            Array.Copy(o.buffer(), 0, ibuf.buffer(), pos, rest);
        }

        public void SetOSecurity(Security sec)
        {
            lock (this)
            {
                osec = sec;
            }
        }

        public void Send(Protocol p)
        {
            Octets o = p.Encode();
            // Ciphering and writing happen under one lock, so frames from concurrent senders
            // cannot interleave. SetOSecurity takes the same lock, so a switch falls between two
            // frames.
            lock (this)
            {
                if (osec != null)
                {
                    osec.Update(o);
                }
                io.Send(o);
            }
        }

        public void Close()
        {
            io.Close();
        }

        internal void OnOpen()
        {
            manager.OnAddSession(this);
        }

        internal void OnClose()
        {
            manager.OnDelSession(this);
        }

        internal void OnRecv(byte[] data, int length)
        {
            Octets o = new Octets(data, 0, length);
            if (isec != null)
            {
                isec.Update(o);
            }
            ibuf.insert(o.buffer(), 0, length);
            for (;;)
            {
                // Each frame is a compact_uint32 type followed by an Octets body. Both are read
                // from start, so a frame that is not yet complete can be rewound.
                int start = ibuf.Position;
                int type;
                Octets body;
                try
                {
                    type = (int)ibuf.uncompact_uint32();
                    body = ibuf.unmarshal_Octets();
                }
                catch (MarshalException)
                {
                    // A frame that is cut short stays in ibuf for the next call. For example, if
                    // the body needs 100 bytes and only 40 have arrived, unmarshalling fails and
                    // Position returns to the frame's type.
                    ibuf.Position = start;
                    break;
                }
                // An unknown type makes Decode throw. That exception is not caught here; PollIn
                // catches it and closes the link.
                manager.OnRecvProtocol(this, Protocol.Decode(type, body));
            }
            // Only the leftover partial frame is kept. For example, 30 bytes holding two 12-byte
            // frames leave Position at 24, so 6 bytes remain at offset 0.
            ibuf.erase(0, ibuf.Position);
            ibuf.Position = 0;
        }
    }
}

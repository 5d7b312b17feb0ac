/*
 * Every marshal appends after the current data and leaves the read position alone; every unmarshal
 * reads at Position and advances it, throwing MarshalException rather than reading past count. The
 * Marshal overloads hand the stream to an object and return what it returns, so calls chain.
 */
using System;

namespace LANRAREL.Common
{
    /// <summary>
    /// Thrown when a read runs past the data (for a network frame: not all of it has arrived yet).
    /// </summary>
    public class MarshalException : Exception
    {
    }

    /// <summary>
    /// Octets with a read position. Integers are big-endian; compact_uint32 takes 1, 2, 4 or 5 bytes:
    /// 0xxxxxxx | 10xxxxxx x8 | 110xxxxx x24 | 0xE0 x32. An Octets is its compact size, then its bytes.
    /// </summary>
    public class OctetsStream : Octets
    {
        int pos;

        public OctetsStream()
        {
        }

        /// <summary>
        /// Copies o's data; reading starts at 0.
        /// </summary>
        public OctetsStream(Octets o) : base(o.buffer(), 0, o.size())
        {
        }

        public int Position
        {
            get { return pos; }
            set { pos = value; }
        }

        public OctetsStream marshal(byte b)
        {
            insert(new byte[] { b }, 0, 1);
            return this;
        }

        public OctetsStream marshal(int x)
        {
            return marshal((uint)x, 4);
        }

        public OctetsStream marshal(long x)
        {
            // High 32 bits first, then low: 1 becomes 00 00 00 00 00 00 00 01.
            marshal((uint)(x >> 32), 4);
            return marshal((uint)x, 4);
        }

        public OctetsStream marshal(Octets o)
        {
            compact_uint32((uint)o.size());
            insert(o.buffer(), 0, o.size());
            return this;
        }

        public OctetsStream marshal(Marshal m)
        {
            return m.marshal(this);
        }

        /// <summary>
        /// 300 is at least 0x80 but below 0x4000, so it is sent as 300 | 0x8000 = 0x812C, bytes 81
        /// 2C.
        /// </summary>
        public OctetsStream compact_uint32(uint x)
        {
            if (x < 0x80)
            {
                return marshal(x, 1);
            }
            if (x < 0x4000)
            {
                return marshal(x | 0x8000, 2);
            }
            if (x < 0x20000000)
            {
                return marshal(x | 0xC0000000, 4);
            }
            // Values from 0x20000000 up take a 0xE0 marker and then all four bytes.
            marshal((byte)0xE0);
            return marshal(x, 4);
        }

        OctetsStream marshal(uint x, int bytes)
        {
            byte[] b = new byte[bytes];
            for (int i = bytes - 1; i >= 0; --i, x >>= 8)
            {
                b[i] = (byte)x;
            }
            insert(b, 0, bytes);
            return this;
        }

        uint unmarshal(int bytes)
        {
            // Checked before any byte is taken, so a throw leaves pos where it was for this call.
            if (pos + bytes > count)
            {
                throw new MarshalException();
            }
            uint x = 0;
            for (int i = 0; i < bytes; ++i)
            {
                x = (x << 8) | buf[pos++];
            }
            return x;
        }

        public uint uncompact_uint32()
        {
            if (pos >= count)
            {
                throw new MarshalException();
            }
            // The tag is peeked, not consumed; the chosen read takes it back in as part of the
            // value and the mask drops the tag bits: 81 2C reads 0x812C, masked to 300.
            int b = buf[pos];
            if (b < 0x80)
            {
                return unmarshal(1);
            }
            if (b < 0xC0)
            {
                return unmarshal(2) & 0x3FFF;
            }
            if (b < 0xE0)
            {
                return unmarshal(4) & 0x1FFFFFFF;
            }
            if (pos + 5 > count)
            {
                throw new MarshalException();
            }
            ++pos;
            return unmarshal(4);
        }

        public byte unmarshal_byte()
        {
            return (byte)unmarshal(1);
        }

        public int unmarshal_int()
        {
            return (int)unmarshal(4);
        }

        public long unmarshal_long()
        {
            // The uint high half widens to long without sign, so FF FF FF FF FF FF FF FF still
            // gives -1 after the OR.
            long high = unmarshal(4);
            return (high << 32) | unmarshal(4);
        }

        public Octets unmarshal_Octets()
        {
            // If the body is short, pos is already past the size prefix when this throws, so a
            // caller must restore Position to read the frame again.
            int size = (int)uncompact_uint32();
            if (pos + size > count)
            {
                throw new MarshalException();
            }
            Octets o = new Octets(buf, pos, size);
            pos += size;
            return o;
        }

        public OctetsStream unmarshal(Marshal m)
        {
            return m.unmarshal(this);
        }
    }
}

/*
 * Keeps bytes in an array that usually has spare room beyond count. insert appends at the end and
 * grows the array through reserve, erase closes a gap by shifting the tail down, and replace
 * overwrites everything from native memory.
 */
using System;
using System.Text;

namespace LANRAREL.Common
{
    /// <summary>
    /// A growable byte buffer: the first size() bytes of buffer() are the data. Text is UTF-8.
    /// </summary>
    public class Octets : ICloneable
    {
        protected byte[] buf;
        protected int count;

        public Octets()
        {
            buf = new byte[16];
        }

        public Octets(byte[] data, int offset, int length)
        {
            // Capacity is at least 16 even for shorter data.
            buf = new byte[Math.Max(length, 16)];
            Array.Copy(data, offset, buf, 0, length);
            count = length;
        }

        public Octets(string str)
        {
            // Capacity is exactly the UTF-8 length here, so the first insert grows it through
            // reserve.
            buf = Encoding.UTF8.GetBytes(str);
            count = buf.Length;
        }

        public object Clone()
        {
            return new Octets(buf, 0, count);
        }

        public int size()
        {
            return count;
        }

        /// <summary>
        /// Returns the live array, which is usually longer than size(); only its first size() bytes
        /// are data.
        /// </summary>
        public byte[] buffer()
        {
            return buf;
        }

        public byte getByte(int i)
        {
            return buf[i];
        }

        public void setByte(int i, byte b)
        {
            buf[i] = b;
        }

        /// <summary>
        /// src must hold at least size bytes; the old data is dropped, not kept in front.
        /// </summary>
        public Octets replace(IntPtr src, int size)
        {
            count = 0;
            reserve(size);
            System.Runtime.InteropServices.Marshal.Copy(src, buf, 0, size);
            count = size;
            return this;
        }

        public Octets insert(byte[] data, int offset, int length)
        {
            reserve(count + length);
            Array.Copy(data, offset, buf, count, length);
            count += length;
            return this;
        }

        /// <summary>
        /// Removes bytes from..to-1: with count 10, erase(2, 5) moves bytes 5..9 to 2..6 and leaves
        /// count 7.
        /// </summary>
        public void erase(int from, int to)
        {
            Array.Copy(buf, to, buf, from, count - to);
            count -= to - from;
        }

        void reserve(int size)
        {
            // Grows to the larger of the request and double the capacity: capacity 16 asked for 18
            // becomes 32, which keeps the number of array copies low.
            if (size > buf.Length)
            {
                Array.Resize(ref buf, Math.Max(size, buf.Length * 2));
            }
        }

        public override string ToString()
        {
            return Encoding.UTF8.GetString(buf, 0, count);
        }
    }
}

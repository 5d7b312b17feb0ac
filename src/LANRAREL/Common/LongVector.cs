/*
 * Holds boxed long values in an ArrayList and writes them through OctetsStream, so a list and its
 * wire form round-trip through marshal and unmarshal.
 */
using System;

namespace LANRAREL.Common
{
    /// <summary>
    /// ByteVector's twin for long: the count as compact_uint32, then each value in 8 bytes.
    /// </summary>
    public class LongVector : System.Collections.ArrayList, ICloneable, Marshal
    {
        public override object Clone()
        {
            LongVector result = new LongVector();
            // Each element is cast to long here and in marshal, so an element of any other type
            // throws InvalidCastException.
            foreach (long l in this)
            {
                result.Add(l);
            }
            return result;
        }

        public OctetsStream marshal(OctetsStream os)
        {
            os.compact_uint32((uint)Count);
            foreach (long l in this)
            {
                os.marshal(l);
            }
            return os;
        }

        public OctetsStream unmarshal(OctetsStream os)
        {
            // Adds to what the list already holds; a short frame throws MarshalException after the
            // values read so far were added.
            uint size = os.uncompact_uint32();
            for (int i = 0; i < size; i++)
            {
                Add(os.unmarshal_long());
            }
            return os;
        }
    }
}

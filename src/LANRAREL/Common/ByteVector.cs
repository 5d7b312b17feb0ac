/*
 * ArrayList of boxed bytes that serializes as a compact uint32 count followed by each byte in
 * order, so [7, 9] is written as count 2, then 7 and 9.
 */
using System;

namespace LANRAREL.Common
{
	/// <summary>
	/// 列表类
	/// </summary>
	public class ByteVector : System.Collections.ArrayList, ICloneable, Marshal
	{
        public ByteVector():base()
        {
        }

        #region ICloneable 成员

        /// <summary>
        /// 克隆
        /// </summary>
        /// <returns></returns>
        public override Object Clone()
        {
            try
            {
                // Any element that is not a byte makes the foreach cast throw, which is caught and
                // turns the result into null.
                ByteVector result = new ByteVector(); 
                foreach (byte b in this)
                    result.Add(b);
                return result; 
            }
            catch (Exception)
            {

            }
            return null;
        }

        #endregion


        #region Marshal 成员

        /// <summary>
        /// 编码
        /// </summary>
        /// <param name="os"></param>
        /// <returns></returns>
        public OctetsStream marshal(OctetsStream os)
        {
            Object[] a = this.ToArray();
            os.compact_uint32((uint)a.Length);
            // Unboxing with (byte) throws if an element was added as another type, such as an int.
            for (int i = 0; i < a.Length; i++)
                os.marshal((byte)a[i]);
            return os;
        }

        /// <summary>
        /// 解码
        /// </summary>
        /// <param name="os"></param>
        /// <returns></returns>
        public OctetsStream unmarshal(OctetsStream os)
        {
            // Appends after any existing elements instead of replacing them.
            uint size = os.uncompact_uint32();
            for (int i = 0; i < size; i++)
                Add(os.unmarshal_byte());
            return os;
        }

        #endregion
    }
}

/*
 * Applies the RC4 stream cipher to byte strings. SetParameter runs the key schedule, which fills
 * perm with 0 to 255, swaps entries driven by the key bytes and zeroes both indices. Update then
 * XORs each byte of its argument in place with the next keystream byte. Successive calls continue
 * one stream, and the same call both encrypts and decrypts.
 */
namespace LANRAREL.Common.Security
{
    public sealed class ARCFourSecurity : Security
    {
        byte index1, index2;
        byte[] perm = new byte[256];

        internal ARCFourSecurity()
        {
            type = ARCFOUR;
        }

        public override object Clone()
        {
            ARCFourSecurity c = new ARCFourSecurity();
            System.Array.Copy(perm, 0, c.perm, 0, 256);
            return c;
        }

        public override void SetParameter(Octets o)
        {
            // The key must be non-empty: with size 0, i % size throws DivideByZeroException.
            int i, j, size = o.size();
            byte tmp, value = 0;

            for (i = 0; i < 256; ++i)
            {
                perm[i] = (byte)i;
            }
            for (i = 0; i < 256; ++i)
            {
                value += perm[i];
                value += o.getByte(i % size);
                tmp = perm[i]; perm[i] = perm[value & 0xff]; perm[value & 0xff] = tmp;
            }
            index1 = 0;
            index2 = 0;

        }

        public override Octets Update(Octets o)
        {
            byte rsum;
            int i, size = o.size();
            byte tmp;

            for (i = 0; i < size; ++i)
            {
                // index1 is a byte, so ++index1 wraps from 255 to 0.
                index2 += perm[++index1 & 0xff];
                tmp = perm[index1 & 0xff]; perm[index1 & 0xff] = perm[index2 & 0xff]; perm[index2 & 0xff] = tmp;
                rsum = (byte)(perm[index1 & 0xff] + perm[index2 & 0xff]);
                o.setByte(i, (byte)(o.getByte(i) ^ perm[rsum & 0xff]));
            }
            return o;
        }

    }

}

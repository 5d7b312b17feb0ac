using System;

namespace LANRAREL.Common.Security
{
    /// <summary>
    /// A cipher applied in place to each frame of one direction of a link.
    /// </summary>
    public abstract class Security : ICloneable
    {
        public const int ARCFOUR = 1;

        protected int type;

        public abstract object Clone();
        public abstract void SetParameter(Octets key);
        public abstract Octets Update(Octets data);

        public static Security Create(int type)
        {
            return type == ARCFOUR ? new ARCFourSecurity() : null;
        }
    }
}

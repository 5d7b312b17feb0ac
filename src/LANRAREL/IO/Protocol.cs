/*
 * Base of every message. Encode marshals the subclass fields into a body and writes the type and
 * body as one frame. Decode is given the type and body that NetSession.OnRecv split off, builds
 * the matching subclass through Create, and fills it with unmarshal.
 */
using System;
using LANRAREL.Common;

namespace LANRAREL.IO
{
    /// <summary>
    /// A frame on the wire (TCP and UDP alike): compact_uint32 type, then the marshalled fields as one
    /// Octets (compact_uint32 size + bytes).
    /// </summary>
    public abstract class Protocol : MarshalData
    {
        public int type;

        protected Protocol(int type, int size_policy, int prior)
        {
            this.type = type;
        }

        public override object Clone()
        {
            return MemberwiseClone();
        }

        public Octets Encode()
        {
            OctetsStream body = new OctetsStream();
            marshal(body);
            // The body is marshalled as Octets, so its size comes before it. That size lets
            // NetSession.OnRecv find where each frame ends.
            return new OctetsStream().compact_uint32((uint)type).marshal(body);
        }

        public static Protocol Decode(int type, Octets body)
        {
            Protocol p = Create(type);
            p.unmarshal(new OctetsStream(body));
            return p;
        }

        static Protocol Create(int type)
        {
            // Each subclass's PROTOCOL_TYPE must be distinct, since duplicate case labels do not
            // compile.
            switch (type)
            {
                case Challenge.PROTOCOL_TYPE: return new Challenge();
                case Response.PROTOCOL_TYPE: return new Response();
                case LoginResult.PROTOCOL_TYPE: return new LoginResult();
                case ClientGameProtocol.PROTOCOL_TYPE: return new ClientGameProtocol();
                case ServerGameProtocol.PROTOCOL_TYPE: return new ServerGameProtocol();
                case Kickout.PROTOCOL_TYPE: return new Kickout();
                case ServerMaintain.PROTOCOL_TYPE: return new ServerMaintain();
                case ServerReload.PROTOCOL_TYPE: return new ServerReload();
                case StatusPing.PROTOCOL_TYPE: return new StatusPing();
            }
            // An unknown type ends decoding with this exception, and PollIn then closes the link.
            throw new ArgumentException("unknown protocol type " + type);
        }
    }
}

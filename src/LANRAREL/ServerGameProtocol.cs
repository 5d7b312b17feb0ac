/*
 * Carries the server's game data as one Octets, a size followed by bytes. Protocol.Create builds
 * it for frame type 5.
 */
using LANRAREL.IO;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Server to client: a game protocol's data.
	/// </summary>
	public class ServerGameProtocol : Protocol
	{
		public const int PROTOCOL_TYPE = 5;

		public Octets data;

		public ServerGameProtocol() : base(PROTOCOL_TYPE, 65536, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os.marshal(data);
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			data = os.unmarshal_Octets();
			return os;
		}
	}
}

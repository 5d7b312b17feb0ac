using LANRAREL.IO;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Server to client: the server is under maintenance; info is its text.
	/// </summary>
	public class ServerMaintain : Protocol
	{
		public const int PROTOCOL_TYPE = 7;

		public Octets info;

		public ServerMaintain() : base(PROTOCOL_TYPE, 1024, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os.marshal(info);
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			info = os.unmarshal_Octets();
			return os;
		}
	}
}

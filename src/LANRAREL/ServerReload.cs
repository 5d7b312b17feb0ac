using LANRAREL.IO;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Server to client: reload; it carries nothing.
	/// </summary>
	public class ServerReload : Protocol
	{
		public const int PROTOCOL_TYPE = 8;

		public ServerReload() : base(PROTOCOL_TYPE, 16, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os;
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			return os;
		}
	}
}

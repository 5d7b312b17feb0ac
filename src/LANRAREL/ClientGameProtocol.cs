using LANRAREL.IO;
using LANRAREL.Rpcdata;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Client to server: a game protocol's data (C2SGameProtocol) with its roles and camps.
	/// </summary>
	public class ClientGameProtocol : Protocol
	{
		public const int PROTOCOL_TYPE = 4;

		public C2SGameProtocol body = new C2SGameProtocol();
		public LongVector roles = new LongVector(), camps = new LongVector();

		public ClientGameProtocol() : base(PROTOCOL_TYPE, 65536, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os.marshal(body).marshal(roles).marshal(camps);
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			return os.unmarshal(body).unmarshal(roles).unmarshal(camps);
		}
	}
}

using LANRAREL.IO;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Server to client: the reason the player is kicked; the server closes the link after it.
	/// </summary>
	public class Kickout : Protocol
	{
		public const int PROTOCOL_TYPE = 6;

		public int reason;

		public Kickout() : base(PROTOCOL_TYPE, 16, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os.marshal(reason);
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			reason = os.unmarshal_int();
			return os;
		}
	}
}

using LANRAREL.IO;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Over UDP to the status address, which sends it back unchanged: the time it was sent, in
	/// microseconds.
	/// </summary>
	public class StatusPing : Protocol
	{
		public const int PROTOCOL_TYPE = 9;

		public long time;

		public StatusPing() : base(PROTOCOL_TYPE, 16, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os.marshal(time);
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			time = os.unmarshal_long();
			return os;
		}
	}
}

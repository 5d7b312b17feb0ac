using LANRAREL.IO;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Server to client, in answer to Response: retcode OK, AUTH_FAILED or OUT_OF_DATE; the server closes
	/// the link unless OK.
	/// </summary>
	public class LoginResult : Protocol
	{
		public const int PROTOCOL_TYPE = 3;
		public const int OK = 0, AUTH_FAILED = 1, OUT_OF_DATE = 2;

		public int retcode;

		public LoginResult() : base(PROTOCOL_TYPE, 16, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os.marshal(retcode);
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			retcode = os.unmarshal_int();
			return os;
		}
	}
}

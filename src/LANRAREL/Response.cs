using LANRAREL.IO;
using LANRAREL.Common;

namespace LANRAREL
{
	/// <summary>
	/// Client to server, in answer to Challenge: the account (user, key), client_rand, and the client's
	/// client_id, exe_ver, res_ver and device_id. key is Connection.Digest(password, server_rand1,
	/// client_rand, 0): HMAC-SHA256 keyed with the password (UTF-8) over server_rand1, client_rand and 0.
	/// </summary>
	public class Response : Protocol
	{
		public const int PROTOCOL_TYPE = 2;

		public Octets user, key, client_id, exe_ver, res_ver, device_id;
		public int client_rand;

		public Response() : base(PROTOCOL_TYPE, 1024, 1)
		{
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			return os.marshal(user).marshal(key).marshal(client_rand).marshal(client_id).marshal(exe_ver)
				.marshal(res_ver).marshal(device_id);
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			user = os.unmarshal_Octets();
			key = os.unmarshal_Octets();
			client_rand = os.unmarshal_int();
			client_id = os.unmarshal_Octets();
			exe_ver = os.unmarshal_Octets();
			res_ver = os.unmarshal_Octets();
			device_id = os.unmarshal_Octets();
			return os;
		}
	}
}

/*
 * Client-to-server message holding one opaque byte payload; marshal and unmarshal write and read
 * it as a single Octets field, and Clone deep-copies it.
 */
using System;
using LANRAREL.Common;
using LANRAREL.Common.Security;

namespace LANRAREL.Rpcdata
{
	/// <summary>
	/// 协议
	/// </summary>
	public class C2SGameProtocol : MarshalData
	{
		public LANRAREL.Common.Octets data; 

		public C2SGameProtocol()
		{
			data = new Octets(); 
		}

		public override Object Clone()
		{
			return new C2SGameProtocol()
			{
				data = (Octets)data.Clone(), 
			};
		}

		public override OctetsStream marshal(OctetsStream os)
		{
			os.marshal(data); 
			return os;
		}

		public override OctetsStream unmarshal(OctetsStream os)
		{
			data = os.unmarshal_Octets(); 
			return os;
		}
	}
}

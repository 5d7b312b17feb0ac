/*
 * Protocol message of type 1 carrying one byte string, server_rand1. marshal writes that single
 * field to the stream and unmarshal reads it back from the same position, and both return the same
 * stream so calls can chain.
 */
using System;
using System.Threading;
using Timer = System.Timers.Timer;
using ElapsedEventArgs = System.Timers.ElapsedEventArgs;
using ElapsedEventHandler = System.Timers.ElapsedEventHandler;
using LANRAREL.IO;
using LANRAREL.Rpcdata;
using LANRAREL.Common;
using LANRAREL.Common.Security;

namespace LANRAREL
{	
	/// <summary>
	/// 协议
	/// </summary>
	public class Challenge : LANRAREL.IO.Protocol
	{	
		public const int PROTOCOL_TYPE = 1;
		
		public Octets server_rand1; // 服务器随机值
		public Challenge() : base(PROTOCOL_TYPE, 1024, 1)
		{
			server_rand1 = new Octets(); 
		}
				
		public override Object Clone()
		{
			// Deep-copies the bytes so the clone and the original can change independently.
			return new Challenge() { server_rand1 = (Octets)server_rand1.Clone() };
		}
		
		
		public override OctetsStream marshal(OctetsStream os)
		{
			os.marshal(server_rand1); 
			return os;
		}
		
		
		public override OctetsStream unmarshal(OctetsStream os)
		{
			server_rand1 = os.unmarshal_Octets(); 
			return os;
		}
	}
}

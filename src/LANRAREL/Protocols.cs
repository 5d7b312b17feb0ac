using LANRAREL.Common;
using LANRAREL.IO;
using LANRAREL.Rpcdata;

// The protocols after Challenge (type 1, server to client on connect, server_rand1 = 16 random bytes):
//  2 Response            C->S user, key, client_rand, client_id, exe_ver, res_ver, device_id
//                             key = Connection.Digest(password, server_rand1, client_rand, 0), that is
//                             HMAC-SHA256 keyed with the password (UTF-8) over server_rand1, client_rand, use
//  3 LoginResult         S->C retcode: OK, AUTH_FAILED or OUT_OF_DATE (the server closes unless OK)
//  4 ClientGameProtocol  C->S C2SGameProtocol, roles, camps (LongVector)
//  5 ServerGameProtocol  S->C data
//  6 Kickout             S->C reason (the server closes after it)
//  7 ServerMaintain      S->C info (text)
//  8 ServerReload        S->C
//  9 StatusPing          over UDP to the status address and back unchanged: time (microseconds)
// The client's frames after Response and the server's after LoginResult OK go through ARCFourSecurity,
// keyed with Connection.Digest(password, server_rand1, client_rand, 1) client to server, 2 the other way.
namespace LANRAREL
{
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

/*
 * Holds the connection settings for a game server and a status server, and moves protocol data
 * between the network layer and Lua. Network receive code queues raw packets through the static
 * AddProtocol under a lock. Tick, run by the game loop, swaps that queue out and passes each
 * packet to the Lua function DeserializeAndProcessCommand. Init runs Lua InitNetwork, reads
 * NetConnectionInfo and opens the network manager. The send methods pass a message plus role and
 * camp id lists to the Connection singleton, and SysWarp registers two sys functions so Lua can
 * send raw buffers through CGame's game session.
 */
using System;
using System.Collections.Generic;
using LANRAREL;
using LANRAREL.Common;
using LuaInterface;

public class CGameSession
{
    public String IP = String.Empty;
    public UInt16 Port;
    public String UserName = String.Empty;
    public String Password = String.Empty;
    public String RegionName = String.Empty;
    public String ServerName = String.Empty;
    public String StatusdIp = String.Empty;
    public UInt16 StatusdPort;

    /// <summary>
    /// Incremented under sessionLock once for each protocol that AddProtocol queues.
    /// </summary>
    public static int count = 0;
    public GameClientNet CallBack = new GameClientNet();
    /// <summary>
    /// NewPrtcList and ProcPrtcList form a double buffer: incoming data goes into NewPrtcList, and
    /// Tick swaps the two so the filled list can be walked outside the lock while new data lands in
    /// the other one.
    /// </summary>
    public static LinkedList<Octets> NewPrtcList = new LinkedList<Octets>();
    public static LinkedList<Octets> ProcPrtcList = new LinkedList<Octets>();
    //网络线程
    private static object sessionLock = new object();

    /// <summary>
    /// Lua handler for incoming protocols, looked up on the first protocol Tick processes and
    /// reused after that.
    /// </summary>
    LuaFunction func = null;

    public CGameSession()
    {
    }

    //! 网络接收调用的添加协议的方法    
    public static void AddProtocol(Octets data)
    {
        {
            // Takes the same lock as the swap in Tick, so an add never lands in a list while it is
            // being swapped out.
            lock (sessionLock)
            {
                NewPrtcList.AddLast(data);
                ++count;
            }

        }
    }

    //! 游戏系统处理协议的接口
    public void Tick(float deltaTime)
    {
        //接收到新协议
        if (NewPrtcList.Count > 0)
        {
            LinkedList<Octets> temp = null;

            lock (sessionLock)
            {
                // After the swap, temp holds the protocols gathered since the last Tick, and
                // NewPrtcList is the list processed last time, cleared here so it starts empty.
                // Processed entries stay in ProcPrtcList until the next swap clears them.
                temp = NewPrtcList;
                NewPrtcList = ProcPrtcList;
                ProcPrtcList = temp;
                NewPrtcList.Clear();
            }

            for (LinkedListNode<Octets> node = temp.First; node != null; )
            {
                LinkedListNode<Octets> tempNode = node;
                node = node.Next;
                // Both branches make the same call, and the first one also resolves the Lua
                // function. Each buffer is pushed together with its size.
                if (func == null)
                {
                    func = LuaClient.Instance.Lua.GetFunction("DeserializeAndProcessCommand", true);
                    func.BeginPCall();
                    func.PushObject(null);//lua object need arg#1 self
                    func.PushByteBuffer(tempNode.Value.buffer(), tempNode.Value.size());
                    func.PCall();
                    func.EndPCall();
                }
                else
                {
                    func.BeginPCall();
                    func.PushObject(null);
                    func.PushByteBuffer(tempNode.Value.buffer(), tempNode.Value.size());
                    func.PCall();
                    func.EndPCall();
                }
            }
        }
    }

    /// <summary>
    /// 初始化网络（加载lua网络登录配置文件并解析）
    /// </summary>
    /// <returns></returns>
    public bool Init()
    {
        LuaState l = LuaClient.Instance.Lua;
        // This local hides the func field and is used only to run InitNetwork, which runs before
        // the NetConnectionInfo table is read.
        LuaFunction func = l.GetFunction("InitNetwork", true);
        func.Call();

        LuaTable connectInfoList = l.GetTable("NetConnectionInfo", true);
        IP = connectInfoList["ip"] as string;
        // Lua numbers arrive boxed as Double, so they are unboxed to Double before narrowing;
        // casting the object straight to UInt16 would throw InvalidCastException.
        Port = (UInt16)(Double)connectInfoList["port"];
        StatusdIp = connectInfoList["statusdIP"] as string;
        StatusdPort = (UInt16)(Double)connectInfoList["statusdPort"];
        UserName = connectInfoList["username"] as string;
        Password = connectInfoList["password"] as string;

        Console.WriteLine(" ip = " + IP);
        Console.WriteLine(" port = " + Port);
        Console.WriteLine(" username = " + UserName);
        Console.WriteLine(" password = ******");
        Console.WriteLine(" statusd ip = " + StatusdIp);
        Console.WriteLine(" statusd port = " + StatusdPort);

        NetwokManager.Instance.Open(IP, Port, UserName, Password, StatusdIp, StatusdPort);
        return true;
    }

    /// <summary>
    /// Installs this session's CallBack on the network manager before opening, so the connection
    /// reports to it; it returns true without checking the open.
    /// </summary>
    public bool LoginServer(string ip, ushort port, string userName, string password, string statusIP, ushort statusPort)
    {
        NetwokManager.Instance.CallBack = CallBack;
        NetwokManager.Instance.Open(ip, port, userName, password, statusIP, statusPort);

        return true;
    }

    /// <summary>
    /// roles and camp are colon-separated id lists, e.g. "1001:1002" becomes [1001, 1002]. Null or
    /// empty gives an empty list, and any piece that is not a number, such as the empty one in
    /// "1::2", makes long.Parse throw.
    /// </summary>
    public void SendGameProtocol(string msg, string roles, string camp)
    {
        Octets bytes = new Octets(msg);
        LongVector roleList = new LongVector();
        if (!string.IsNullOrEmpty(roles))
        {
            string[] str = roles.Split(':');
            for (int i = 0; i < str.Length; i++)
            {
                roleList.Add(long.Parse(str[i]));
            }
        }
        LongVector campList = new LongVector();
        if (!string.IsNullOrEmpty(camp))
        {
            string[] str = camp.Split(':');
            for (int i = 0; i < str.Length; i++)
            {
                campList.Add(long.Parse(str[i]));
            }
        }
        Connection.GetInstance().SendGameProtocol(bytes, roleList, campList);
    }

    Octets octets = new Octets();
    LongVector vec = new LongVector();
    /// <summary>
    /// Loads the shared octets buffer from msg and size, then sends it with empty role and camp
    /// lists.
    /// </summary>
    public void SendGameProtocolByPtr(IntPtr msg, int size)
    {
        LongVector vec = new LongVector();
        octets.replace(msg, size);
        vec.Clear();
        Connection.GetInstance().SendGameProtocol(octets, vec, vec);
    }

    public void SendGameProtocolByPtr2(IntPtr msg, int size, string roles, string camp)
    {
        octets.replace(msg, size);

        LongVector roleList = new LongVector();
        if (!string.IsNullOrEmpty(roles))
        {
            string[] str = roles.Split(':');
            for (int i = 0; i < str.Length; i++)
            {
                roleList.Add(long.Parse(str[i]));
            }
        }
        LongVector campList = new LongVector();
        if (!string.IsNullOrEmpty(camp))
        {
            string[] str = camp.Split(':');
            for (int i = 0; i < str.Length; i++)
            {
                campList.Add(long.Parse(str[i]));
            }
        }
        Connection.GetInstance().SendGameProtocol(octets, roleList, campList);
    }

    public bool IsConnected()
    {
        return Connection.GetInstance().IsEstablished();
    }

    public void Close()
    {
        NetwokManager.Instance.Close();
    }
}


public class SysWarp
{
    /// <summary>
    /// BeginModule(null) opens the global table and the nested call opens sys, so Lua sees
    /// sys.SendGameProtocol and sys.SendGameProtocolByArg; the EndModule calls close them in
    /// reverse order.
    /// </summary>
    public static void Bind(LuaState L)
    {
        L.BeginModule(null);
        L.BeginModule("sys");
        L.RegFunction("SendGameProtocol", SendGameProtocol);
        L.RegFunction("SendGameProtocolByArg", SendGameProtocolByArg);
        L.EndModule();
        L.EndModule();
    }

    /// <summary>
    /// Lua call sys.SendGameProtocol(buffer, size) takes exactly two arguments, and the byte count
    /// comes from argument 2 rather than from the string's own length. It returns no values, and
    /// exceptions become Lua errors instead of crossing the native boundary.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SendGameProtocol(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 2);
            int len = 0;
            IntPtr ptr = LuaDLL.tolua_tolstring(L, 1, out len);
            int size = (int)LuaDLL.luaL_checknumber(L, 2);

            CGame.Instance.GameSession.SendGameProtocolByPtr(ptr, size);

            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }

    /// <summary>
    /// Lua call sys.SendGameProtocolByArg(buffer, size, roles, camp), where roles and camp are
    /// colon-separated id strings passed on to SendGameProtocolByPtr2.
    /// </summary>
    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int SendGameProtocolByArg(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 4);
            int len = 0;
            IntPtr ptr = LuaDLL.tolua_tolstring(L, 1, out len);
            int size = (int)LuaDLL.luaL_checknumber(L, 2);
            string roles = ToLua.CheckString(L, 3);
            string camp = ToLua.CheckString(L, 4);

            CGame.Instance.GameSession.SendGameProtocolByPtr2(ptr, size, roles, camp);

            return 0;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}

/*
 * Static helpers that register Lua functions as game event handlers, forward protocol sends and
 * latency queries to the game session and connection, and load files as UTF-8 text.
 */
using UnityEngine;
using LuaInterface;
 
public static class UIUtil
{
    //游戏事件
    public static void RegisterGameEvent( string cmd, string name, LuaFunction func )
    {
        // The whole args array is passed to Lua as one argument, and cmd and name together
        // identify the handler for RemoveGameEvent.
        GameEventManager.GameEventHandler handler = delegate( object[] args )
		{
			func.Call<object>( args );
		};
        GameEventManager.Instance.RegisterEvent( cmd, name, handler );
    }
    public static void RemoveGameEvent( string cmd, string name )
    {
        GameEventManager.Instance.RemoveHandler( cmd, name );
    }
    public static void SendGameEvent( string cmd, params object[] objs )
    {
        GameEventManager.Instance.SendNotification( cmd, objs );
    }

    public static CGameSession GetGameSession()
    {
        return CGame.Instance.GameSession;
    }

    public static void SendGameProtocol(string msg, string roles, string camp)
    {
        CGame.Instance.GameSession.SendGameProtocol(msg, roles, camp);
    }

    public static int GetLatency()
    {
        return LANRAREL.Connection.GetInstance().GetLatency();
    }

    public static string LoadAFile(string file)
    {
        AFileImage afi = new AFileImage();
        // Returns null when the file cannot be opened. The bytes are decoded as UTF-8, and a
        // leading byte order mark stays in the string as U+FEFF.
        if (!afi.Open(new AString(file, false), true))
        {
            Debug.LogError(string.Format("AssetBundle - Failed to open file: {0}", file));
            return null;
        }

        byte[] buffer = afi.GetBuffer();
        string str = System.Text.Encoding.UTF8.GetString(buffer);
        afi.Close();

        return str;
    }

    public static string LoadSepFile(string file)
    {
        byte[] buffer = CGame.Instance.LoadSepFile(file);
        return System.Text.Encoding.UTF8.GetString(buffer);
    }
}

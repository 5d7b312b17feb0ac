/*
 * Exposes the static ChannelSdkManager API to Lua as a class table. Register binds each Lua name
 * to a callback that checks the Lua stack, calls the matching static method and pushes any result
 * back. Every callback returns how many values it left on the stack. Any .NET exception is turned
 * into a Lua error through toluaL_exception, so it does not escape across the native boundary.
 */
using System;
using LuaInterface;

public class ChannelSdkManagerWrap
{
	public ChannelSdkManagerWrap()
	{
	}

	/// <summary>
	/// Must run while the LuaState is open for registration. The names given here are the only ones
	/// Lua code can call, and "New" maps to the zero-argument constructor below.
	/// </summary>
	public static void Register(LuaState L)
	{
		L.BeginClass(typeof(ChannelSdkManager), typeof(System.Object), null);
		L.RegFunction("Init", Init);
		L.RegFunction("Login", Login);
		L.RegFunction("Logout", Logout);
		L.RegFunction("SwitchAccount", SwitchAccount);
		L.RegFunction("GetLoginResult", GetLoginResult);
		L.RegFunction("ShowBBS", ShowBBS);
		L.RegFunction("ShowUserCenter", ShowUserCenter);
		L.RegFunction("ShowCustomerService", ShowCustomerService);
		L.RegFunction("ExitGame", ExitGame);
		L.RegFunction("CallCustomizedFunc", CallCustomizedFunc);
		L.RegFunction("New", _CreateChannelSdkManager);
		L.RegFunction("__tostring", ToLua.op_ToString);
		L.EndClass();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int _CreateChannelSdkManager(IntPtr L)
	{
		try
		{
			int count = LuaDLL.lua_gettop(L);

			// Only a bare New() is accepted; for example, New(1) gives count 1 and raises a Lua
			// error instead of building an object.
			if (count == 0)
			{
				ChannelSdkManager obj = new ChannelSdkManager();
				ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				return LuaDLL.luaL_throw(L, "invalid arguments to ctor method: ChannelSdkManager.New");
			}
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Init(IntPtr L)
	{
		try
		{
			// The wrapped methods are static, so Lua must call them with a dot. A colon call
			// passes the table as an extra argument and fails this zero-count check.
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.Init();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Login(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			// The RESULT value is pushed as the single return value, which is why the method
			// returns 1.
			PRIBERENPlatform.RESULT o = ChannelSdkManager.Login();
			ToLua.Push(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int Logout(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.Logout();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int SwitchAccount(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.SwitchAccount();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int GetLoginResult(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			PRIBERENPlatform.RESULT o = ChannelSdkManager.GetLoginResult();
			ToLua.Push(L, o);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowBBS(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.ShowBBS();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowUserCenter(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.ShowUserCenter();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ShowCustomerService(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.ShowCustomerService();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int ExitGame(IntPtr L)
	{
		try
		{
			ToLua.CheckArgsCount(L, 0);
			ChannelSdkManager.ExitGame();
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int CallCustomizedFunc(IntPtr L)
	{
		try
		{
			// Exactly one argument is required; it is read from stack index 1 as a string and
			// passed on unchanged.
			ToLua.CheckArgsCount(L, 1);
			string arg0 = ToLua.CheckString(L, 1);
			ChannelSdkManager.CallCustomizedFunc(arg0);
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}

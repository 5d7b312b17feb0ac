/*
 * Exposes three static fields of CharacterConst to Lua as a static library table whose fields can
 * be read and written. Each getter pushes the field's current value, and each setter writes
 * straight into the static field. A change made from Lua is therefore seen by any C# code that
 * reads the field afterwards.
 */
using System;
using LuaInterface;

public class CharacterConstWrap
{
	public CharacterConstWrap()
	{
	}

	public static void Register(LuaState L)
	{
		L.BeginStaticLibs("CharacterConst");
		L.RegVar("MOVE_STOP_DISTANCE", get_MOVE_STOP_DISTANCE, set_MOVE_STOP_DISTANCE);
		L.RegVar("REPORT_MOVE_DELTA", get_REPORT_MOVE_DELTA, set_REPORT_MOVE_DELTA);
		L.RegVar("MOUNT_POINT", get_MOUNT_POINT, set_MOUNT_POINT);
		L.EndStaticLibs();
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_MOVE_STOP_DISTANCE(IntPtr L)
	{
		try
		{
			// The float is pushed as a Lua number, widened to double.
			LuaDLL.lua_pushnumber(L, CharacterConst.MOVE_STOP_DISTANCE);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_REPORT_MOVE_DELTA(IntPtr L)
	{
		try
		{
			LuaDLL.lua_pushnumber(L, CharacterConst.REPORT_MOVE_DELTA);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_MOUNT_POINT(IntPtr L)
	{
		try
		{
			ToLua.Push(L, CharacterConst.MOUNT_POINT);
			return 1;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_MOUNT_POINT(IntPtr L)
	{
		try
		{
			// The new value is read from stack index 2; CheckStringArray raises a Lua error when
			// that value cannot be read as a string array.
			string[] arg0 = ToLua.CheckStringArray(L, 2);
			CharacterConst.MOUNT_POINT = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_MOVE_STOP_DISTANCE(IntPtr L)
	{
		try
		{
			// A non-number raises a Lua error. The double is narrowed to float, so 0.1 is stored
			// as the nearest float value.
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			CharacterConst.MOVE_STOP_DISTANCE = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int set_REPORT_MOVE_DELTA(IntPtr L)
	{
		try
		{
			float arg0 = (float)LuaDLL.luaL_checknumber(L, 2);
			CharacterConst.REPORT_MOVE_DELTA = arg0;
			return 0;
		}
		catch(Exception e)
		{
			return LuaDLL.toluaL_exception(L, e);
		}
	}
}

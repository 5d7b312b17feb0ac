/*
 * Registers the CharPart enum with Lua. Each named member, plus count, is a read-only field whose
 * getter pushes that value, and IntToEnum turns a Lua number back into a CharPart.
 */
using System;
using LuaInterface;

public class CharPartWrap
{
	public CharPartWrap()
	{
	}

	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(CharPart));
		L.RegVar("e_head", get_e_head, null);
		L.RegVar("e_armL", get_e_armL, null);
		L.RegVar("e_armR", get_e_armR, null);
		L.RegVar("e_legL", get_e_legL, null);
		L.RegVar("e_legR", get_e_legR, null);
		L.RegVar("e_torso", get_e_torso, null);
		L.RegVar("e_pelvis", get_e_pelvis, null);
		L.RegVar("count", get_count, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		// Setting these static hooks lets generic ToLua code check a stack slot as CharPart and
		// push CharPart values by type alone.
		TypeTraits<CharPart>.Check = CheckType;
		StackTraits<CharPart>.Push = Push;
	}

	static void Push(IntPtr L, CharPart arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(CharPart), L, pos);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_head(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_head);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_armL(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_armL);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_armR(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_armR);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_legL(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_legL);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_legR(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_legR);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_torso(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_torso);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_pelvis(IntPtr L)
	{
		ToLua.Push(L, CharPart.e_pelvis);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_count(IntPtr L)
	{
		// count is exposed like any other member and is pushed as a CharPart, not as a plain
		// number.
		ToLua.Push(L, CharPart.count);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// lua_tonumber yields 0 for a value that is not a number, so IntToEnum("x") or a missing
		// argument gives the enum value 0. Any fraction is dropped by the int cast.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		CharPart o = (CharPart)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}

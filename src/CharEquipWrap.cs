/*
 * Publishes the CharEquip enum to Lua as a read-only table whose fields push the matching enum
 * values. It also installs check and push hooks so other bindings can move CharEquip values across
 * the Lua stack.
 */
using System;
using LuaInterface;

public class CharEquipWrap
{
	public CharEquipWrap()
	{
	}

	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(CharEquip));
		// Passing null as the setter makes each field read-only from Lua.
		L.RegVar("e_Hair", get_e_Hair, null);
		L.RegVar("e_Torso", get_e_Torso, null);
		L.RegVar("e_Leg", get_e_Leg, null);
		L.RegVar("e_Feet", get_e_Feet, null);
		L.RegVar("count", get_count, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		TypeTraits<CharEquip>.Check = CheckType;
		StackTraits<CharEquip>.Push = Push;
	}

	static void Push(IntPtr L, CharEquip arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(CharEquip), L, pos);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_Hair(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Hair);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_Torso(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Torso);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_Leg(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Leg);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_Feet(IntPtr L)
	{
		ToLua.Push(L, CharEquip.e_Feet);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_count(IntPtr L)
	{
		ToLua.Push(L, CharEquip.count);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// The number at index 1 is truncated toward zero and cast with no range check. So 2.7
		// becomes 2, and an integer that names no member still yields a CharEquip value.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		CharEquip o = (CharEquip)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}

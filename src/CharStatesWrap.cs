/*
 * Makes the CharStates enum reachable from Lua. Register builds a read-only table of its four
 * named values and IntToEnum, then sets the ToLua traits hooks that check and push CharStates on
 * the stack.
 */
using System;
using LuaInterface;

public class CharStatesWrap
{
	public CharStatesWrap()
	{
	}

	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(CharStates));
		L.RegVar("e_idle", get_e_idle, null);
		L.RegVar("e_moving", get_e_moving, null);
		L.RegVar("e_death", get_e_death, null);
		L.RegVar("e_control", get_e_control, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		TypeTraits<CharStates>.Check = CheckType;
		StackTraits<CharStates>.Push = Push;
	}

	static void Push(IntPtr L, CharStates arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		// Used through TypeTraits<CharStates>.Check when a binding needs to confirm that a stack
		// slot holds a CharStates value.
		return TypeChecker.CheckEnumType(typeof(CharStates), L, pos);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_idle(IntPtr L)
	{
		ToLua.Push(L, CharStates.e_idle);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_moving(IntPtr L)
	{
		ToLua.Push(L, CharStates.e_moving);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_death(IntPtr L)
	{
		ToLua.Push(L, CharStates.e_death);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_control(IntPtr L)
	{
		ToLua.Push(L, CharStates.e_control);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		// The cast accepts any int, so numbers outside the named members come back as unnamed
		// CharStates values.
		CharStates o = (CharStates)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}

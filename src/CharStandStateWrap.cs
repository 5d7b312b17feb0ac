/*
 * Binds the CharStandState enum into Lua as a table of four read-only members plus IntToEnum. It
 * also registers the type-check and push hooks with ToLua's generic traits.
 */
using System;
using LuaInterface;

public class CharStandStateWrap
{
	public CharStandStateWrap()
	{
	}

	public static void Register(LuaState L)
	{
		L.BeginEnum(typeof(CharStandState));
		L.RegVar("e_standing", get_e_standing, null);
		L.RegVar("e_prowl", get_e_prowl, null);
		L.RegVar("e_prone", get_e_prone, null);
		L.RegVar("e_supine", get_e_supine, null);
		L.RegFunction("IntToEnum", IntToEnum);
		L.EndEnum();
		TypeTraits<CharStandState>.Check = CheckType;
		StackTraits<CharStandState>.Push = Push;
	}

	/// <summary>
	/// Installed as StackTraits&lt;CharStandState&gt;.Push so generic code can push this enum
	/// without knowing its wrapper.
	/// </summary>
	static void Push(IntPtr L, CharStandState arg)
	{
		ToLua.Push(L, arg);
	}

	static bool CheckType(IntPtr L, int pos)
	{
		return TypeChecker.CheckEnumType(typeof(CharStandState), L, pos);
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_standing(IntPtr L)
	{
		ToLua.Push(L, CharStandState.e_standing);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_prowl(IntPtr L)
	{
		ToLua.Push(L, CharStandState.e_prowl);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_prone(IntPtr L)
	{
		ToLua.Push(L, CharStandState.e_prone);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int get_e_supine(IntPtr L)
	{
		ToLua.Push(L, CharStandState.e_supine);
		return 1;
	}

	[MonoPInvokeCallback(typeof(LuaCSFunction))]
	static int IntToEnum(IntPtr L)
	{
		// Reads only index 1; extra arguments are ignored and the argument count is not checked
		// here.
		int arg0 = (int)LuaDLL.lua_tonumber(L, 1);
		CharStandState o = (CharStandState)arg0;
		ToLua.Push(L, o);
		return 1;
	}
}

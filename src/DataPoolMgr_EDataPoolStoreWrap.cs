/// <summary>
/// Exposes DataPoolMgr.EDataPoolStore to Lua as an enum with three read-only members and an
/// IntToEnum converter. Register also installs Push and CheckType as this enum's type traits, which
/// is how other wrappers check and push it, so it must run before code that relies on them.
/// </summary>
public class DataPoolMgr_EDataPoolStoreWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginEnum(typeof(DataPoolMgr.EDataPoolStore));
		L.RegVar("Element", new LuaInterface.LuaCSFunction(get_Element), null);
		L.RegVar("GameUI", new LuaInterface.LuaCSFunction(get_GameUI), null);
		L.RegVar("Server", new LuaInterface.LuaCSFunction(get_Server), null);
		L.RegFunction("IntToEnum", new LuaInterface.LuaCSFunction(IntToEnum));
		L.EndEnum();
		LuaInterface.TypeTraits<DataPoolMgr.EDataPoolStore>.Check = CheckType;
		LuaInterface.StackTraits<DataPoolMgr.EDataPoolStore>.Push = Push;
	}

	static void Push(System.IntPtr L, DataPoolMgr.EDataPoolStore arg)
	{
		LuaInterface.ToLua.Push(L, (System.Enum)arg);
	}

	static bool CheckType(System.IntPtr L, int pos)
	{
		return LuaInterface.TypeChecker.CheckEnumType(typeof(DataPoolMgr.EDataPoolStore), L, pos);
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_Element(System.IntPtr L)
	{
		// Each member getter ignores its arguments and pushes one constant enum value.
		LuaInterface.ToLua.Push(L, (System.Enum)DataPoolMgr.EDataPoolStore.Element);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_GameUI(System.IntPtr L)
	{
		LuaInterface.ToLua.Push(L, (System.Enum)DataPoolMgr.EDataPoolStore.GameUI);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int get_Server(System.IntPtr L)
	{
		LuaInterface.ToLua.Push(L, (System.Enum)DataPoolMgr.EDataPoolStore.Server);
		return 1;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	static int IntToEnum(System.IntPtr L)
	{
		// lua_tonumber reads a non-number as 0 instead of raising an error, and the cast
		// truncates, so 1.8 becomes 1; any int is accepted, even one no member is defined for.
		int arg0 = (int)LuaInterface.LuaDLL.lua_tonumber(L, 1);
		DataPoolMgr.EDataPoolStore o = (DataPoolMgr.EDataPoolStore)arg0;
		LuaInterface.ToLua.Push(L, (System.Enum)o);
		return 1;
	}
}

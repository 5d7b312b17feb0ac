/// <summary>
/// Binds DataPoolMgr to Lua as a class with System.Object as its base. Register lists instance
/// methods, static lookups, a constructor exposed as New, a string conversion and property
/// accessors, then closes the class. Instance wrappers take the manager in slot 1 and their
/// arguments after it, while static wrappers such as GetArray, FindByKey and GetQueryTable take
/// only their own arguments, so Lua must call those with a dot rather than a colon or the argument
/// count check fails. Property accessors fetch the object with ToObject and report failures with a
/// nil-index message naming the field. DPC_PATH and Instance register no setter.
/// </summary>
public class DataPoolMgrWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Everything registered until EndClass belongs to the DataPoolMgr class table.
		L.BeginClass(typeof(DataPoolMgr), typeof(System.Object), null);
		L.RegFunction("Init", new LuaInterface.LuaCSFunction(Init));
		L.RegFunction("ReloadDPC", new LuaInterface.LuaCSFunction(ReloadDPC));
		L.RegFunction("Release", new LuaInterface.LuaCSFunction(Release));
		L.RegFunction("GetArray", new LuaInterface.LuaCSFunction(GetArray));
		L.RegFunction("GetMember", new LuaInterface.LuaCSFunction(GetMember));
		L.RegFunction("FindByKey", new LuaInterface.LuaCSFunction(FindByKey));
		L.RegFunction("GetQueryTable", new LuaInterface.LuaCSFunction(GetQueryTable));
		L.RegFunction("SetKeyOfArray", new LuaInterface.LuaCSFunction(SetKeyOfArray));
		L.RegFunction("TransVar2Table", new LuaInterface.LuaCSFunction(TransVar2Table));
		// Lua's New maps to _CreateDataPoolMgr, which only accepts an empty argument list.
		L.RegFunction("New", new LuaInterface.LuaCSFunction(_CreateDataPoolMgr));
		// __tostring uses ToLua's shared op_ToString, so printing a manager from Lua yields its C#
		// string form.
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// RegVar takes a getter and a setter; isReadDPC, ElementDP, VersionDP and GameUIDP get
		// both and are writable from Lua.
		L.RegVar("isReadDPC", new LuaInterface.LuaCSFunction(get_isReadDPC), new LuaInterface.LuaCSFunction(set_isReadDPC));
		L.RegVar("DPC_PATH", new LuaInterface.LuaCSFunction(get_DPC_PATH), null);
		L.RegVar("ElementDP", new LuaInterface.LuaCSFunction(get_ElementDP), new LuaInterface.LuaCSFunction(set_ElementDP));
		L.RegVar("VersionDP", new LuaInterface.LuaCSFunction(get_VersionDP), new LuaInterface.LuaCSFunction(set_VersionDP));
		L.RegVar("GameUIDP", new LuaInterface.LuaCSFunction(get_GameUIDP), new LuaInterface.LuaCSFunction(set_GameUIDP));
		// Instance gets only a getter, which ignores the stack and pushes DataPoolMgr.Instance.
		L.RegVar("Instance", new LuaInterface.LuaCSFunction(get_Instance), null);
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateDataPoolMgr(System.IntPtr L)
	{
		try
		{
			// lua_gettop gives the number of arguments passed; New() gives 0, while New(1) gives 1
			// and takes the error branch.
			int count = LuaInterface.LuaDLL.lua_gettop(L);

			if (count == 0)
			{
				DataPoolMgr obj = new DataPoolMgr();
				LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			else
			{
				// luaL_throw raises a Lua error carrying this message, so no object is created.
				return LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: DataPoolMgr.New");
			}
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Init(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckObject raises an error when slot 1 is not a DataPoolMgr, so the method must be
			// called as mgr:Init() to pass the manager.
			DataPoolMgr obj = (DataPoolMgr)LuaInterface.ToLua.CheckObject<DataPoolMgr>(L, 1);
			bool o = obj.Init();
			// Init's boolean result is the single value returned to Lua.
			LuaInterface.LuaDLL.lua_pushboolean(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ReloadDPC(System.IntPtr L)
	{
		try
		{
			// Three arguments counting self: the manager, then table name, then data pool name, in
			// that order.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			DataPoolMgr obj = (DataPoolMgr)LuaInterface.ToLua.CheckObject<DataPoolMgr>(L, 1);
			string tabName = LuaInterface.ToLua.CheckString(L, 2);
			string dpcName = LuaInterface.ToLua.CheckString(L, 3);
			// Nothing is pushed back, so Lua learns of failure only through a raised error.
			obj.ReloadDPC(tabName, dpcName);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Release(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			DataPoolMgr obj = (DataPoolMgr)LuaInterface.ToLua.CheckObject<DataPoolMgr>(L, 1);
			obj.Release();
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetArray(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// GetArray is static, so its one argument is the DataPoolVariable itself, not a
			// manager.
			DataPoolVariable var = (DataPoolVariable)LuaInterface.ToLua.CheckObject<DataPoolVariable>(L, 1);
			DataPoolVariable[] o = DataPoolMgr.GetArray(var);
			// Casting to System.Array picks the array overload of Push for the result.
			LuaInterface.ToLua.Push(L, (System.Array)o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetMember(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			DataPoolVariable var = (DataPoolVariable)LuaInterface.ToLua.CheckObject<DataPoolVariable>(L, 1);
			// Same argument and result handling as GetArray, with GetMember as the lookup.
			DataPoolVariable[] o = DataPoolMgr.GetMember(var);
			LuaInterface.ToLua.Push(L, (System.Array)o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int FindByKey(System.IntPtr L)
	{
		try
		{
			// Argument order is store, key space, then key value; the value is truncated to int.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			// Slot 1 must hold an EDataPoolStore value, such as the Element member exposed by the
			// enum wrapper.
			DataPoolMgr.EDataPoolStore dataPool = (DataPoolMgr.EDataPoolStore)LuaInterface.ToLua.CheckObject(L, 1, typeof(DataPoolMgr.EDataPoolStore));
			string keySpace = LuaInterface.ToLua.CheckString(L, 2);
			int id;
			id = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			DataPoolVariable o = DataPoolMgr.FindByKey(dataPool, keySpace, id);
			// The result goes through PushObject unchanged, whatever FindByKey returns for a key
			// that is not found.
			LuaInterface.ToLua.PushObject(L, o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetQueryTable(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			DataPoolMgr.EDataPoolStore dataPool = (DataPoolMgr.EDataPoolStore)LuaInterface.ToLua.CheckObject(L, 1, typeof(DataPoolMgr.EDataPoolStore));
			string tableName = LuaInterface.ToLua.CheckString(L, 2);
			// Two arguments only: the store enum, then the table name.
			LuaInterface.LuaTable o = DataPoolMgr.GetQueryTable(dataPool, tableName);
			// Casting to LuaBaseRef selects the Push overload for Lua references, so the script
			// receives the table that GetQueryTable returned.
			LuaInterface.ToLua.Push(L, (LuaInterface.LuaBaseRef)o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetKeyOfArray(System.IntPtr L)
	{
		try
		{
			// Four arguments in fixed order: store, key space, array name, key member name.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			DataPoolMgr.EDataPoolStore dataPool = (DataPoolMgr.EDataPoolStore)LuaInterface.ToLua.CheckObject(L, 1, typeof(DataPoolMgr.EDataPoolStore));
			string keySpace = LuaInterface.ToLua.CheckString(L, 2);
			string arrayName = LuaInterface.ToLua.CheckString(L, 3);
			string keyName = LuaInterface.ToLua.CheckString(L, 4);
			// No value is returned to Lua.
			DataPoolMgr.SetKeyOfArray(dataPool, keySpace, arrayName, keyName);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int TransVar2Table(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			DataPoolVariable var = (DataPoolVariable)LuaInterface.ToLua.CheckObject<DataPoolVariable>(L, 1);
			// The variable is converted to a LuaTable and pushed back the same way as in
			// GetQueryTable.
			LuaInterface.LuaTable o = DataPoolMgr.TransVar2Table(var);
			LuaInterface.ToLua.Push(L, (LuaInterface.LuaBaseRef)o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isReadDPC(System.IntPtr L)
	{
		// o is declared outside the try so the catch can hand it to toluaL_exception together with
		// the nil-index message.
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			// When slot 1 is nil, obj is null and reading the field throws; the catch turns that
			// into the nil-index error.
			DataPoolMgr obj = (DataPoolMgr)o;
			bool ret = obj.isReadDPC;
			LuaInterface.LuaDLL.lua_pushboolean(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index isReadDPC on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_DPC_PATH(System.IntPtr L)
	{
		try
		{
			// DPC_PATH is static, so no object is read from the stack; the string is pushed
			// directly.
			LuaInterface.LuaDLL.lua_pushstring(L, DataPoolMgr.DPC_PATH);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_ElementDP(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DataPoolMgr obj = (DataPoolMgr)o;
			DataPool ret = obj.ElementDP;
			LuaInterface.ToLua.PushObject(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index ElementDP on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_VersionDP(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DataPoolMgr obj = (DataPoolMgr)o;
			DataPool ret = obj.VersionDP;
			LuaInterface.ToLua.PushObject(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index VersionDP on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_GameUIDP(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DataPoolMgr obj = (DataPoolMgr)o;
			DataPool ret = obj.GameUIDP;
			LuaInterface.ToLua.PushObject(L, ret);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index GameUIDP on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_Instance(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.PushObject(L, DataPoolMgr.Instance);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_isReadDPC(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DataPoolMgr obj = (DataPoolMgr)o;
			bool arg0;
			// For an assignment such as mgr.isReadDPC = true, slot 1 is the manager and slot 2
			// holds the new value.
			arg0 = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			obj.isReadDPC = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index isReadDPC on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_ElementDP(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DataPoolMgr obj = (DataPoolMgr)o;
			// CheckObject rejects a value that is not a DataPool before the field is assigned, so
			// a wrong type leaves ElementDP unchanged.
			DataPool arg0 = (DataPool)LuaInterface.ToLua.CheckObject<DataPool>(L, 2);
			obj.ElementDP = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index ElementDP on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_VersionDP(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DataPoolMgr obj = (DataPoolMgr)o;
			// Same rule as ElementDP: the value in slot 2 must be a DataPool.
			DataPool arg0 = (DataPool)LuaInterface.ToLua.CheckObject<DataPool>(L, 2);
			obj.VersionDP = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index VersionDP on a nil value");
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_GameUIDP(System.IntPtr L)
	{
		object o = null;
		try
		{
			o = LuaInterface.ToLua.ToObject(L, 1);
			DataPoolMgr obj = (DataPoolMgr)o;
			DataPool arg0 = (DataPool)LuaInterface.ToLua.CheckObject<DataPool>(L, 2);
			obj.GameUIDP = arg0;
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e, o, "attempt to index GameUIDP on a nil value");
		}
	}
}

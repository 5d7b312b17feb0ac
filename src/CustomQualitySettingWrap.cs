/// <summary>
/// Exposes the static quality-setting calls to Lua as a static library named CustomQualitySetting.
/// Register opens the library, binds each Lua name to a wrapper and closes it, so it must run on a
/// LuaState before scripts call these functions. Each wrapper checks the exact argument count,
/// reads its one argument from stack slot 1, forwards it to CustomQualitySetting and returns how
/// many values it pushed. A C# exception raised on the way is turned into a Lua error by
/// toluaL_exception instead of leaving the callback.
/// </summary>
public class CustomQualitySettingWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Every RegFunction between BeginStaticLibs and EndStaticLibs lands in the same library
		// table, so a new binding has to be added before EndStaticLibs.
		L.BeginStaticLibs("CustomQualitySetting");
		L.RegFunction("SetQualityLevel", new LuaInterface.LuaCSFunction(SetQualityLevel));
		L.RegFunction("GetQuality", new LuaInterface.LuaCSFunction(GetQuality));
		L.RegFunction("EnableShadow", new LuaInterface.LuaCSFunction(EnableShadow));
		L.RegFunction("SetPoolCacheSize", new LuaInterface.LuaCSFunction(SetPoolCacheSize));
		L.RegFunction("SetLoadingTaskCnt", new LuaInterface.LuaCSFunction(SetLoadingTaskCnt));
		L.RegFunction("SetMipmapLevel", new LuaInterface.LuaCSFunction(SetMipmapLevel));
		L.RegFunction("SetShaderLOD", new LuaInterface.LuaCSFunction(SetShaderLOD));
		L.RegFunction("SetCombineTexSize", new LuaInterface.LuaCSFunction(SetCombineTexSize));
		L.RegFunction("EnableHardShadow", new LuaInterface.LuaCSFunction(EnableHardShadow));
		L.EndStaticLibs();
	}

	/// <summary>
	/// The callback attribute marks the method as one that native Lua code invokes through the
	/// LuaCSFunction delegate; each wrapper below carries it.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetQualityLevel(System.IntPtr L)
	{
		try
		{
			// Exactly one argument is required; a missing or extra argument raises an error before
			// any setting is changed.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			int level;
			// A non-number in slot 1 raises a Lua error; the cast truncates toward zero, so 2.9
			// becomes 2 and -1.5 becomes -1.
			level = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			CustomQualitySetting.SetQualityLevel(level);
			// The return value is the count of results left for Lua, here none.
			return 0;
		}
		catch (System.Exception e)
		{
			// The exception becomes a Lua error, and the returned count is what the Lua runtime
			// receives from the callback.
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetQuality(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			QualityLevel o = CustomQualitySetting.GetQuality();
			// Casting to System.Enum selects the enum overload of Push; the single pushed value is
			// the one result.
			LuaInterface.ToLua.Push(L, (System.Enum)o);
			return 1;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int EnableShadow(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			bool enable;
			// Slot 1 is read as a Lua boolean and passed on unchanged.
			enable = LuaInterface.LuaDLL.luaL_checkboolean(L, 1);
			CustomQualitySetting.EnableShadow(enable);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetPoolCacheSize(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			int level;
			level = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			CustomQualitySetting.SetPoolCacheSize(level);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetLoadingTaskCnt(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			int cnt;
			// The count is truncated the same way, so 3.0 arrives as 3.
			cnt = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			CustomQualitySetting.SetLoadingTaskCnt(cnt);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetMipmapLevel(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			int level;
			level = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			CustomQualitySetting.SetMipmapLevel(level);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetShaderLOD(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			int lod;
			lod = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			CustomQualitySetting.SetShaderLOD(lod);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetCombineTexSize(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			int size;
			// A size such as 1024.0 from Lua arrives as 1024.
			size = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 1);
			CustomQualitySetting.SetCombineTexSize(size);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int EnableHardShadow(System.IntPtr L)
	{
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			bool enable;
			enable = LuaInterface.LuaDLL.luaL_checkboolean(L, 1);
			CustomQualitySetting.EnableHardShadow(enable);
			return 0;
		}
		catch (System.Exception e)
		{
			return LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}

/// <summary>
/// Exposes Game3DAbout.C3DDynamicObject to Lua scripts through the tolua binding layer. Register
/// must run against a LuaState to build the Lua class table, which maps each Lua name to one of the
/// static callbacks below. Each callback reads its arguments from the Lua stack at L, checks their
/// count and types, forwards the call to the C# object, and returns how many values it pushed back.
/// Each callback also catches C# exceptions and turns them into Lua errors instead of letting them
/// propagate.
/// </summary>
public class Game3DAbout_C3DDynamicObjectWrap {
	public static void Register(global::LuaInterface.LuaState L) {
		// Registers the class with Entity as its base type, and every RegFunction call after this
		// goes into that class table until EndClass closes it.
		L.BeginClass(typeof(global::Game3DAbout.C3DDynamicObject), typeof(global::Game3DAbout.Entity), null);
		L.RegFunction("PlayAnimation", new global::LuaInterface.LuaCSFunction(global::Game3DAbout_C3DDynamicObjectWrap.PlayAnimation));
		L.RegFunction("OnUpdate", new global::LuaInterface.LuaCSFunction(global::Game3DAbout_C3DDynamicObjectWrap.OnUpdate));
		L.RegFunction("key", new global::LuaInterface.LuaCSFunction(global::Game3DAbout_C3DDynamicObjectWrap.key));
		L.RegFunction("StopAnimation", new global::LuaInterface.LuaCSFunction(global::Game3DAbout_C3DDynamicObjectWrap.StopAnimation));
		L.RegFunction("SetGameObject", new global::LuaInterface.LuaCSFunction(global::Game3DAbout_C3DDynamicObjectWrap.SetGameObject));
		L.RegFunction("reset", new global::LuaInterface.LuaCSFunction(global::Game3DAbout_C3DDynamicObjectWrap.reset));
		// Lua builds instances through New, which maps to the differently named creator callback.
		L.RegFunction("New", new global::LuaInterface.LuaCSFunction(global::Game3DAbout_C3DDynamicObjectWrap._CreateGame3DAbout_C3DDynamicObject));
		// Lua's tostring on an instance is routed to the shared ToLua.op_ToString helper.
		L.RegFunction("__tostring", new global::LuaInterface.LuaCSFunction(global::LuaInterface.ToLua.op_ToString));
		L.EndClass();
	}

	/// <summary>
	/// The attribute marks this static method as callable from native Lua code, which ahead-of-time
	/// compiled builds need for reverse P/Invoke callbacks.
	/// </summary>
	[global::LuaInterface.MonoPInvokeCallbackAttribute(typeof(global::LuaInterface.LuaCSFunction))]
	private static int _CreateGame3DAbout_C3DDynamicObject(global::System.IntPtr L) {
		try {
			// lua_gettop gives the argument count, and New accepts only zero arguments, so
			// C3DDynamicObject.New(1) falls through to luaL_throw.
			int count = global::LuaInterface.LuaDLL.lua_gettop(L);
			if (count == 0) {
				global::Game3DAbout.C3DDynamicObject obj = new global::Game3DAbout.C3DDynamicObject();
				// Pushes the new object onto the stack and returns 1, the number of results Lua
				// receives.
				global::LuaInterface.ToLua.PushObject(L, obj);
				return 1;
			}
			return global::LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Game3DAbout.C3DDynamicObject.New");
		} catch(global::System.Exception e) {
			return global::LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[global::LuaInterface.MonoPInvokeCallbackAttribute(typeof(global::LuaInterface.LuaCSFunction))]
	private static int PlayAnimation(global::System.IntPtr L) {
		try {
			// The count includes the object itself: obj:PlayAnimation("run", 0.2) puts obj at
			// index 1, the name at 2 and the fade time at 3, so exactly 3 is required.
			global::LuaInterface.ToLua.CheckArgsCount(L, 3);
			global::Game3DAbout.C3DDynamicObject c3DDynamicObject = (global::Game3DAbout.C3DDynamicObject)global::LuaInterface.ToLua.CheckObject<global::Game3DAbout.C3DDynamicObject>(L, 1);
			string anim = global::LuaInterface.ToLua.CheckString(L, 2);
			// Lua numbers arrive as doubles, and the cast narrows them to float, so 0.2 arrives as
			// the nearest float value.
			float fadeTime = (float)global::LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			c3DDynamicObject.PlayAnimation(anim, fadeTime);
			return 0;
		} catch(global::System.Exception e) {
			return global::LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[global::LuaInterface.MonoPInvokeCallbackAttribute(typeof(global::LuaInterface.LuaCSFunction))]
	private static int OnUpdate(global::System.IntPtr L) {
		try {
			global::LuaInterface.ToLua.CheckArgsCount(L, 2);
			global::Game3DAbout.C3DDynamicObject c3DDynamicObject = (global::Game3DAbout.C3DDynamicObject)global::LuaInterface.ToLua.CheckObject<global::Game3DAbout.C3DDynamicObject>(L, 1);
			float deltaTime = (float)global::LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DDynamicObject.OnUpdate(deltaTime);
			return 0;
		} catch(global::System.Exception e) {
			return global::LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[global::LuaInterface.MonoPInvokeCallbackAttribute(typeof(global::LuaInterface.LuaCSFunction))]
	private static int key(global::System.IntPtr L) {
		try {
			global::LuaInterface.ToLua.CheckArgsCount(L, 1);
			global::Game3DAbout.C3DDynamicObject c3DDynamicObject = (global::Game3DAbout.C3DDynamicObject)global::LuaInterface.ToLua.CheckObject<global::Game3DAbout.C3DDynamicObject>(L, 1);
			// The int result is pushed as a Lua integer, and returning 1 gives the caller exactly
			// that one value.
			int key = c3DDynamicObject.key();
			global::LuaInterface.LuaDLL.lua_pushinteger(L, key);
			return 1;
		} catch(global::System.Exception e) {
			return global::LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[global::LuaInterface.MonoPInvokeCallbackAttribute(typeof(global::LuaInterface.LuaCSFunction))]
	private static int StopAnimation(global::System.IntPtr L) {
		try {
			global::LuaInterface.ToLua.CheckArgsCount(L, 2);
			global::Game3DAbout.C3DDynamicObject c3DDynamicObject = (global::Game3DAbout.C3DDynamicObject)global::LuaInterface.ToLua.CheckObject<global::Game3DAbout.C3DDynamicObject>(L, 1);
			string anim = global::LuaInterface.ToLua.CheckString(L, 2);
			c3DDynamicObject.StopAnimation(anim);
			return 0;
		} catch(global::System.Exception e) {
			return global::LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[global::LuaInterface.MonoPInvokeCallbackAttribute(typeof(global::LuaInterface.LuaCSFunction))]
	private static int SetGameObject(global::System.IntPtr L) {
		try {
			global::LuaInterface.ToLua.CheckArgsCount(L, 2);
			global::Game3DAbout.C3DDynamicObject c3DDynamicObject = (global::Game3DAbout.C3DDynamicObject)global::LuaInterface.ToLua.CheckObject<global::Game3DAbout.C3DDynamicObject>(L, 1);
			// The GameObject argument is checked with the non-generic CheckObject against its
			// runtime type and then cast.
			global::UnityEngine.GameObject gameObject = (global::UnityEngine.GameObject)global::LuaInterface.ToLua.CheckObject(L, 2, typeof(global::UnityEngine.GameObject));
			c3DDynamicObject.SetGameObject(gameObject);
			return 0;
		} catch(global::System.Exception e) {
			return global::LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}

	[global::LuaInterface.MonoPInvokeCallbackAttribute(typeof(global::LuaInterface.LuaCSFunction))]
	private static int reset(global::System.IntPtr L) {
		try {
			// reset takes only the object, so obj:reset() passes the count check, while any extra
			// argument fails it.
			global::LuaInterface.ToLua.CheckArgsCount(L, 1);
			global::Game3DAbout.C3DDynamicObject c3DDynamicObject = (global::Game3DAbout.C3DDynamicObject)global::LuaInterface.ToLua.CheckObject<global::Game3DAbout.C3DDynamicObject>(L, 1);
			c3DDynamicObject.reset();
			return 0;
		} catch(global::System.Exception e) {
			return global::LuaInterface.LuaDLL.toluaL_exception(L, e);
		}
	}
}

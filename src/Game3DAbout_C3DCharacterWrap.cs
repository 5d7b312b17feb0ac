/// <summary>
/// Exposes Game3DAbout.C3DCharacter to Lua through the ToLua runtime. Register declares the class
/// with Entity as its base and binds each Lua-visible name to one of the static callbacks below.
/// Every callback follows the same path: it checks the argument count, takes the character from
/// stack slot 1 and the remaining arguments by type, calls the matching C3DCharacter member, pushes
/// any result and returns how many values it left for Lua. Where a method has two forms, the
/// argument count alone picks the overload. Any C# exception inside a callback is caught and turned
/// into a Lua error by toluaL_exception, so it does not propagate into native code.
/// </summary>
public class Game3DAbout_C3DCharacterWrap
{
	/// <summary>
	/// The wrapper keeps no state. The constructor is empty, and every member Lua reaches is
	/// static.
	/// </summary>
	public Game3DAbout_C3DCharacterWrap()
	{
	}
	/// <summary>
	/// Installs the bindings on a LuaState. Every RegFunction and RegVar call has to sit between
	/// BeginClass and EndClass, which open and close the class table that the entries are added to.
	/// </summary>
	public static void Register(LuaInterface.LuaState L)
	{
		// Passing Entity as the base type links this class to Entity's bindings, so members
		// registered for Entity stay reachable from a C3DCharacter in Lua.
		L.BeginClass(typeof(Game3DAbout.C3DCharacter), typeof(Game3DAbout.Entity), null);
		// Each entry maps the Lua name on the left to a callback below. The Lua names match the C#
		// member names, except for New and __tostring.
		L.RegFunction("key", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.key));
		L.RegFunction("Init", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.Init));
		L.RegFunction("SetBaseSpeed", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.SetBaseSpeed));
		L.RegFunction("ToRunning", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.ToRunning));
		L.RegFunction("SetProwlParam", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.SetProwlParam));
		L.RegFunction("ToWalk", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.ToWalk));
		L.RegFunction("ToState", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.ToState));
		L.RegFunction("OnUpdate", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.OnUpdate));
		L.RegFunction("OnLateUpdate", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.OnLateUpdate));
		L.RegFunction("PlayAnimation", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.PlayAnimation));
		L.RegFunction("StopAnimation", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.StopAnimation));
		L.RegFunction("TurnTo", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.TurnTo));
		L.RegFunction("LookAt", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.LookAt));
		L.RegFunction("MoveTo", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.MoveTo));
		L.RegFunction("Move", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.Move));
		L.RegFunction("StopMoving", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.StopMoving));
		L.RegFunction("StopMoveTo", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.StopMoveTo));
		L.RegFunction("PutOnEquip", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.PutOnEquip));
		L.RegFunction("PutOffEquip", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.PutOffEquip));
		L.RegFunction("DropPart", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.DropPart));
		L.RegFunction("HasPart", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.HasPart));
		L.RegFunction("HoldWeapon", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.HoldWeapon));
		L.RegFunction("UnloadWeapon", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.UnloadWeapon));
		L.RegFunction("PutBackPackOn", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.PutBackPackOn));
		L.RegFunction("TakeBackPackOff", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.TakeBackPackOff));
		L.RegFunction("SetAnimGroup", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.SetAnimGroup));
		L.RegFunction("GetAnimGroup", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.GetAnimGroup));
		L.RegFunction("reset", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.reset));
		// New is bound to the constructor callback, so Lua creates an instance with
		// C3DCharacter.New() instead of calling the type.
		L.RegFunction("New", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap._CreateGame3DAbout_C3DCharacter));
		// __tostring is the Lua metamethod behind tostring(). It goes to ToLua's shared helper
		// rather than to a wrapper in this class.
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// RegVar pairs a getter with a setter for each field or property, so both reads and
		// assignments of these names in Lua are routed through the callbacks.
		L.RegVar("isSkill", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.get_isSkill), new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.set_isSkill));
		L.RegVar("angleSpeed", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.get_angleSpeed), new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.set_angleSpeed));
		// The setter is null here, so isMoving can be read from Lua but not assigned.
		L.RegVar("isMoving", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.get_isMoving), null);
		L.RegVar("StandState", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.get_StandState), new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.set_StandState));
		L.RegVar("isFighting", new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.get_isFighting), new LuaInterface.LuaCSFunction(Game3DAbout_C3DCharacterWrap.set_isFighting));
		// Closes the class table. Names registered after this point would not belong to
		// C3DCharacter.
		L.EndClass();
	}
	/// <summary>
	/// This attribute marks the method as a native callback, which ahead-of-time compiled platforms
	/// require for static methods handed to Lua as delegates.
	/// </summary>
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateGame3DAbout_C3DCharacter(System.IntPtr L)
	{
		int result;
		try
		{
			// lua_gettop gives the number of arguments on the stack. New has only a zero-argument
			// form, so C3DCharacter.New(x) with any argument falls to the throw branch.
			int i = LuaInterface.LuaDLL.lua_gettop(L);
			if (i == 0)
			{
				Game3DAbout.C3DCharacter current = new Game3DAbout.C3DCharacter();
				// PushObject wraps the new instance for Lua. A result of 1 tells Lua that one
				// return value is on the stack.
				LuaInterface.ToLua.PushObject(L, current);
				result = 1;
			}
			else
			{
				// Raises a Lua error that names the constructor, so the script sees which call was
				// malformed.
				result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: Game3DAbout.C3DCharacter.New");
			}
		}
		catch (System.Exception exception)
		{
			// Every callback ends with this catch. toluaL_exception turns the C# exception into a
			// Lua error.
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int key(System.IntPtr L)
	{
		int result;
		try
		{
			// Exactly one argument is allowed: the character itself, as passed by c:key(). Any
			// extra argument is an error.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			// CheckObject raises a Lua error when slot 1 is not a C3DCharacter. Scripts therefore
			// need colon syntax, so that the object lands in slot 1.
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			int key = c3DCharacter.key();
			// The int is pushed as a Lua integer, and result 1 counts that single value.
			LuaInterface.LuaDLL.lua_pushinteger(L, key);
			result = 1;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Init(System.IntPtr L)
	{
		int result;
		try
		{
			// There are three arguments: the character, the logic ID and the object type.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The logic ID is read as a 64-bit integer, so values above the int range are kept whole. A
			// plain Lua number would lose precision above 2^53.
			long logicID = LuaInterface.LuaDLL.tolua_checkint64(L, 2);
			// The enum arrives boxed from Lua. CheckObject checks it against ObjectType before the
			// unboxing cast, so a wrong type stops here instead of inside Init.
			ObjectType type = (ObjectType)LuaInterface.ToLua.CheckObject(L, 3, typeof(ObjectType));
			c3DCharacter.Init(logicID, type);
			// Init returns nothing to Lua, so the result is 0.
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetBaseSpeed(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// luaL_checknumber yields a double, and the float cast rounds it. For example, 1.1 is
			// stored as the nearest float, about 1.10000002.
			float walkSpeed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			float runSpeed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			// Walk speed comes before run speed. If a script swaps the two numbers, nothing at
			// this layer detects it.
			c3DCharacter.SetBaseSpeed(walkSpeed, runSpeed);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ToRunning(System.IntPtr L)
	{
		int result;
		try
		{
			// Two arguments means the object plus one speed value. A missing or extra argument
			// raises a Lua error before ToRunning is called.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			float speed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.ToRunning(speed);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetProwlParam(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The value goes through unchanged apart from the float cast. This layer enforces no
			// range.
			float param = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.SetProwlParam(param);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ToWalk(System.IntPtr L)
	{
		int result;
		try
		{
			// This has the same shape as ToRunning: the character plus one speed number.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			float speed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.ToWalk(speed);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int ToState(System.IntPtr L)
	{
		int result;
		try
		{
			// The count includes self, so c:ToState(s) gives 2 and c:ToState(s, name, fade) gives
			// 4. A count of 3, such as a state and name without a fade, reaches the throw below.
			int i = LuaInterface.LuaDLL.lua_gettop(L);
			if (i == 2)
			{
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				CharStates newState = (CharStates)LuaInterface.ToLua.CheckObject(L, 2, typeof(CharStates));
				// The 2-argument form calls the single-parameter ToState. The animation set and
				// fade are left to that overload.
				c3DCharacter.ToState(newState);
				result = 0;
				return result;
			}
			if (i == 4)
			{
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				CharStates newState = (CharStates)LuaInterface.ToLua.CheckObject(L, 2, typeof(CharStates));
				// CheckString raises a Lua error for a non-string argument, so the anim set name
				// must be given explicitly in the 4-argument form.
				string animSetName = LuaInterface.ToLua.CheckString(L, 3);
				// The fade comes in as a double and is narrowed to float, like the other numeric
				// arguments.
				float fade = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				c3DCharacter.ToState(newState, animSetName, fade);
				result = 0;
				return result;
			}
			// This is reached only when the count is neither 2 nor 4.
			result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: Game3DAbout.C3DCharacter.ToState");
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnUpdate(System.IntPtr L)
	{
		int result;
		try
		{
			// The frame delta arrives as a Lua argument. This wrapper reads no clock of its own
			// and simply forwards the number.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			float deltaTime = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.OnUpdate(deltaTime);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int OnLateUpdate(System.IntPtr L)
	{
		int result;
		try
		{
			// This mirrors OnUpdate: the same two-argument check and the delta forwarded as a
			// float.
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			float deltaTime = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.OnLateUpdate(deltaTime);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int PlayAnimation(System.IntPtr L)
	{
		int result;
		try
		{
			// The animation name and fade time are both required. There is no overload without the
			// fade time.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The animation is identified by a string in slot 2. The fade time follows as a number
			// in slot 3.
			string anim = LuaInterface.ToLua.CheckString(L, 2);
			float fadeTime = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			c3DCharacter.PlayAnimation(anim, fadeTime);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int StopAnimation(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// Only the animation name is taken. Unlike PlayAnimation, this method has no fade
			// time.
			string anim = LuaInterface.ToLua.CheckString(L, 2);
			c3DCharacter.StopAnimation(anim);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int TurnTo(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The angle stays a float here. Move and StopMoveTo, by contrast, truncate their angle
			// to int.
			float angle = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			// luaL_checkboolean requires a real boolean in slot 3. In TurnTo the flag cannot be
			// left out, whereas LookAt defaults it.
			bool immediate = LuaInterface.LuaDLL.luaL_checkboolean(L, 3);
			c3DCharacter.TurnTo(angle, immediate);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int LookAt(System.IntPtr L)
	{
		int result;
		try
		{
			// With 2 arguments the method gets only a position and immediate is passed as false.
			// With 3 arguments the caller's flag is used.
			int i = LuaInterface.LuaDLL.lua_gettop(L);
			if (i == 2)
			{
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				// ToVector3 reads slot 2 as a Unity Vector3.
				UnityEngine.Vector3 lookAtPos = LuaInterface.ToLua.ToVector3(L, 2);
				c3DCharacter.LookAt(lookAtPos, false);
				result = 0;
				return result;
			}
			if (i == 3)
			{
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				UnityEngine.Vector3 lookAtPos = LuaInterface.ToLua.ToVector3(L, 2);
				bool immediate = LuaInterface.LuaDLL.luaL_checkboolean(L, 3);
				// The 3-argument form forwards the caller's flag to the same LookAt that the
				// 2-argument form calls with false.
				c3DCharacter.LookAt(lookAtPos, immediate);
				result = 0;
				return result;
			}
			result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: Game3DAbout.C3DCharacter.LookAt");
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int MoveTo(System.IntPtr L)
	{
		int result;
		try
		{
			// There are two overloads, with 3 or 4 arguments. The shorter one calls the MoveTo that
			// takes a speed, the longer one the MoveTo that takes a time and faceTo.
			int i = LuaInterface.LuaDLL.lua_gettop(L);
			if (i == 3)
			{
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				UnityEngine.Vector3 targetPos = LuaInterface.ToLua.ToVector3(L, 2);
				float speed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
				c3DCharacter.MoveTo(targetPos, speed);
				result = 0;
				return result;
			}
			// In this form slot 3 is a duration, not a speed. c:MoveTo(p, 2) moves at speed 2,
			// while c:MoveTo(p, 2, true) uses a time of 2, so the same number changes meaning once
			// a boolean follows it.
			if (i == 4)
			{
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				UnityEngine.Vector3 targetPos = LuaInterface.ToLua.ToVector3(L, 2);
				float time = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
				bool faceTo = LuaInterface.LuaDLL.luaL_checkboolean(L, 4);
				c3DCharacter.MoveTo(targetPos, time, faceTo);
				result = 0;
				return result;
			}
			// Any count other than 3 or 4 ends here.
			result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: Game3DAbout.C3DCharacter.MoveTo");
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int Move(System.IntPtr L)
	{
		int result;
		try
		{
			// There are four arguments: the character, the start position, the angle and the
			// speed.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			UnityEngine.Vector3 from = LuaInterface.ToLua.ToVector3(L, 2);
			// The (int) cast truncates toward zero. For example, 2.7 becomes 2 and -1.5 becomes
			// -1, so fractional angles are silently dropped.
			int angle = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			// Speed stays a float, unlike the angle before it.
			float speed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			c3DCharacter.Move(from, angle, speed);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int StopMoving(System.IntPtr L)
	{
		int result;
		try
		{
			// Only the character is taken. There is no argument that picks which movement to stop.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			c3DCharacter.StopMoving();
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int StopMoveTo(System.IntPtr L)
	{
		int result;
		try
		{
			// The argument order here is position, speed, then facing angle, which is not the same
			// as in Move. Scripts must match each signature separately.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			UnityEngine.Vector3 targetPos = LuaInterface.ToLua.ToVector3(L, 2);
			float speed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 3);
			// The facing value is truncated like Move's angle. For example, 90.6 becomes 90.
			int faceDir = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			c3DCharacter.StopMoveTo(targetPos, speed, faceDir);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int PutOnEquip(System.IntPtr L)
	{
		int result;
		try
		{
			// There are four arguments: the character, the slot position, the root path and the
			// prefab postfix.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The position is passed as a plain int with the same truncation, for example 3.9
			// becomes 3. Its range is not checked at this layer.
			int pos = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			string rootPath = LuaInterface.ToLua.CheckString(L, 3);
			// Both the root path and the prefab postfix are required strings. nil is not
			// accepted.
			string prefabPostFixName = LuaInterface.ToLua.CheckString(L, 4);
			c3DCharacter.PutOnEquip(pos, rootPath, prefabPostFixName);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int PutOffEquip(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The truncation is the same as in PutOnEquip, so 2.5 and 2 both reach PutOffEquip as
			// 2, the same slot that PutOnEquip would have received.
			int pos = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.PutOffEquip(pos);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int DropPart(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The slot is truncated as in PutOnEquip and PutOffEquip.
			int pos = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			// The limbs flag is required here. Unlike HoldWeapon, this method has no overload that
			// defaults it.
			bool createLimbs = LuaInterface.LuaDLL.luaL_checkboolean(L, 3);
			c3DCharacter.DropPart(pos, createLimbs);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int HasPart(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The mask is truncated to int before the query. For example, 4.8 becomes 4, so a
			// fractional mask tests a different value than the script wrote.
			int mask = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			bool hasPart = c3DCharacter.HasPart(mask);
			// The result is pushed as a Lua boolean, and result 1 returns it.
			LuaInterface.LuaDLL.lua_pushboolean(L, hasPart);
			result = 1;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int HoldWeapon(System.IntPtr L)
	{
		int result;
		try
		{
			// With 4 arguments ignore defaults to false. With 5 arguments the fifth value is read
			// as a boolean. Any other count throws.
			int i = LuaInterface.LuaDLL.lua_gettop(L);
			if (i == 4)
			{
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				string prefabPath = LuaInterface.ToLua.CheckString(L, 2);
				string mount = LuaInterface.ToLua.CheckString(L, 3);
				// The anim group is truncated to an int, for example 1.5 becomes 1.
				int animGroup = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				c3DCharacter.HoldWeapon(prefabPath, mount, animGroup, false);
				result = 0;
				return result;
			}
			if (i == 5)
			{
				// The 5-argument form reads the same first three values as the 4-argument form,
				// then the flag from slot 5.
				Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
				string prefabPath = LuaInterface.ToLua.CheckString(L, 2);
				string mount = LuaInterface.ToLua.CheckString(L, 3);
				int animGroup = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
				bool ignore = LuaInterface.LuaDLL.luaL_checkboolean(L, 5);
				c3DCharacter.HoldWeapon(prefabPath, mount, animGroup, ignore);
				result = 0;
				return result;
			}
			// Counts other than 4 or 5 end here, so the prefab path, mount and anim group are
			// never optional.
			result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to method: Game3DAbout.C3DCharacter.HoldWeapon");
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int UnloadWeapon(System.IntPtr L)
	{
		int result;
		try
		{
			// Only the character is taken. Nothing identifies which weapon to unload.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			c3DCharacter.UnloadWeapon();
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int PutBackPackOn(System.IntPtr L)
	{
		int result;
		try
		{
			// The prefab path and mount are both required. The backpack is identified by strings
			// only.
			LuaInterface.ToLua.CheckArgsCount(L, 3);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			string prefabPath = LuaInterface.ToLua.CheckString(L, 2);
			string mount = LuaInterface.ToLua.CheckString(L, 3);
			// Both strings are forwarded unchanged. This layer does not check that either one is
			// empty.
			c3DCharacter.PutBackPackOn(prefabPath, mount);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int TakeBackPackOff(System.IntPtr L)
	{
		int result;
		try
		{
			// Only the character is taken, as with UnloadWeapon.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			c3DCharacter.TakeBackPackOff();
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SetAnimGroup(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The group is truncated to int. For example, 2.7 is passed as 2.
			int group = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.SetAnimGroup(group);
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetAnimGroup(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			// The group is pushed as a Lua integer, and result 1 returns it.
			int animGroup = c3DCharacter.GetAnimGroup();
			LuaInterface.LuaDLL.lua_pushinteger(L, animGroup);
			result = 1;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int reset(System.IntPtr L)
	{
		int result;
		try
		{
			// Only the character is taken. Lua reaches this method under the lower-case name
			// reset.
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)LuaInterface.ToLua.CheckObject<Game3DAbout.C3DCharacter>(L, 1);
			c3DCharacter.reset();
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception);
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isSkill(System.IntPtr L)
	{
		// obj is declared outside the try so that the catch can pass it to toluaL_exception. If
		// slot 1 was nil, obj is still null when the catch runs.
		object obj = null;
		int result;
		try
		{
			// ToObject does no type check. A nil makes the field read below throw, and a wrong
			// type makes the cast on the next line throw. The catch turns either one into a Lua
			// error.
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			bool isSkill = c3DCharacter.isSkill;
			LuaInterface.LuaDLL.lua_pushboolean(L, isSkill);
			result = 1;
		}
		catch (System.Exception exception)
		{
			// The object and a message naming the field are passed along, so that a nil receiver
			// produces an error that mentions isSkill.
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index isSkill on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_angleSpeed(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			float angleSpeed = c3DCharacter.angleSpeed;
			// The float is widened to double for lua_pushnumber. Widening is exact, so 0.1f reads
			// back in Lua as about 0.100000001, not 0.1.
			LuaInterface.LuaDLL.lua_pushnumber(L, (double)angleSpeed);
			result = 1;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index angleSpeed on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isMoving(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			// This getter has no setter partner, because Register passes null for isMoving.
			bool isMoving = c3DCharacter.isMoving;
			LuaInterface.LuaDLL.lua_pushboolean(L, isMoving);
			result = 1;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index isMoving on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_StandState(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			CharStandState standState = c3DCharacter.StandState;
			// The enum goes out through the general Push path. set_StandState checks the same
			// CharStandState type, so a value read here can be assigned back.
			LuaInterface.ToLua.Push(L, standState);
			result = 1;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index StandState on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isFighting(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			bool isFighting = c3DCharacter.isFighting;
			LuaInterface.LuaDLL.lua_pushboolean(L, isFighting);
			result = 1;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index isFighting on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_isSkill(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			// Setters read the new value from slot 2, with the object in slot 1. The value must be
			// a boolean, and a number or nil raises an error rather than being treated as truthy.
			bool isSkill = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			c3DCharacter.isSkill = isSkill;
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index isSkill on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_angleSpeed(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			// Narrowing to float can overflow. For example, 1e40 becomes float infinity, and that
			// is what gets stored.
			float angleSpeed = (float)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			c3DCharacter.angleSpeed = angleSpeed;
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index angleSpeed on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_StandState(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			// CheckObject verifies the value against CharStandState before the unboxing cast, so a
			// value of another type is rejected here.
			CharStandState standState = (CharStandState)LuaInterface.ToLua.CheckObject(L, 2, typeof(CharStandState));
			c3DCharacter.StandState = standState;
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index StandState on a nil value");
		}
		return result;
	}
	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_isFighting(System.IntPtr L)
	{
		object obj = null;
		int result;
		try
		{
			obj = LuaInterface.ToLua.ToObject(L, 1);
			Game3DAbout.C3DCharacter c3DCharacter = (Game3DAbout.C3DCharacter)obj;
			// As with isSkill, slot 2 must hold a boolean before the field is assigned.
			bool isFighting = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			c3DCharacter.isFighting = isFighting;
			result = 0;
		}
		catch (System.Exception exception)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, exception, obj, "attempt to index isFighting on a nil value");
		}
		return result;
	}
}

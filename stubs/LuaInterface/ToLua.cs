// Stands in for the tolua binding's core (callback delegate, attributes, traits, LuaDLL, ToLua) over KeraLua.
using System;
using System.Runtime.InteropServices;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    public sealed class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    public sealed class NoToLuaAttribute : Attribute
    {
    }

    public class LuaException : Exception
    {
        public LuaException(string message) : base(message)
        {
        }
    }

    public static class TypeTraits<T>
    {
        /// <summary>
        /// Check is never assigned here, so it stays null and calling it throws; tolua gives it a
        /// default check of the value's type.
        /// </summary>
        public static Func<IntPtr, int, bool> Check;
    }

    public static class StackTraits<T>
    {
        public static Action<IntPtr, T> Push = (L, value) => ToLua.Push(L, value);
    }

    public static class TypeChecker
    {
        public static bool CheckEnumType(Type type, IntPtr L, int pos)
        {
            return type.IsInstanceOfType(ToLua.ToObject(L, pos));
        }
    }

    // Errors found in C# never unwind through Lua: they are kept here and the Lua wrapper of the
    // running function raises them once it has returned.
    public static class LuaDLL
    {
        [ThreadStatic] internal static string pending;

        [DllImport("lua54", CallingConvention = CallingConvention.Cdecl)]
        static extern IntPtr lua_tolstring(IntPtr L, int index, out UIntPtr len);

        [DllImport("lua54", CallingConvention = CallingConvention.Cdecl)]
        internal static extern IntPtr lua_touserdata(IntPtr L, int index);

        static KeraLua.Lua Of(IntPtr L)
        {
            LuaState.Get(L, out KeraLua.Lua lua);
            return lua;
        }

        public static int lua_gettop(IntPtr L)
        {
            return Of(L).GetTop();
        }

        public static double lua_tonumber(IntPtr L, int index)
        {
            return Of(L).ToNumber(index);
        }

        public static void lua_pushnumber(IntPtr L, double value)
        {
            Of(L).PushNumber(value);
        }

        public static void lua_pushinteger(IntPtr L, long value)
        {
            Of(L).PushInteger(value);
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            Of(L).PushBoolean(value);
        }

        public static void lua_pushstring(IntPtr L, string value)
        {
            ToLua.Push(L, value);
        }

        public static double luaL_checknumber(IntPtr L, int index)
        {
            KeraLua.Lua lua = Of(L);
            if (!lua.IsNumber(index))
            {
                throw ToLua.ArgError(L, index, "number");
            }
            return lua.ToNumber(index);
        }

        public static bool luaL_checkboolean(IntPtr L, int index)
        {
            KeraLua.Lua lua = Of(L);
            if (lua.Type(index) != LuaType.Boolean)
            {
                throw ToLua.ArgError(L, index, "boolean");
            }
            return lua.ToBoolean(index);
        }

        public static long tolua_checkint64(IntPtr L, int index)
        {
            long? value = Of(L).ToIntegerX(index);
            if (value == null)
            {
                throw ToLua.ArgError(L, index, "integer");
            }
            return value.Value;
        }

        public static IntPtr tolua_tolstring(IntPtr L, int index, out int len)
        {
            IntPtr p = lua_tolstring(L, index, out UIntPtr n);
            len = (int)n;
            return p;
        }

        public static int luaL_throw(IntPtr L, string message)
        {
            throw new LuaException(message);
        }

        public static int toluaL_exception(IntPtr L, Exception e)
        {
            pending = e.Message;
            return 0;
        }

        public static int toluaL_exception(IntPtr L, Exception e, object o, string message)
        {
            pending = o != null ? e.Message : message;
            return 0;
        }
    }

    public static class ToLua
    {
        public static void Push(IntPtr L, object o)
        {
            LuaState.Get(L, out KeraLua.Lua lua).Push(lua, o);
        }

        public static void PushObject(IntPtr L, object o)
        {
            Push(L, o);
        }

        public static object ToObject(IntPtr L, int index)
        {
            return LuaState.Get(L, out KeraLua.Lua lua).ToObject(lua, index);
        }

        public static object CheckObject<T>(IntPtr L, int index)
        {
            return CheckObject(L, index, typeof(T));
        }

        public static object CheckObject(IntPtr L, int index, Type type)
        {
            LuaState state = LuaState.Get(L, out KeraLua.Lua lua);
            if (lua.IsNoneOrNil(index))
            {
                return null;
            }
            object o = state.ToObject(lua, index);
            if (!type.IsInstanceOfType(o))
            {
                throw ArgError(L, index, type.FullName);
            }
            return o;
        }

        public static string CheckString(IntPtr L, int index)
        {
            LuaState.Get(L, out KeraLua.Lua lua);
            switch (lua.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return null;
                case LuaType.String:
                case LuaType.Number:
                    return lua.ToString(index, false);
            }
            throw ArgError(L, index, "string");
        }

        public static string[] CheckStringArray(IntPtr L, int index)
        {
            LuaState state = LuaState.Get(L, out KeraLua.Lua lua);
            index = lua.AbsIndex(index);
            switch (lua.Type(index))
            {
                case LuaType.None:
                case LuaType.Nil:
                    return null;
                case LuaType.Table:
                    string[] result = new string[lua.RawLen(index)];
                    for (int i = 0; i < result.Length; i++)
                    {
                        lua.RawGetInteger(index, i + 1);
                        result[i] = lua.Type(-1) == LuaType.String ? lua.ToString(-1, false) : null;
                        lua.Pop(1);
                        if (result[i] == null)
                        {
                            throw new LuaException(string.Format("bad argument #{0} (string[] expected, item {1} is not a string)", index, i + 1));
                        }
                    }
                    return result;
            }
            if (state.ToObject(lua, index) is string[] array)
            {
                return array;
            }
            throw ArgError(L, index, "string[]");
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int top = LuaDLL.lua_gettop(L);
            if (top != count)
            {
                throw new LuaException(string.Format("wrong number of arguments: {0} given, {1} expected", top, count));
            }
        }

        public static Vector3 ToVector3(IntPtr L, int index)
        {
            LuaState.Get(L, out KeraLua.Lua lua);
            index = lua.AbsIndex(index);
            float[] xyz = new float[3];
            if (lua.Type(index) == LuaType.Table)
            {
                for (int i = 0; i < 3; i++)
                {
                    lua.PushString("xyz".Substring(i, 1));
                    lua.RawGet(index);
                    xyz[i] = (float)lua.ToNumber(-1);
                    lua.Pop(1);
                }
            }
            return new Vector3(xyz[0], xyz[1], xyz[2]);
        }

        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int op_ToString(IntPtr L)
        {
            object o = ToObject(L, 1);
            Push(L, o != null ? o.ToString() : null);
            return 1;
        }

        internal static LuaException ArgError(IntPtr L, int index, string expected)
        {
            LuaState state = LuaState.Get(L, out KeraLua.Lua lua);
            object o = state.ToObject(lua, index);
            string got = o != null ? o.GetType().FullName : lua.TypeName(lua.Type(index));
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", index, expected, got));
        }
    }
}

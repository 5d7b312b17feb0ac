// Stands in for the tolua references to Lua values held by C#: LuaBaseRef, LuaFunction, LuaTable.
using System;
using KeraLua;

namespace LuaInterface
{
    public class LuaBaseRef : IDisposable
    {
        internal int reference;
        internal readonly LuaState state;

        internal LuaBaseRef(int reference, LuaState state)
        {
            this.reference = reference;
            this.state = state;
        }

        ~LuaBaseRef()
        {
            if (reference > 0)
            {
                state.Unref(reference, true);
            }
        }

        public void Dispose()
        {
            if (reference > 0)
            {
                state.Unref(reference, false);
            }
            reference = 0;
            GC.SuppressFinalize(this);
        }
    }

    public class LuaFunction : LuaBaseRef
    {
        int oldTop;

        internal LuaFunction(int reference, LuaState state) : base(reference, state)
        {
        }

        public void Call()
        {
            int top = BeginPCall();
            PCall();
            state.lua.SetTop(top);
        }

        public void Call<T1>(T1 arg1)
        {
            int top = BeginPCall();
            StackTraits<T1>.Push(state.lua.Handle, arg1);
            PCall();
            state.lua.SetTop(top);
        }

        public void Call<T1, T2>(T1 arg1, T2 arg2)
        {
            int top = BeginPCall();
            StackTraits<T1>.Push(state.lua.Handle, arg1);
            StackTraits<T2>.Push(state.lua.Handle, arg2);
            PCall();
            state.lua.SetTop(top);
        }

        // Calls with any arguments and hands back every result (numbers as double, tables as LuaTable).
        public object[] Invoke(params object[] args)
        {
            int top = BeginPCall();
            foreach (object arg in args)
            {
                PushObject(arg);
            }
            PCall();
            object[] results = new object[state.lua.GetTop() - top - 1];
            for (int i = 0; i < results.Length; i++)
            {
                results[i] = state.ToVariant(state.lua, top + 2 + i);
            }
            state.lua.SetTop(top);
            return results;
        }

        public int BeginPCall()
        {
            KeraLua.Lua lua = state.lua;
            oldTop = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, state.tracebackRef);
            lua.RawGetInteger(LuaRegistry.Index, reference);
            return oldTop;
        }

        public void PushObject(object o)
        {
            state.Push(state.lua, o);
        }

        public void PushByteBuffer(byte[] buffer, int len)
        {
            state.lua.PushBuffer(len == buffer.Length ? buffer : buffer[..len]);
        }

        public void PCall()
        {
            KeraLua.Lua lua = state.lua;
            int top = oldTop;
            if (lua.PCall(lua.GetTop() - top - 2, -1, top + 1) != LuaStatus.OK)
            {
                string error = lua.ToString(-1, false);
                lua.SetTop(top);
                throw new LuaException(error);
            }
        }

        public void EndPCall()
        {
            state.lua.SetTop(oldTop);
        }
    }

    public class LuaTable : LuaBaseRef
    {
        internal LuaTable(int reference, LuaState state) : base(reference, state)
        {
        }

        public object this[string key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        public object this[int key]
        {
            get { return Get(key); }
            set { Set(key, value); }
        }

        object Get(object key)
        {
            KeraLua.Lua lua = state.lua;
            lua.RawGetInteger(LuaRegistry.Index, reference);
            state.Push(lua, key);
            lua.RawGet(-2);
            object value = state.ToVariant(lua, -1);
            lua.Pop(2);
            return value;
        }

        void Set(object key, object value)
        {
            KeraLua.Lua lua = state.lua;
            lua.RawGetInteger(LuaRegistry.Index, reference);
            state.Push(lua, key);
            state.Push(lua, value);
            lua.RawSet(-3);
            lua.Pop(1);
        }
    }
}

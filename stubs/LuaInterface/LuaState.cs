// Stands in for the tolua LuaState: one Lua 5.4 VM (KeraLua), its registration API and the C# objects it holds.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using KeraLua;
using UnityEngine;

namespace LuaInterface
{
    public class LuaState : IDisposable
    {
        // Runs once per state. A registered C# function is called through wrap(): when its last
        // result is ERR, the message before it is raised as a Lua error. Class, enum and library
        // tables share meta(): methods sit in the metatable, getters and setters in its GET and SET
        // tables, and a metatable's own metatable is its base type's.
        const string Helper = @"
local ERR, gc, log = ...
local rawget, rawset, rawequal, getmetatable, setmetatable, select, error, tostring, concat =
    rawget, rawset, rawequal, getmetatable, setmetatable, select, error, tostring, table.concat
local GET, SET = {}, {}
local function chk(...)
    local n = select('#', ...)
    if n > 0 and rawequal(select(n, ...), ERR) then error((...), 2) end
    return ...
end
local function wrap(f) return function(...) return chk(f(...)) end end
local function index(o, k)
    local mt = getmetatable(o)
    while mt do
        local v = rawget(mt, k)
        if v ~= nil then return v end
        v = rawget(mt, GET)[k]
        if v then return v(o) end
        mt = getmetatable(mt)
    end
end
local function newindex(o, k, v)
    local mt = getmetatable(o)
    while mt do
        local s = rawget(mt, SET)[k]
        if s then return s(o, v) end
        mt = getmetatable(mt)
    end
    error('field or property ' .. tostring(k) .. ' does not exist or is read-only', 2)
end
log = wrap(log)
print = function(...)
    local t = {}
    for i = 1, select('#', ...) do t[i] = tostring((select(i, ...))) end
    log(concat(t, '\t'))
end
return {
    meta = function() return { __index = index, __newindex = newindex, __gc = gc, [GET] = {}, [SET] = {} } end,
    func = function(t, name, f) rawset(t, name, wrap(f)) end,
    var = function(mt, name, g, s)
        rawget(mt, GET)[name] = wrap(g)
        if s then rawget(mt, SET)[name] = wrap(s) end
    end,
    cache = setmetatable({}, { __mode = 'v' }),
    traceback = debug.traceback,
}";

        static readonly IntPtr ErrTag = Marshal.AllocHGlobal(1);
        static readonly List<LuaState> states = new List<LuaState>();

        internal KeraLua.Lua lua;
        internal int tracebackRef;
        int metaRef, funcRef, varRef, cacheRef;
        string regName;
        readonly Dictionary<Type, int> metaMap = new Dictionary<Type, int>();
        readonly List<KeraLua.LuaFunction> keep = new List<KeraLua.LuaFunction>();
        readonly List<object> objs = new List<object>();
        readonly Stack<int> freeIds = new Stack<int>();
        readonly Dictionary<object, int> ids = new Dictionary<object, int>(ReferenceEqualityComparer.Instance);
        readonly Dictionary<object, object> enumBoxes = new Dictionary<object, object>();
        readonly ConcurrentQueue<int> lostRefs = new ConcurrentQueue<int>();

        public LuaState()
        {
            lua = new KeraLua.Lua(true);
            lua.Encoding = Encoding.UTF8;
            states.Add(this);
            lua.LoadString(Helper, "=LuaState");
            lua.PushLightUserData(ErrTag);
            PushFunction(Collect);
            PushFunction(Log);
            Check(lua.PCall(3, 1, 0));
            metaRef = FieldRef("meta");
            funcRef = FieldRef("func");
            varRef = FieldRef("var");
            cacheRef = FieldRef("cache");
            tracebackRef = FieldRef("traceback");
            lua.Pop(1);
            PushMeta(typeof(object));
            RegFunction("__tostring", ToLua.op_ToString);
            PushMeta(typeof(Enum));
            RegFunction("__tostring", ToLua.op_ToString);
            PushMeta(typeof(Array));
            RegFunction("__tostring", ToLua.op_ToString);
            RegFunction("__index", ArrayIndex);
            RegFunction("__len", ArrayLength);
            lua.Pop(3);
        }

        internal static LuaState Get(IntPtr L, out KeraLua.Lua lua)
        {
            foreach (LuaState s in states)
            {
                if (s.lua.Handle == L)
                {
                    lua = s.lua;
                    return s;
                }
            }
            lua = KeraLua.Lua.FromIntPtr(L);
            lua.Encoding = Encoding.UTF8;
            IntPtr main = lua.MainThread.Handle;
            return states.Find(s => s.lua.Handle == main);
        }

        public bool BeginModule(string name)
        {
            if (name == null)
            {
                lua.PushGlobalTable();
                return true;
            }
            lua.PushString(name);
            if (lua.RawGet(-2) != LuaType.Table)
            {
                lua.Pop(1);
                lua.NewTable();
                lua.PushString(name);
                lua.PushCopy(-2);
                lua.RawSet(-4);
            }
            return true;
        }

        public void EndModule()
        {
            lua.Pop(1);
        }

        /// <summary>
        /// attachedName is ignored, so the table is always named after t.Name, and the method
        /// returns 0. tolua uses attachedName when one is given and returns the class metatable's
        /// registry reference.
        /// </summary>
        public int BeginClass(Type t, Type baseType, string attachedName = null)
        {
            PushMeta(t);
            if (baseType != null)
            {
                PushMeta(baseType);
                lua.SetMetaTable(-2);
            }
            regName = t.Name;
            return 0;
        }

        public void EndClass()
        {
            EndTable();
        }

        public int BeginEnum(Type t)
        {
            NewMeta();
            regName = t.Name;
            return 0;
        }

        public void EndEnum()
        {
            EndTable();
        }

        public void BeginStaticLibs(string name)
        {
            NewMeta();
            regName = name;
        }

        public void EndStaticLibs()
        {
            EndTable();
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            lua.RawGetInteger(LuaRegistry.Index, funcRef);
            lua.PushCopy(-2);
            lua.PushString(name);
            PushFunction(func);
            Check(lua.PCall(3, 0, 0));
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            lua.RawGetInteger(LuaRegistry.Index, varRef);
            lua.PushCopy(-2);
            lua.PushString(name);
            PushFunction(get);
            if (set != null)
            {
                PushFunction(set);
            }
            else
            {
                lua.PushNil();
            }
            Check(lua.PCall(4, 0, 0));
        }

        /// <summary>
        /// Each call takes a new registry reference and returns a new LuaFunction. tolua keeps a
        /// cache by name and hands back the same LuaFunction while it is alive.
        /// </summary>
        public LuaFunction GetFunction(string name, bool beLogMiss = true)
        {
            if (PushPath(name) == LuaType.Function)
            {
                return new LuaFunction(lua.Ref(LuaRegistry.Index), this);
            }
            lua.Pop(1);
            if (beLogMiss)
            {
                Debug.LogError(string.Format("Lua function {0} not found", name));
            }
            return null;
        }

        public LuaTable GetTable(string name, bool beLogMiss = true)
        {
            if (PushPath(name) == LuaType.Table)
            {
                return new LuaTable(lua.Ref(LuaRegistry.Index), this);
            }
            lua.Pop(1);
            if (beLogMiss)
            {
                Debug.LogError(string.Format("Lua table {0} not found", name));
            }
            return null;
        }

        public LuaTable NewTable(int narr, int nrec)
        {
            while (lostRefs.TryDequeue(out int lost))
            {
                lua.Unref(LuaRegistry.Index, lost);
            }
            lua.CreateTable(narr, nrec);
            return new LuaTable(lua.Ref(LuaRegistry.Index), this);
        }

        public void DoString(string chunk, string chunkName = "LuaState")
        {
            int top = lua.GetTop();
            lua.RawGetInteger(LuaRegistry.Index, tracebackRef);
            if (lua.LoadString(chunk, "@" + chunkName) != LuaStatus.OK || lua.PCall(0, 0, top + 1) != LuaStatus.OK)
            {
                string error = lua.ToString(-1, false);
                lua.SetTop(top);
                throw new LuaException(error);
            }
            lua.SetTop(top);
        }

        public void Dispose()
        {
            lua.Close();
            states.Remove(this);
            keep.Clear();
        }

        // A reference dropped without Dispose is released by the next NewTable on the game thread.
        internal void Unref(int reference, bool finalizing)
        {
            if (finalizing)
            {
                lostRefs.Enqueue(reference);
            }
            else if (states.Contains(this))
            {
                lua.Unref(LuaRegistry.Index, reference);
            }
        }

        internal void Push(KeraLua.Lua l, object o)
        {
            switch (o)
            {
                case null:
                    l.PushNil();
                    return;
                case UnityEngine.Object u when u == null:
                    l.PushNil();
                    return;
                case bool b:
                    l.PushBoolean(b);
                    return;
                case string s:
                    l.PushString(s);
                    return;
                case sbyte or byte or short or ushort or int or uint or long or ulong:
                    l.PushInteger(Convert.ToInt64(o));
                    return;
                case float or double or decimal:
                    // Whole numbers go as Lua integers, so scripts print 2 rather than 2.0.
                    double d = Convert.ToDouble(o);
                    if (d == Math.Floor(d) && Math.Abs(d) < 1e15)
                    {
                        l.PushInteger((long)d);
                    }
                    else
                    {
                        l.PushNumber(d);
                    }
                    return;
                // A Vector3 goes to Lua as a bare table with fields x, y and z and no metatable,
                // so the Lua Vector3 methods and operators are not there. tolua pushes it with its
                // Lua Vector3 metatable.
                case Vector3 v:
                    l.CreateTable(0, 3);
                    SetNumber(l, "x", v.x);
                    SetNumber(l, "y", v.y);
                    SetNumber(l, "z", v.z);
                    return;
                case LuaBaseRef r:
                    if (r.reference > 0)
                    {
                        l.RawGetInteger(LuaRegistry.Index, r.reference);
                    }
                    else
                    {
                        l.PushNil();
                    }
                    return;
                case Enum:
                    if (!enumBoxes.TryGetValue(o, out object box))
                    {
                        enumBoxes[o] = box = o;
                    }
                    PushUserData(l, box);
                    return;
            }
            PushUserData(l, o);
        }

        internal object ToObject(KeraLua.Lua l, int index)
        {
            if (l.Type(index) != LuaType.UserData)
            {
                return null;
            }
            int id = Marshal.ReadInt32(l.ToUserData(index));
            if (id < 0 || id >= objs.Count)
            {
                return null;
            }
            index = l.AbsIndex(index);
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            l.RawGetInteger(-1, id);
            bool ours = l.RawEqual(-1, index);
            l.Pop(2);
            return ours ? objs[id] : null;
        }

        // Numbers come back as double, as the game unboxes them.
        internal object ToVariant(KeraLua.Lua l, int index)
        {
            switch (l.Type(index))
            {
                case LuaType.Boolean:
                    return l.ToBoolean(index);
                case LuaType.Number:
                    return l.ToNumber(index);
                case LuaType.String:
                    return l.ToString(index, false);
                case LuaType.Table:
                    l.PushCopy(index);
                    return new LuaTable(l.Ref(LuaRegistry.Index), this);
                case LuaType.Function:
                    l.PushCopy(index);
                    return new LuaFunction(l.Ref(LuaRegistry.Index), this);
                case LuaType.UserData:
                    return ToObject(l, index);
            }
            return null;
        }

        static void SetNumber(KeraLua.Lua l, string key, float value)
        {
            l.PushString(key);
            l.PushNumber(value);
            l.RawSet(-3);
        }

        void PushUserData(KeraLua.Lua l, object o)
        {
            l.RawGetInteger(LuaRegistry.Index, cacheRef);
            if (ids.TryGetValue(o, out int id))
            {
                if (l.RawGetInteger(-1, id) == LuaType.UserData)
                {
                    l.Remove(-2);
                    return;
                }
                l.Pop(1);
            }
            if (freeIds.Count > 0)
            {
                id = freeIds.Pop();
                objs[id] = o;
            }
            else
            {
                id = objs.Count;
                objs.Add(o);
            }
            ids[o] = id;
            Marshal.WriteInt32(l.NewUserData(4), id);
            int meta = 0;
            for (Type t = o.GetType(); t != null; t = t.BaseType)
            {
                if (metaMap.TryGetValue(t, out meta))
                {
                    break;
                }
            }
            l.RawGetInteger(LuaRegistry.Index, meta);
            l.SetMetaTable(-2);
            l.PushCopy(-1);
            l.RawSetInteger(-3, id);
            l.Remove(-2);
        }

        // __gc of every C# object: frees its slot (class tables with this metatable pass here too).
        int Collect(IntPtr L)
        {
            IntPtr p = LuaDLL.lua_touserdata(L, 1);
            if (p != IntPtr.Zero)
            {
                int id = Marshal.ReadInt32(p);
                object o = objs[id];
                objs[id] = null;
                freeIds.Push(id);
                if (o != null && ids.TryGetValue(o, out int current) && current == id)
                {
                    ids.Remove(o);
                }
            }
            return 0;
        }

        static int Log(IntPtr L)
        {
            Debug.Log(ToLua.CheckString(L, 1));
            return 0;
        }

        static int ArrayIndex(IntPtr L)
        {
            Array array = (Array)ToLua.ToObject(L, 1);
            LuaState.Get(L, out KeraLua.Lua l);
            if (l.Type(2) == LuaType.Number)
            {
                ToLua.Push(L, array.GetValue(l.ToInteger(2)));
            }
            else
            {
                ToLua.Push(L, ToLua.CheckString(L, 2) == "Length" ? array.Length : null);
            }
            return 1;
        }

        static int ArrayLength(IntPtr L)
        {
            ToLua.Push(L, ((Array)ToLua.ToObject(L, 1)).Length);
            return 1;
        }

        void PushFunction(LuaCSFunction func)
        {
            KeraLua.LuaFunction trampoline = L =>
            {
                int n;
                LuaDLL.pending = null;
                try
                {
                    n = func(L);
                }
                catch (Exception e)
                {
                    LuaDLL.pending = e.Message;
                    n = 0;
                }
                if (LuaDLL.pending == null)
                {
                    return n;
                }
                Get(L, out KeraLua.Lua l);
                l.PushString(LuaDLL.pending);
                l.PushLightUserData(ErrTag);
                LuaDLL.pending = null;
                return 2;
            };
            keep.Add(trampoline);
            lua.PushCFunction(trampoline);
        }

        // Leaves the metatable of t on the stack; a type first seen as a base gets a placeholder
        // that falls through to the object metatable until its own class is registered.
        void PushMeta(Type t)
        {
            if (metaMap.TryGetValue(t, out int r))
            {
                lua.RawGetInteger(LuaRegistry.Index, r);
                return;
            }
            NewMeta();
            if (metaMap.TryGetValue(typeof(object), out r))
            {
                lua.RawGetInteger(LuaRegistry.Index, r);
                lua.SetMetaTable(-2);
            }
            lua.PushCopy(-1);
            metaMap[t] = lua.Ref(LuaRegistry.Index);
        }

        void NewMeta()
        {
            lua.RawGetInteger(LuaRegistry.Index, metaRef);
            Check(lua.PCall(0, 1, 0));
        }

        // Stack: module, metatable -> module[regName] = a new table with that metatable.
        void EndTable()
        {
            lua.NewTable();
            lua.PushCopy(-2);
            lua.SetMetaTable(-2);
            lua.PushString(regName);
            lua.Insert(-2);
            lua.RawSet(-4);
            lua.Pop(1);
        }

        // Pushes the value at a dotted path from the globals, read raw; nil when a step is no table.
        LuaType PushPath(string name)
        {
            lua.PushGlobalTable();
            foreach (string part in name.Split('.'))
            {
                if (lua.Type(-1) != LuaType.Table)
                {
                    lua.Pop(1);
                    lua.PushNil();
                    break;
                }
                lua.PushString(part);
                lua.RawGet(-2);
                lua.Remove(-2);
            }
            return lua.Type(-1);
        }

        int FieldRef(string name)
        {
            lua.PushString(name);
            lua.RawGet(-2);
            return lua.Ref(LuaRegistry.Index);
        }

        void Check(LuaStatus status)
        {
            if (status != LuaStatus.OK)
            {
                string error = lua.ToString(-1, false);
                lua.Pop(1);
                throw new LuaException(error);
            }
        }
    }
}

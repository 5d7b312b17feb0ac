using System;
using LuaInterface;
using UnityEngine;

/// <summary>
/// Owns the game's Lua state. CGame calls Init once and then ticks it every frame; the entry
/// script lua/main.lua and the modules it requires are read through the game's file layer.
/// </summary>
public class LuaClient
{
    // Lets require() find lua/<module>.lua through the file layer, before the plain-file searchers.
    const string Searcher = @"
local load, read = load, package.loadafile
package.loadafile = nil
table.insert(package.searchers, 2, function(name)
    local path = 'lua/' .. name:gsub('%.', '/') .. '.lua'
    local text = read(path)
    if not text then return '\n\tno file ' .. path end
    return assert(load(text, '@' .. path))
end)";

    static LuaClient instance = new LuaClient();
    public static LuaClient Instance
    {
        get
        {
            return instance;
        }
    }

    public LuaState Lua;

    LuaFunction tickFunc;
    LuaFunction lateTickFunc;
    LuaFunction fixTickFunc;

    /// <summary>
    /// False, with the error logged, when the entry script is missing or fails to load or run.
    /// </summary>
    public bool Init()
    {
        try
        {
            Lua = new LuaState();
            LuaBinder.Bind(Lua);
            Lua.BeginModule(null);
            Lua.BeginModule("package");
            Lua.RegFunction("loadafile", LoadLuaFile);
            Lua.EndModule();
            Lua.EndModule();
            Lua.DoString(Searcher, "LuaClient");

            string main = UIUtil.LoadAFile("lua/main.lua");
            if (main == null)
            {
                return false;
            }
            Lua.DoString(main, "lua/main.lua");
        }
        catch (Exception e)
        {
            Debug.LogError(string.Format("LuaClient Init failed: {0}", e.Message));
            return false;
        }

        // The entry script's per-frame functions are optional.
        tickFunc = Lua.GetFunction("Tick", false);
        lateTickFunc = Lua.GetFunction("LateTick", false);
        fixTickFunc = Lua.GetFunction("FixTick", false);
        return true;
    }

    public void Tick()
    {
        if (tickFunc != null)
        {
            tickFunc.Call(Time.deltaTime);
        }
    }

    public void LateTick()
    {
        if (lateTickFunc != null)
        {
            lateTickFunc.Call(Time.deltaTime);
        }
    }

    public void FixTick()
    {
        if (fixTickFunc != null)
        {
            fixTickFunc.Call(Time.deltaTime);
        }
    }

    public void Release()
    {
        tickFunc = null;
        lateTickFunc = null;
        fixTickFunc = null;
        if (Lua != null)
        {
            Lua.Dispose();
            Lua = null;
        }
    }

    [MonoPInvokeCallback(typeof(LuaCSFunction))]
    static int LoadLuaFile(IntPtr L)
    {
        try
        {
            ToLua.CheckArgsCount(L, 1);
            ToLua.Push(L, UIUtil.LoadAFile(ToLua.CheckString(L, 1)));
            return 1;
        }
        catch (Exception e)
        {
            return LuaDLL.toluaL_exception(L, e);
        }
    }
}

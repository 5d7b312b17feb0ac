using LuaInterface;
using UnityEngine;

namespace LuaFramework
{
    public static class Util
    {
        /// <summary>
        /// Calls module.func (a global function when module is empty) and returns its results; a
        /// returned table with numeric x, y and z comes back as a Vector3. Null when the function
        /// is missing.
        /// </summary>
        public static object[] CallLuaMethod(string module, string func, params object[] args)
        {
            string name = string.IsNullOrEmpty(module) ? func : module + "." + func;
            LuaFunction luaFunc = LuaClient.Instance.Lua.GetFunction(name, true);
            if (luaFunc == null)
            {
                return null;
            }
            object[] results = luaFunc.Invoke(args);
            luaFunc.Dispose();
            for (int i = 0; i < results.Length; i++)
            {
                LuaTable table = results[i] as LuaTable;
                if (table != null && table["x"] is double && table["y"] is double && table["z"] is double)
                {
                    results[i] = new Vector3((float)(double)table["x"], (float)(double)table["y"], (float)(double)table["z"]);
                    table.Dispose();
                }
            }
            return results;
        }
    }
}

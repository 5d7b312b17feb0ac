/*
 * Holds the three data pools the game reads its tables from and turns their entries into Lua
 * tables. Init creates the element, version and UI pools and loads them either from loose .dpc
 * files or from the package, as isReadDPC chooses. ReloadDPC reloads one pool by name and then
 * notifies Lua. The static lookups pick the element or UI pool from an EDataPoolStore value, and
 * TransVar2Table walks a pool variable recursively, with SetTable and SetArrayTable filling named
 * and indexed entries by type.
 */
using System;
using System.Collections.Generic;
using System.Security;
using UnityEngine;
using LuaInterface;

public class DataPoolMgr
{
	/// <summary>
	/// The values are distinct bits, but the lookups below compare with ==, so a combined value or
	/// Server selects no pool.
	/// </summary>
	[System.Flags]
	public enum EDataPoolStore
	{
		Element = 1,
		GameUI = 2,
		Server = 4,
	}

	/// <summary>
	/// Chooses between loose files under DPC_PATH and the package; CGamePathFinder.InitMapDataPool
	/// also reads it, so it must be set before either Init runs.
	/// </summary>
	public bool isReadDPC = false;
	public const string DPC_PATH = "/../DataPool";

    private static DataPoolMgr instance = new DataPoolMgr();
    public DataPool ElementDP;
	public DataPool VersionDP;
	public DataPool GameUIDP;

	public DataPoolMgr() 
	{
	}

    public static DataPoolMgr Instance
    {
        get
        {
            return instance;
        }
    }

    public bool Init()
    {
        if(!initElementData())
            return false;
        
        return true;
    }

    /// <summary>
    /// All three loads are attempted even if an earlier one fails, and the result is true only when
    /// all three succeed.
    /// </summary>
    private bool initElementData()
    {
        ElementDP = new DataPool();
		VersionDP = new DataPool();
		GameUIDP = new DataPool();

	    bool elementLoaded = false, versionLoaded=false, gameUILoaded=false;
	    if (isReadDPC)
	    {
		    elementLoaded = ElementDP.Load(DPC_PATH + "/elementdata.dpc", DataPool.DataPoolLoad.ReadOnly);
		    versionLoaded = VersionDP.Load(DPC_PATH + "/version.dpc", DataPool.DataPoolLoad.ReadOnly);
		    gameUILoaded = GameUIDP.Load(DPC_PATH + "/gameui_eng.dpc", DataPool.DataPoolLoad.ReadOnly);
	    }
	    else
	    {
			elementLoaded = ElementDP.LoadFromPackage(@"DataPool\elementdata.dpc", DataPool.DataPoolLoad.ReadOnly);
			versionLoaded = VersionDP.LoadFromPackage(@"DataPool\version.dpc", DataPool.DataPoolLoad.ReadOnly);
			gameUILoaded = GameUIDP.LoadFromPackage(@"DataPool\gameui_eng.dpc", DataPool.DataPoolLoad.ReadOnly);
	    }

	    return elementLoaded && versionLoaded && gameUILoaded;
    }

	////重载DataPool
	public void ReloadDPC(string tabName, string dpcName)
	{
		// The pool is chosen by substring, tested in this order, so a name such as gameui_eng
		// selects GameUIDP and a name matching none of the three returns without any change.
		DataPool dp = null;
		if (dpcName.Contains("elementdata"))
		{
			dp = ElementDP;
		}
		else if (dpcName.Contains("version"))
		{
			dp = VersionDP;
		}
		else if (dpcName.Contains("gameui"))
		{
			dp = GameUIDP;
		}
		else
		{
			return;
		}
		
		// The old contents are released before reloading; Lua's API_ReloadDatapoolFinished is then
		// called with tabName whatever Load returned.
		dp.Release();
		if (isReadDPC)
		{
			// For example, dpcName version gives the path /../DataPool/version.dpc.
			dp.Load(string.Format("{0}/{1}.dpc", DPC_PATH, dpcName), DataPool.DataPoolLoad.ReadOnly);
		}
		else
		{
			dp.LoadFromPackage(string.Format("{0}\\{1}.dpc", "DataPool", dpcName), DataPool.DataPoolLoad.ReadOnly);
		}
		LuaFramework.Util.CallLuaMethod(string.Empty, "API_ReloadDatapoolFinished", new object[] { tabName });
	}

	public void Release()
	{
		ElementDP.Release();
		VersionDP.Release();
		GameUIDP.Release();
	}

	private static DataPoolVariable[] getEnumMember(DataPoolIterator itBegin, DataPoolIterator itEnd)
	{
		List<DataPoolVariable> var_list = new List<DataPoolVariable>();
		for (DataPoolIterator it = itBegin; it != itEnd; it++)
		{
			DataPoolVariable obj_var = it.ToVariable();
			var_list.Add(obj_var);
		}


		return var_list.ToArray();
	}

	/// <summary>
	/// Collects every element from itFirst up to but not including itLast, in iterator order.
	/// </summary>
	private static DataPoolVariable[] EnumArray(DataPoolElementIterator itFirst,
												DataPoolElementIterator itLast)
	{
		List<DataPoolVariable> var_list = new List<DataPoolVariable>();
		for (DataPoolElementIterator it = itFirst.Clone(); it != itLast; it++)
		{
			DataPoolVariable obj_var = it.ToVariable();
			var_list.Add(obj_var);
		}

		return var_list.ToArray();
	}

	/// <summary>
	/// Returns null for an invalid variable; GetMember does the same with the struct members.
	/// </summary>
	public static DataPoolVariable[] GetArray(DataPoolVariable var)
	{
		if (var.IsValid())
		{
			return EnumArray(var.array_begin(), var.array_end());
		}
		return null;
	}

	/// 得到结构的成员
	public static DataPoolVariable[] GetMember(DataPoolVariable var)
	{
		if (var.IsValid())
		{
			return getEnumMember(var.begin(), var.end());
		}
		return null;
	}

	//查找单行
	public static DataPoolVariable FindByKey(EDataPoolStore eDP, string strType, int id)
	{
		// Returns null when eDP selects neither the element nor the UI pool.
		DataPoolVariable row = null;
		DataPool dp = null;

		if (eDP == EDataPoolStore.Element)
		{
			dp = Instance.ElementDP;
		}
		else if (eDP == EDataPoolStore.GameUI)
		{
			dp = Instance.GameUIDP;
		}

		if (dp != null)
		{
			row = dp.FindByKey(strType, id);
		}
		return row;
	}

	//查找变量
	public static LuaTable GetQueryTable(EDataPoolStore eDP, string name)
	{
		DataPool dp = null;
		DataPoolVariable var = null;
		if (eDP == EDataPoolStore.Element)
		{
			dp = Instance.ElementDP;
		}
		else if (eDP == EDataPoolStore.GameUI)
		{
			dp = Instance.GameUIDP;
		}

		if (dp != null)
		{
			var = dp.Query(name);
		}

		if (var != null)
		{
			return TransVar2Table(var);
		}
		return null;
	}

	public static void SetKeyOfArray(EDataPoolStore eDP, string strType, string strTemplate, string strKey)
	{
		DataPool dp = null;;
		if (eDP == EDataPoolStore.Element)
		{
			dp = Instance.ElementDP;
		}
		else if (eDP == EDataPoolStore.GameUI)
		{
			dp = Instance.GameUIDP;
		}

		if (dp != null)
		{
			dp.SetKeyOfArray(strType, strTemplate, strKey);
		}
		else
		{
			Debug.LogError("There is no datapool to setKeyofArray");
		}
    }

	
	/// 利用数据池，填充Lua table
	protected static void SetArrayTable(LuaTable table, int index, DataPoolVariable var)
	{
		// STRING and FLOAT are converted directly, DWORD and SDWORD both go through ToInterger,
		// and STRUCT recurses; any other category leaves table[index] unset, leaving a gap in the
		// Lua sequence.
		DataPool.TypeCategory var_type = var.GetTypeCategory();

		if (var_type == DataPool.TypeCategory.STRING)
		{
			table[index] = var.ToString();
		}
		else if (var_type == DataPool.TypeCategory.FLOAT)
		{
			table[index] = var.ToFloat();
		}
		else if (var_type == DataPool.TypeCategory.DWORD)
		{
			table[index] = var.ToInterger();
		}
		else if (var_type == DataPool.TypeCategory.STRING)
		{
			table[index] = var.ToString();
		}
		else if (var_type == DataPool.TypeCategory.SDWORD)
		{
			table[index] = var.ToInterger();
		}
		else if (var_type == DataPool.TypeCategory.STRUCT)
		{
			table[index] = TransVar2Table(var);
		}
	}

	protected static void SetTable(LuaTable table, DataPoolVariable var)
	{
		var name = var.VariableName();
		var var_type = var.GetTypeCategory();

		if (var_type == DataPool.TypeCategory.STRING)
		{
			table[name] = var.ToString();
		}
		else if (var_type == DataPool.TypeCategory.FLOAT)
		{
			table[name] = var.ToFloat();
		}
		else if (var_type == DataPool.TypeCategory.DWORD)
		{
			table[name] = var.ToInterger();
		}
		else if (var_type == DataPool.TypeCategory.STRING)
		{
			table[name] = var.ToString();
		}
		else if (var_type == DataPool.TypeCategory.SDWORD)
		{
			table[name] = var.ToInterger();
		}
		else if (var_type == DataPool.TypeCategory.STRUCT)
		{
			table[name] = TransVar2Table(var);
		}
	}

	/// <summary>
	/// Logs and returns null for a null or invalid variable. An array, meaning a length above 1 or
	/// a dynamic array, becomes a 1-based Lua sequence, so three elements fill keys 1, 2 and 3.
	/// Otherwise each struct member is stored under its name, with dynamic-array members turned
	/// into nested sequences and the rest handled by SetTable.
	/// </summary>
	public static LuaTable TransVar2Table(DataPoolVariable var)
	{
		if (var == null)
		{
			Debug.LogError(string.Format("TransVar2Table DataPoolVariable is null"));
			return null;
		}

		if (!var.IsValid())
		{
			Debug.LogError(string.Format(" DataPoolVariable is not valid:{0}",var.VariableName()));
			return null;
		}
		// Tables are created through LuaClient.Instance, so the Lua state must exist before any
		// conversion.
		var pTable = LuaClient.Instance.Lua.NewTable(0, 0);
		if (var.GetLength() > 1 || var.IsDynamicArray())
		{
			DataPoolVariable[] vars = GetArray(var);
			for (int i = 0; i < vars.Length; i++)
			{

				SetArrayTable(pTable, i + 1, vars[i]);
			}
		}
		else
		{
			for (DataPoolIterator it = var.begin(); it != var.end();  it++)
			{
				DataPoolVariable member = it.ToVariable();
				if (member.IsDynamicArray())
				{
					LuaTable array = LuaClient.Instance.Lua.NewTable(0, 0);
					DataPoolVariable[] vars = GetArray(member);
					for (int i = 0; i < vars.Length; i++)
					{

						SetArrayTable(array, i + 1, vars[i]);
					}
					pTable[member.VariableName()] = array;
				}
				else
				{
					SetTable(pTable, member);
				}
			}
		}

		return pTable;
	}
}

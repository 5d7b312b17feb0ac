using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Created on first access to Instance; the private constructor leaves that as the only way in.
/// </summary>
public class AnimSetMgr
{
	private static AnimSetMgr instance = null;

	public DataPool anim_DataPool;

	public Dictionary<string, AnimSet> anim_name_Dic = new Dictionary<string, AnimSet>();

	public IDAllocer_Int32 m_Allocer = new IDAllocer_Int32(1);

	public static AnimSetMgr Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new AnimSetMgr();
			}
			return instance;
		}
	}

	private AnimSetMgr()
	{
	}

	/// <summary>
	/// Reads the loose file when DataPoolMgr.isReadDPC is set, otherwise from the package; returns
	/// the load result.
	/// </summary>
	public bool Init()
	{
		anim_DataPool = new DataPool();
		bool result;
		if (DataPoolMgr.Instance.isReadDPC)
		{
			result = anim_DataPool.Load("/../DataPool/animset.dpc", DataPool.DataPoolLoad.ReadOnly);
		}
		else
		{
			result = anim_DataPool.LoadFromPackage("DataPool\\animset.dpc", DataPool.DataPoolLoad.ReadOnly);
		}
		return result;
	}

	public void Release()
	{
		anim_name_Dic.Clear();
		m_Allocer.Clear();
	}

	/// <summary>
	/// Builds one AnimSet per "animset" entry. Only PlayGfx and PlaySound events are kept, and
	/// other funcs are dropped. Dictionary.Add throws on a repeated name, so names must be unique
	/// and this must not run twice without Release.
	/// </summary>
	public void Convet2StaticData()
	{
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		DataPoolVariable dataPoolVariable = anim_DataPool.Query("animset");
		List<GfxData> list = new List<GfxData>();
		List<SfxData> list2 = new List<SfxData>();
		for (int i = 0; i < dataPoolVariable.GetLength(); i++)
		{
			for (int j = 0; j < dataPoolVariable[i]["anim"].GetLength(); j++)
			{
				DataPoolVariable dataPoolVariable2 = dataPoolVariable[i]["anim"][j];
				if (dataPoolVariable2["func"].ToString() == "PlayGfx")
				{
					GfxData item = new GfxData
					{
						data = dataPoolVariable2["param"].ToString(),
						time = dataPoolVariable2["time"].ToFloat(),
						param = AnimDeserializea.GetGFXParamFromString(dataPoolVariable2["param"].ToString())
					};
					list.Add(item);
				}
				else if (dataPoolVariable2["func"].ToString() == "PlaySound")
				{
					SfxData item2 = new SfxData
					{
						data = dataPoolVariable2["param"].ToString(),
						time = dataPoolVariable2["time"].ToFloat(),
						param = AnimDeserializea.GetSoundParamFromString(dataPoolVariable2["param"].ToString())
					};
					list2.Add(item2);
				}
			}
			AnimSet animSet = new AnimSet
			{
				name = dataPoolVariable[i]["name"].ToString(),
				anim = dataPoolVariable[i]["anim_name"].ToString(),
				gfx_list = list.ToArray(),
				sfx_list = list2.ToArray()
			};
			// The two lists are reused for every entry. ToArray has already copied them, and
			// clearing keeps the next set from inheriting these events.
			list.Clear();
			list2.Clear();
			anim_name_Dic.Add(animSet.name, animSet);
		}
	}
}

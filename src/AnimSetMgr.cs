/*
 * Holds the process-wide table of animation sets read from the animset data pool, keyed by set
 * name. Init must run first to load the pool, either from a file path or from a package depending
 * on DataPoolMgr's flag. Convert2StaticData then walks every set and turns its PlayGfx and
 * PlaySound events into GfxData and SfxData arrays. Release empties the table and the ID
 * allocator.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimSetMgr
{
	/// <summary>
	/// Created lazily by Instance on first access, with no locking.
	/// </summary>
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
	/// Two scratch lists are reused across sets and cleared after each ToArray copy. Events with
	/// any other func value are skipped. A repeated set name makes Dictionary.Add throw.
	/// </summary>
	public void Convert2StaticData()
	{
		DataPoolVariable animSets = anim_DataPool.Query("animset");
		List<GfxData> gfxList = new List<GfxData>();
		List<SfxData> sfxList = new List<SfxData>();
		for (int i = 0; i < animSets.GetLength(); i++)
		{
			for (int j = 0; j < animSets[i]["anim"].GetLength(); j++)
			{
				DataPoolVariable animEvent = animSets[i]["anim"][j];
				if (animEvent["func"].ToString() == "PlayGfx")
				{
					GfxData gfx = new GfxData
					{
						data = animEvent["param"].ToString(),
						time = animEvent["time"].ToFloat(),
						param = AnimDeserializea.GetGFXParamFromString(animEvent["param"].ToString())
					};
					gfxList.Add(gfx);
				}
				else if (animEvent["func"].ToString() == "PlaySound")
				{
					SfxData sfx = new SfxData
					{
						data = animEvent["param"].ToString(),
						time = animEvent["time"].ToFloat(),
						param = AnimDeserializea.GetSoundParamFromString(animEvent["param"].ToString())
					};
					sfxList.Add(sfx);
				}
			}
			AnimSet animSet = new AnimSet
			{
				name = animSets[i]["name"].ToString(),
				anim = animSets[i]["anim_name"].ToString(),
				gfx_list = gfxList.ToArray(),
				sfx_list = sfxList.ToArray()
			};
			gfxList.Clear();
			sfxList.Clear();
			anim_name_Dic.Add(animSet.name, animSet);
		}
	}
}

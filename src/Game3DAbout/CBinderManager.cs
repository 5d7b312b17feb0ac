/*
 * Attaches entities to named mount points of an owner entity and tracks them both per mount name
 * and per entity. Each attached entity's own binder records the owner as its holder. That lets
 * Reset detach the owner's children and also unbind the owner from its own holder. GetMountPoint
 * searches the attached entities, and their mount points in turn, for a named transform.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Game3DAbout
{
	public class CBinderManager
	{
		private Entity m_owner;

		private Dictionary<string,List<Entity>> m_bindInfos = new Dictionary<string, List<Entity>>();

		private Dictionary<Entity,string> m_EntityToMount = new Dictionary<Entity, string>();

		private Entity m_holder;
		
		public Dictionary<Entity,string> Entitys
		{
			get
			{
				return m_EntityToMount;
			}
		}

		public void Init(Entity owner)
		{
			m_owner = owner;
		}
		
		/// <summary>
		/// Returns false for an entity already bound here or for a missing mount point.
		/// </summary>
		public bool Bind(string mountName,Entity attacher,Vector3 offset,Quaternion q,float scale)
		{
			if(m_EntityToMount.ContainsKey(attacher))
			{
				return false;
			}

			// 挂接点添加判断
			Transform container = m_owner.GetMountPoint(mountName, 0, false);
			if (container == null)
				return false;

			// These are set before SetParent with worldPositionStays false, so they end up as the
			// local offset, rotation and scale under the mount.
			attacher.gameObject.transform.position = offset;
			attacher.gameObject.transform.rotation = q;
			attacher.gameObject.transform.localScale = new Vector3(scale, scale, scale);
			attacher.gameObject.transform.SetParent(container, false);
			attacher.m_BinderMgr.SetHolder(m_owner);

			List<Entity> list = null;
			if(!m_bindInfos.TryGetValue(mountName,out list))
			{
				list = new List<Entity>();
				m_bindInfos.Add(mountName,list);
			}
			list.Add(attacher);
			m_EntityToMount.Add(attacher,mountName);
			return true;
		}

		public void SetHolder(Entity holder)
		{
			m_holder = holder;
		}
		
		public void UnBind(Entity attacher)
		{
			if(!m_EntityToMount.ContainsKey(attacher))
			{
				return;
			}
			string name = m_EntityToMount[attacher];
			m_EntityToMount.Remove(attacher);

			List<Entity> list = null;
			if(!m_bindInfos.TryGetValue(name,out list))
			{
				Debug.LogError(string.Format("maybe a bug here ~"));
				return;
			}
			list.Remove(attacher);
			attacher.m_BinderMgr.SetHolder(null);
			attacher.gameObject.transform.SetParent(null, false);
		}

		public void Reset()
		{
			var iter = m_EntityToMount.GetEnumerator();
			while(iter.MoveNext())
			{
				Entity e = iter.Current.Key;
				e.m_BinderMgr.SetHolder(null);
				e.gameObject.transform.SetParent(null, false);
			}
			iter.Dispose();
			m_EntityToMount.Clear();
			m_bindInfos.Clear();

			if(m_holder != null)
			{
				m_holder.m_BinderMgr.UnBind(m_owner);
			}
		}

		/// <summary>
		/// The tag picks a mount name from CharacterConst.MOUNT_POINT. The first entity whose
		/// prefab name starts with name wins; otherwise each entity's own mount points are searched
		/// in order.
		/// </summary>
		public Transform GetMountPoint(int tag,string name)
		{
			string mountName = CharacterConst.MOUNT_POINT[tag];
			List<Entity> list = null;
			if(!m_bindInfos.TryGetValue(mountName,out list))
			{
				return null;
			}

			Transform t = null;
			for(int i=0;i<list.Count;i++)
			{
				if(list[i]._prefabName.StartsWith(name))
				{
					return list[i].gameObject.transform;
				}
				t = list[i].GetMountPoint(name,0,false);
				if(t != null)
				{
					return t;
				}
			}
			return t;
		}
	}
}

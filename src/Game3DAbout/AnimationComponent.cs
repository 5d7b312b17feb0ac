/*
 * Loads every clip listed in an animation set asynchronously and adds each one to an Animation
 * component, reporting readiness once all loads have finished. Init queues the loads and then sets
 * the pending count. Each success or failure callback decrements that count and re-evaluates
 * m_isReady. GetRealAnim maps a name through the set's group map before adding the prefix.
 */
using UnityEngine;

namespace Game3DAbout
{
	internal class AnimationComponent : IAsyncObject
	{
		public int m_animSetID;

		public Animation m_animPlayer;

		public AnimationStatic m_set;

		public string m_prefix;

		private int _loadingAnimCount;

		/// <summary>
		/// An empty clip list marks the component ready straight away. Clip paths are built under
		/// assets/resources from prefabPath and each list entry.
		/// </summary>
		public void Init(string prefabPath, string prefix, Animation animPlayer)
		{
			m_animPlayer = animPlayer;
			m_prefix = prefix;
			m_set = AnimDB.GetAnimationSet(m_animSetID);
			if (m_set.m_animList.Count == 0)
			{
				m_isReady = true;
			}
			else
			{
				using (var enumerator = m_set.m_animList.GetEnumerator())
				{
					while (enumerator.MoveNext())
					{
						string path = string.Format("assets/resources/{0}/{1}", prefabPath, enumerator.Current);
						AsyncLoadInfo asyncLoadInfo = ResourcesManager.Instance.AsyncLoadResource<AnimationClip>(path, ".anim", LoadPriority.eNormal);
						WaitforResource(Singleton<AsyncObjectQueue>.instance, asyncLoadInfo);
					}
				}
			}
			_loadingAnimCount = m_set.m_animList.Count;
			FlushReadyState();
		}

		protected override void updateForItem(AsyncLoadInfo loadInfo)
		{
			AnimationClip animationClip = loadInfo.asset as AnimationClip;
			m_animPlayer.AddClip(animationClip, animationClip.name);
			ResourcesManager.Instance.RecycleLoader(loadInfo);
			_loadingAnimCount--;
			FlushReadyState();
		}

		/// <summary>
		/// A failed clip still counts as finished, so readiness is reached even when some clips are
		/// missing.
		/// </summary>
		protected override void updateForBadResource(AsyncLoadInfo loadInfo)
		{
			Debug.LogError(string.Format("load anim {0} failed !", loadInfo.m_path));
			ResourcesManager.Instance.RecycleLoader(loadInfo);
			_loadingAnimCount--;
			FlushReadyState();
		}

		private void FlushReadyState()
		{
			m_isReady = false;
			if (_loadingAnimCount == 0)
			{
				m_isReady = true;
			}
		}

		public string GetRealAnim(string postAnim)
		{
			string anim = postAnim;
			string value = null;
			if (m_set != null && m_set.m_AnimGrpMap.TryGetValue(anim, out value))
			{
				anim = value;
			}
			return CharacterAnimStringCache.BuildRealAnimName(m_prefix, anim);
		}

		public void Reset()
		{
			m_animSetID = 0;
			m_animPlayer = null;
			m_set = null;
			_loadingAnimCount = 0;
		}

		/// <summary>
		/// Copies the set data and prefix but not the Animation component.
		/// </summary>
		public void CopyFrom(AnimationComponent ac)
		{
			m_prefix = ac.m_prefix;
			m_animSetID = ac.m_animSetID;
			m_set = ac.m_set;
		}
	}
}

/*
 * Swaps equipment parts (hair, torso, legs, feet) on a character built from skinned meshes. PartOn
 * takes a part from the object pool or, failing that, loads it asynchronously, keeping it hidden
 * in a per-slot waiting entry; the load callbacks fill that entry and recompute the ready flag.
 * OnLateUpdate applies pending changes through FlushModel once nothing is loading, either merging
 * base and equipment meshes into one renderer on the owner or swapping meshes per part. reset
 * returns everything to the pool so the combiner can take another owner through Init.
 */
using System;
using UnityEngine;

namespace Game3DAbout
{
    public class EquipManCombiner : IAsyncObject, IObjCombiner
    {
        /// <summary>
        /// Holds one slot's part that is loaded or loading but not yet applied; FlushModel moves
        /// obj into m_equipObject and resets the entry.
        /// </summary>
        struct WaitingData
        {
            public string prefab;
            public GameObject obj;
            public AsyncLoadInfo loadInfo;
            public bool isLoading;

            /// <summary>
            /// This is the value every emptied slot is set to; prefab is the empty string rather
            /// than null.
            /// </summary>
            public static readonly WaitingData defaultValue;

            static WaitingData()
            {
                defaultValue.prefab = string.Empty;
                defaultValue.obj = null;
                defaultValue.loadInfo = null;
                defaultValue.isLoading = false;
            }
        }

        /// <summary>
        /// The order fixes the slot index: hair 0, torso 1, legs 2, feet 3, matching bit i of the
        /// HasPart mask.
        /// </summary>
        static string[] KEY_WORDS = new []{"hair","torso", "legs", "feet"};

        private GameObject m_ownerObject;

        private SkinnedMeshRenderer[] m_baseRenders;
        /// <summary>
        /// Holds the renderer of the equipment in each slot; null means the slot has no equipment.
        /// </summary>
        private SkinnedMeshRenderer[] m_switchRenders;

        private GameObject[] m_equipObject;
        private WaitingData[] m_waittingDatas;

        private bool m_isCombine;
        /// <summary>
        /// Set by PartOn and PartOff, cleared by FlushModel.
        /// </summary>
        private bool m_modelDirty;

        public EquipManCombiner(bool isCombine)
        {
            m_isCombine = isCombine;
            int slotCount = 4;
            m_baseRenders = new SkinnedMeshRenderer[slotCount];
            m_switchRenders = new SkinnedMeshRenderer[slotCount];
            m_equipObject = new GameObject[slotCount];
            m_waittingDatas = new WaitingData[slotCount];

            for (int i = 0; i < slotCount; ++i)
            {
                m_waittingDatas[i] = WaitingData.defaultValue;
            }
        }


        public void Init(GameObject obj)
        {
            m_ownerObject = obj;
            var renders = m_ownerObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            var keyWords = KEY_WORDS;
            for (int j = 0; j < keyWords.Length; j++)
            {
                var readyKey = keyWords[j];
                for (int i = 0; i < renders.Length; ++i)
                {
                    var render = renders[i];
                    // Matching is case-sensitive and has no break, so when several renderers
                    // contain the keyword the last one found becomes the base part; a slot with no
                    // match stays null.
                    if (render != null && render.name.Contains(readyKey))
                    {
                        m_baseRenders[j] = render;
                    }
                }
            }
            m_isReady = true;

        }

        

        public void PartOn(int idx, string prefabPath)
        {
            // A newer request replaces what the slot still waits for.
            recycleWaiting(idx);
            m_waittingDatas[idx].prefab = prefabPath;

			GameObject go = GameObjectPool.Instance.Instantiate(prefabPath);

			if (go != null)
			{
				go.SetActive(false);
				go.transform.SetParent (m_ownerObject.transform);
				m_waittingDatas [idx].obj = go;
				// A load cancelled above no longer holds the flush back.
				FlushReadyState();
			}
			else
			{
            	m_waittingDatas[idx].isLoading = true;
            	// The slot index travels in nCustomData so updateForItem and updateForBadResource
            	// know which entry to fill.
            	m_waittingDatas[idx].loadInfo = ResourcesManager.Instance.AsyncLoadGameObject(prefabPath, LoadPriority.eHigh);
				m_waittingDatas[idx].loadInfo.nCustomData = idx;
            	WaitforResource(Singleton<AsyncObjectQueue>.instance,m_waittingDatas [idx].loadInfo);
			}

            m_modelDirty = true;
        }

        public void PartOff(int idx, bool bCreateLimbs)
        {
            // The shown equipment is freed at once; the change to the model appears on the next
            // flush.
            recycleEquip(idx);
            // Nothing the slot still waits for puts the part on again.
            recycleWaiting(idx);
            m_switchRenders[idx] = null;
            FlushReadyState();

            m_modelDirty = true;
        }



        public bool HasPart(int mask)
        {
            for (int i = 0; i < 4; ++i)
            {
                int pos = 1 << i;
                // A slot counts as filled while its load is pending; e.g. mask 5 (binary 101)
                // checks hair and legs.
                if ((pos & mask) > 0 && m_switchRenders[i] == null && !m_waittingDatas[i].isLoading)
                {
                    return false;
                }
            }
            return true;
        }

        public bool OnLateUpdate()
        {
            // Changes are held until no slot is loading, so all parts appear in one flush; returns
            // true only when a flush ran.
            if(m_modelDirty && isReady)
            {
                FlushModel();
                return true;
            }
            return false;
        }

        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
			int i = loadInfo.nCustomData;
			// The part is hidden and parented just like a pooled part in PartOn, so FlushModel
			// treats both the same way.
			m_waittingDatas [i].obj = GameObjectPool.Instance.Instantiate (loadInfo.asset as GameObject);
			m_waittingDatas [i].obj.SetActive (false);
			m_waittingDatas [i].obj.transform.SetParent (m_ownerObject.transform);
			m_waittingDatas [i].isLoading = false;
			m_waittingDatas [i].loadInfo = null;
			ResourcesManager.Instance.RecycleLoader (loadInfo);
            FlushReadyState();
        }

        protected override void updateForBadResource(AsyncLoadInfo loadInfo)
        {
			// The failed slot is emptied, so FlushModel keeps whatever the slot showed before, and
			// the load no longer blocks readiness.
			m_waittingDatas[loadInfo.nCustomData] = WaitingData.defaultValue;
			ResourcesManager.Instance.RecycleLoader(loadInfo);
			FlushReadyState();
        }

        void FlushReadyState()
        {
            // Ready means no slot has a load pending; one loading entry is enough to keep it
            // false.
            m_isReady = false;
            foreach (var elem in m_waittingDatas)
            {
                if (elem.isLoading)
                {
                    return;
                }
            }
            m_isReady = true;
        }

        public void FlushModel()
        {
            if (m_isCombine)
            {
                // The first merge adds the combined renderer, clones the base material once and
                // hides the base parts. Later merges free the previous combined mesh before
                // rebuilding. The material comes from the first base part found.
                SkinnedMeshRenderer targetRender = m_ownerObject.GetComponent<SkinnedMeshRenderer>();
                if (targetRender == null)
                {
                    targetRender = m_ownerObject.AddComponent<SkinnedMeshRenderer>();
                    targetRender.material = UnityEngine.Object.Instantiate(Array.Find(m_baseRenders, r => r != null).sharedMaterial);
                    targetRender.material.name = m_ownerObject.name;
                    for (int i = 0; i < m_baseRenders.Length; ++i)
                    {
                        if (m_baseRenders[i] != null)
                        {
                            m_baseRenders[i].gameObject.SetActive(false);
                        }
                    }
                }
                else
                {
                    C3DGameAssist.RecycleMesh(targetRender);
                }
                for (int i = 0; i < m_waittingDatas.Length; ++i)
                {
                    if (m_waittingDatas[i].obj != null)
                    {
                        // The previous equipment goes back to the pool before the new part takes
                        // the slot; the new part is left inactive here.
                        recycleEquip(i);
                        m_equipObject[i] = m_waittingDatas[i].obj;
                        m_switchRenders[i] = m_waittingDatas[i].obj.GetComponentInChildren<SkinnedMeshRenderer>(true);
                    }
                    // Every entry is reset, including ones that held no object.
                    m_waittingDatas[i] = WaitingData.defaultValue;
                }
                C3DGameAssist.CombineMesh(targetRender, m_baseRenders, m_switchRenders, m_ownerObject.transform, true);
            }
            else
            {
                for (int i = 0; i < m_waittingDatas.Length; ++i)
                {
                    if (m_waittingDatas[i].obj != null)
                    {
                        recycleEquip(i);
                        m_equipObject[i] = m_waittingDatas[i].obj;
                        m_switchRenders[i] = m_waittingDatas[i].obj.GetComponentInChildren<SkinnedMeshRenderer>(true);
                    }
                    // An empty slot falls back to its base part; a filled slot shows the equipment
                    // and hides the base part. A slot may have no base part.
                    if (m_switchRenders[i] == null)
                    {
                        if (m_baseRenders[i] != null)
                        {
                            m_baseRenders[i].gameObject.SetActive(true);
                        }
                    }
                    else
                    {
                        m_equipObject[i].SetActive(true);
                        if (m_baseRenders[i] != null)
                        {
                            m_baseRenders[i].gameObject.SetActive(false);
                        }
                    }
                    m_waittingDatas[i] = WaitingData.defaultValue;
                }
                C3DGameAssist.SwapMesh(m_baseRenders, m_switchRenders, m_ownerObject.transform);
            }

            // Culls the animation when the owner's renderers are not visible, now that those
            // renderers have changed.
            Animation anim = m_ownerObject.GetComponent<Animation>();
            if (anim)
            {
                anim.cullingType = AnimationCullingType.BasedOnRenderers;
            }

            m_modelDirty = false;
        }

        /// <summary>
        /// The stale load in flight for the slot is cancelled and its loader returned, a part
        /// still waiting for the next flush goes back to the pool, and the slot is reset.
        /// </summary>
        void recycleWaiting(int idx)
        {
            if (m_waittingDatas[idx].isLoading)
            {
                CancelWaitResources(m_waittingDatas[idx].loadInfo);
                ResourcesManager.Instance.RecycleLoader(m_waittingDatas[idx].loadInfo);
            }
            if (m_waittingDatas[idx].obj != null)
            {
                GameObjectPool.Instance.Recycle(m_waittingDatas[idx].obj);
            }
            m_waittingDatas[idx] = WaitingData.defaultValue;
        }

        void recycleEquip(int i)
        {
            if (m_equipObject[i] != null)
            {
                GameObjectPool.Instance.Recycle(m_equipObject[i]);
                m_equipObject[i] = null;
                m_switchRenders[i] = null;
            }
        }

        public void reset()
        {
            // Pending loads are cancelled even when Init never ran.
            CancelAllWaitResources();
            if (m_ownerObject == null)
                return;
            foreach (var render in m_baseRenders)
            {
                if (render != null)
                {
                    render.gameObject.SetActive(true);
                }
            }
            for (int i = 0; i < m_equipObject.Length; ++i)
            {
                recycleEquip(i);
                if (m_waittingDatas[i].obj != null)
                {
                    GameObjectPool.Instance.Recycle(m_waittingDatas[i].obj);
                }
            }
            SkinnedMeshRenderer combineRender = m_ownerObject.GetComponent<SkinnedMeshRenderer>();
            if (combineRender != null)
            {
                C3DGameAssist.RecycleMesh(combineRender);
                // Removed at once so that a later Init and merge start by adding a fresh renderer.
                UnityEngine.Object.DestroyImmediate(combineRender);
            }
            m_ownerObject = null;
            Array.Clear(m_baseRenders, 0, m_baseRenders.Length);
            Array.Clear(m_switchRenders, 0, m_baseRenders.Length);
            Array.Clear(m_waittingDatas, 0, m_baseRenders.Length);
            Array.Clear(m_equipObject, 0, m_baseRenders.Length);
            // After reset the combiner holds no owner; Init must run again before PartOn or
            // FlushModel.
            m_isReady = true;
        }
    }
}

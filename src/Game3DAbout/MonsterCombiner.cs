/*
 * Builds a monster's look by merging seven named body parts into one skinned renderer on the
 * owner, and lets parts be knocked off, optionally spawning a loose copy of the removed part in
 * the world. Init finds the base parts and marks all of them present; PartOff drops a part and
 * flags the model dirty; OnLateUpdate then re-merges through FlushModel. reset restores the
 * separate part objects and removes the merged renderer.
 */
using System;
using UnityEngine;

namespace Game3DAbout
{
    public class MonsterCombiner : IObjCombiner
    {
        /// <summary>
        /// The order fixes the slot index and the HasPart bit: head 0, armL 1, armR 2, legL 3, legR
        /// 4, torso 5, pelvis 6.
        /// </summary>
        static string[] KEY_WORDS = new[] { "head", "armL", "armR", "legL", "legR", "torso", "pelvis" };

        private GameObject m_ownerObject;

        private SkinnedMeshRenderer[] m_baseRenders;
        private SkinnedMeshRenderer[] m_switchRenders;

        private bool m_modelDirty;

        public MonsterCombiner()
        {
            int partCount = 7;

            m_baseRenders = new SkinnedMeshRenderer[partCount];
            m_switchRenders = new SkinnedMeshRenderer[partCount];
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
                    // The first renderer whose name contains the keyword wins. Each slot starts
                    // with its own base part present, so every found part is merged until it is
                    // knocked off.
                    if (render != null && render.name.Contains(readyKey))
                    {
                        m_baseRenders[j] = render;
                        m_switchRenders[j] = m_baseRenders[j] ;
                        break;
                    }
                }
            }
        }



        /// <summary>
        /// Leaves every slot unchanged; only Init fills m_switchRenders.
        /// </summary>
        public void PartOn(int idx, string prefabPath)
        {
        }

        public void PartOff(int idx, bool bCreateLimbs)
        {

            if (m_switchRenders[idx] != null && bCreateLimbs)
            {
                var go = m_switchRenders[idx].gameObject;
                // The copy is placed at the owner's pose with no parent, and its bones and root
                // bone are stripped so it no longer follows the skeleton; this class keeps no
                // reference to it.
                GameObject body = GameObjectPool.Instance.Instantiate(go);
                body.transform.SetParent(null, false);
                body.transform.position = m_ownerObject.transform.position;
                body.transform.rotation = m_ownerObject.transform.rotation;
                body.SetActive(true);
                var render = body.GetComponent<SkinnedMeshRenderer>();
                render.bones = null;
                render.rootBone = null;
            }
            // The slot is emptied even when bCreateLimbs is false or the slot was already empty.
            m_switchRenders[idx] = null;
            m_modelDirty = true;
        }


        public bool HasPart(int mask)
        {
            for (int i = 0; i < 7; ++i)
            {
                int pos = 1 << i;
                // For example, mask 3 (binary 11) is true only while both head and armL remain.
                if ((pos & mask) > 0 && m_switchRenders[i] == null)
                {
                    return false;
                }
            }
            return true;
        }

        public bool OnLateUpdate()
        {
            // Unlike EquipManCombiner, nothing here loads asynchronously, so the flush runs as
            // soon as a part changes.
            if (m_modelDirty)
            {
                FlushModel();
                return true;
            }
            return false;
        }

        public void FlushModel()
        {
            SkinnedMeshRenderer targetRender = m_ownerObject.GetComponent<SkinnedMeshRenderer>();
            if (targetRender == null)
            {
                targetRender = m_ownerObject.AddComponent<SkinnedMeshRenderer>();
                // The first flush clones the head part's material and hides every base part; later
                // flushes free the previous merged mesh before rebuilding.
                targetRender.material = UnityEngine.Object.Instantiate(m_baseRenders[0].sharedMaterial);
                targetRender.material.name = m_ownerObject.name;
                for (int i = 0; i < m_baseRenders.Length; ++i)
                {
                    m_baseRenders[i].gameObject.SetActive(false);
                }
            }
            else
            {
                C3DGameAssist.RecycleMesh(targetRender);
            }
            C3DGameAssist.CombineMesh(targetRender, m_baseRenders, m_switchRenders, m_ownerObject.transform, false);
            Animation anim = m_ownerObject.GetComponent<Animation>();
            if (anim)
            {
                anim.cullingType = AnimationCullingType.BasedOnRenderers;
            }

            m_modelDirty = false;
        }

        public void reset()
        {
            if (m_ownerObject == null)
                return;
            foreach (var render in m_baseRenders)
            {
                if (render != null)
                {
                    render.gameObject.SetActive(true);
                }
            }
            SkinnedMeshRenderer combineRender = m_ownerObject.GetComponent<SkinnedMeshRenderer>();
            if (combineRender != null)
            {
                C3DGameAssist.RecycleMesh(combineRender);
                UnityEngine.Object.DestroyImmediate(combineRender);
            }
            m_ownerObject = null;
            Array.Clear(m_baseRenders, 0, m_baseRenders.Length);
            // Both arrays are cleared, so Init must run again before the combiner is used.
            Array.Clear(m_switchRenders, 0, m_baseRenders.Length);
        }
    }
}

/*
 * Static, process-wide registry for character animation data. Reg fills animation groups, each a
 * fixed array of clip names indexed by StateAnimNames, and GetAnimName reads them back.
 * RegAnimationSet creates per-set records that AddAnimation2Set and RegAnimMap then extend. A set
 * must therefore be registered before those two calls for it, or they do nothing. A separate
 * keyword list decides which clips blend additively.
 */
using System;

using System.Collections.Generic;

using LuaInterface;
using UnityEngine;

namespace Game3DAbout
{
    public class AnimGroup
    {
        public int animGrp;
        /// <summary>
        /// Slots are indexed by the StateAnimNames value, so a value of 15 or more throws
        /// IndexOutOfRangeException in Reg and GetAnimName.
        /// </summary>
        public string[] m_AnimStates = new string[15];
    }
    public class AnimationStatic
    {
        public int defaultAnimGrp;
        public List<string> m_animList = new List<string>();
        public Dictionary<string, string> m_AnimGrpMap = new Dictionary<string, string>();
    }
    public class AnimDB
    {
        /* 存储所有动作的信息 */
        public static Dictionary<int, AnimGroup> m_Data = new Dictionary<int, AnimGroup>();

        /* 动画重定向表 */
        public static Dictionary<int, AnimationStatic> m_AnimationSets = new Dictionary<int, AnimationStatic>();
        private static List<string> additiveAnimKeywords = new List<string>();

        /// <summary>
        /// Creates the group on first use; registering the same state again overwrites its clip
        /// name.
        /// </summary>
        public static void Reg(int grpIdx, StateAnimNames eState,string postName)
        {
            AnimGroup ge = null;
            if (!m_Data.TryGetValue(grpIdx, out ge))
            {
                ge = new AnimGroup();
                ge.animGrp = grpIdx;
                m_Data[grpIdx] = ge;
            }
            else
            {
                ge = m_Data[grpIdx];
            }

            ge.m_AnimStates[(int)eState] = postName;
        }

        [NoToLua]
        public static AnimGroup GetAnimGrp(int idx)
        {
            if (m_Data.ContainsKey(idx))
            {
                return m_Data[idx];
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Returns null both for an unknown group and for a state never registered in a known
        /// group.
        /// </summary>
        public static string GetAnimName(StateAnimNames eState, int animGroup)
        {
            AnimGroup ge = null;;
            if (m_Data.TryGetValue(animGroup, out ge))
            {
                return ge.m_AnimStates[(int)eState];
            }

            return null;
        }

        public static void RegAddttiveAnimKeyWorld(string str)
        {
            additiveAnimKeywords.Add(str);
        }
        /// <summary>
        /// Substring match against every registered keyword: with keyword "add", a clip named
        /// run_add is Additive and run is Blend.
        /// </summary>
        public static AnimationBlendMode GetBlendMode(string name)
        {
            for (int i = 0; i != additiveAnimKeywords.Count; i++)
            {
                if (name.Contains(additiveAnimKeywords[i]))
                {
                    return AnimationBlendMode.Additive;
                }
            }
            return AnimationBlendMode.Blend;
        }

        /// <summary>
        /// A duplicate id is logged and ignored, so the first default group is kept.
        /// </summary>
        public static void RegAnimationSet(int animSetID, int defaultAnimGrp)
        {
            if (m_AnimationSets.ContainsKey(animSetID))
            {
                Debug.LogError(string.Format("reg similar animationset ID : {0}", animSetID));
                return;
            }

            AnimationStatic ele = new AnimationStatic();
            ele.defaultAnimGrp = defaultAnimGrp;

            m_AnimationSets.Add(animSetID, ele);
        }
        /// <summary>
        /// Duplicates are kept in the list; nothing checks for them.
        /// </summary>
        public static void AddAnimation2Set(int animSetID, string animation)
        {
            if (!m_AnimationSets.ContainsKey(animSetID))
                return;

            AnimationStatic animationSet = m_AnimationSets[animSetID];
            animationSet.m_animList.Add(animation);
        }
        /// <summary>
        /// Inserts or overwrites the mapping for key.
        /// </summary>
        public static void RegAnimMap(int animSetID, string key, string value)
        {
            if (!m_AnimationSets.ContainsKey(animSetID))
                return;
            AnimationStatic animationSet = m_AnimationSets[animSetID];
            if (animationSet.m_AnimGrpMap.ContainsKey(key))
            {
                animationSet.m_AnimGrpMap[key] = value;
            }
            else
            {
                animationSet.m_AnimGrpMap.Add(key, value);
            }
        }

        /// <summary>
        /// Returns null when either the set or the key is missing.
        /// </summary>
        public static string GetMappedAnim(int animSetID, string key)
        {
            if (!m_AnimationSets.ContainsKey(animSetID))
                return null;
            Dictionary<string, string> mapped = m_AnimationSets[animSetID].m_AnimGrpMap;
            if (!mapped.ContainsKey(key))
                return null;
            return mapped[key];
        }

        [NoToLua]
        public static AnimationStatic GetAnimationSet(int animSetID)
        {
            AnimationStatic ret = null;
            if (!m_AnimationSets.TryGetValue(animSetID, out ret))
                return null;
            return ret;
        }
    }
}

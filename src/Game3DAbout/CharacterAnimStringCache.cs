/*
 * Memoizes animation clip names of the form prefix_anim, keyed by the hash codes of the two parts,
 * so repeated lookups avoid formatting a new string.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Game3DAbout
{
    public static class CharacterAnimStringCache
    {
        private static Dictionary<int, Dictionary<int, string>> m_CacheData = new Dictionary<int, Dictionary<int, string>>();

        public static void Reg(int prefix, int post, string realName)
        {
            Dictionary<int, string> targetDict = null;
            if (!m_CacheData.TryGetValue(prefix, out targetDict))
            {
                targetDict = new Dictionary<int, string>();
                m_CacheData.Add(prefix, targetDict);
            }
            // Dictionary.Add throws if this post is already registered under the prefix;
            // BuildRealAnimName only calls Reg after a miss.
            targetDict.Add(post, realName);
        }

        public static string BuildRealAnimName(string prefix, string anim)
        {
            // Null in either part yields null and caches nothing.
            if (prefix == null || anim == null)
            {
                return null;
            }

            int prefixHash = prefix.GetHashCode();
            int animHash = anim.GetHashCode();

            string realAniName = null;
            Dictionary<int, string> targetDict = null;
            // A prefix seen for the first time gets its inner table created through Reg.
            if (!m_CacheData.TryGetValue(prefixHash, out targetDict))
            {
                realAniName = buildRealAnimName(prefix, anim);
                Reg(prefixHash, animHash, realAniName);
                return realAniName;
            }

            if (targetDict.TryGetValue(animHash, out realAniName))
            {
                return realAniName;
            }
            realAniName = buildRealAnimName(prefix, anim);
            Reg(prefixHash, animHash, realAniName);
            return realAniName;
        }

        static string buildRealAnimName(string prefix, string animName)
        {
            // For example, ("hero", "run") gives "hero_run".
            return string.Format("{0}_{1}", prefix, animName);
        }

    }
}

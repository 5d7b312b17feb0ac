/*
 * Pools instantiated copies of loaded Unity objects, grouped by the source asset they were cloned
 * from. InstantiateObject loads the source through ResourcesManager and hands out either a queued
 * copy or a new clone, recording which source each copy came from. Recycle uses that record to
 * queue the copy under its source, or to destroy it.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

namespace Game3DAbout
{
    public class TUnityObjectPool<T> : Singleton<TUnityObjectPool<T>> where T : UnityEngine.Object
    {
        Dictionary<T, Queue<T>> m_cacheData = new Dictionary<T, Queue<T>>();
        Dictionary<T, T> m_oToMap = new Dictionary<T, T>();
        /// <summary>
        /// Counts the copies waiting in all queues, not the copies handed out.
        /// </summary>
        int curCacheCount;
        int maxCacheCount = 100;

        public T InstantiateObject(string path,string ext)
        {
            T source = ResourcesManager.Instance.LoadResource<T>(path, ext);
            if (source == null)
                return null;

            Queue<T> queue = null;
            if (m_cacheData.TryGetValue(source, out queue) && queue.Count > 0)
            {
                T obj = queue.Dequeue();
                curCacheCount--;
                m_oToMap.Add(obj, source);
                return obj;
            }

            T newObj = UnityEngine.Object.Instantiate(source) as T;
            m_oToMap.Add(newObj, source);
            return newObj;
        }

        public void Recycle(T node)
        {
            // A copy this pool did not hand out, or one forgotten by ReleaseCache, is destroyed
            // instead of queued.
            if (!m_oToMap.ContainsKey(node))
            {
                UnityEngine.Object.Destroy(node);
                return;
            }
            T key = m_oToMap[node];
            m_oToMap.Remove(node);
            // The check runs before the increment. At 100 queued copies, 100 > 100 fails, so a
            // 101st copy is queued and the next recycle destroys its copy.
            if (curCacheCount > maxCacheCount)
            {
                UnityEngine.Object.Destroy(node);
                return;
            }
            Queue<T> queue = null;
            if (!m_cacheData.TryGetValue(key, out queue))
            {
                queue = new Queue<T>();
                m_cacheData.Add(key,queue);
            }
            queue.Enqueue(node);
            curCacheCount++;
        }

        /// <summary>
        /// 释放所有未使用的资源
        /// </summary>
        public void ReleaseCache()
        {
            // Objects currently handed out are forgotten, so recycling them later destroys them.
            m_oToMap.Clear();
            foreach (var pair in m_cacheData)
            {
                foreach (var o in pair.Value)
                    UnityEngine.Object.Destroy(o);
            }
            m_cacheData.Clear();
            curCacheCount = 0;
        }
    }
}

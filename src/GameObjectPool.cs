/*
 * Pools clones of prefabs so they can be reused instead of re-created. m_pool keeps, for each
 * source prefab, a queue of inactive clones. m_oToMap maps each clone handed out to its source, so
 * that Recycle knows which queue it belongs to. Recycle hides a clone under a shared root and
 * queues it. A clone the pool does not know is destroyed. When the cached count is past the limit,
 * the clone is destroyed and gc empties every queue.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameObjectPool
{
    private static GameObjectPool _instance = null;
    /// <summary>
    /// Counts clones waiting in queues, not clones in use. Because Recycle tests with &gt;, a limit
    /// of 100 lets up to 101 clones be queued.
    /// </summary>
    int curCacheCount = 0;
    int maxCacheCount = 100;

    //攒对象必须用素材内存对象做根,这样可以保证复制的key是cache在用的对象
    Dictionary<GameObject, Queue<GameObject>> m_pool = new Dictionary<GameObject, Queue<GameObject>>();

    //复制对象为key,value价值对象
    Dictionary<GameObject, GameObject> m_oToMap = new Dictionary<GameObject, GameObject>();

    GameObject rootNode;

    private GameObjectPool()
    {
    }

    public static GameObjectPool Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObjectPool();
            }
            return _instance;
        }
    }

    public void SetPoolSize(int max)
    {
        maxCacheCount = max;
    }
    /// <summary>
    /// 调用这个函数是不用修改instanceID的
    /// 如果在cache实体存在，则会在池子里返回复制品.
    /// 如果复制品不存在则返回实体
    /// 否则返回NULL
    /// </summary>
    /// <param name="path"></param>
    public GameObject Instantiate(string path)
    {
        // Yields null for a missing entry or a non-GameObject entry, and the method then returns
        // null without loading anything.
        object cache = ResourcesManager.Instance.GetCache(path);
        GameObject ori = cache as GameObject;
        if (ori != null)
        {
            Queue<GameObject> list = null;
            GameObject gObj = null;
            if (m_pool.TryGetValue(ori, out list) && list.Count > 0)
            {
                gObj = list.Dequeue();
                curCacheCount--;
                // SetParent with worldPositionStays false carries over the zeroed local transform
                // that Recycle set, so a reused clone starts at the origin with identity rotation.
                gObj.SetActive(true);
                gObj.transform.SetParent(null, false);
                // Dictionary.Add throws if this clone is already mapped.
                m_oToMap.Add(gObj, ori);
                return gObj;
            }


            gObj = GameObject.Instantiate(ori);
            m_oToMap.Add(gObj, ori);
            return gObj;
        }
        return null;

    }
    /// <summary>
    /// Takes the source object directly and does not check the resource cache; entities use it for
    /// assets that finished loading asynchronously.
    /// </summary>
    public GameObject Instantiate(GameObject ori)
    {
        GameObject gObj = null;
        Queue<GameObject> list = null;
        if (m_pool.TryGetValue(ori, out list) && list.Count > 0)
        {
            gObj = list.Dequeue();
            curCacheCount--;
            gObj.SetActive(true);
            gObj.transform.SetParent(null, false);
            m_oToMap.Add(gObj, ori);
            return gObj;
        }

        gObj = GameObject.Instantiate(ori);
        m_oToMap.Add(gObj, ori);

        return gObj;
    }
    //回收,有可能不是池子中的对象
    public void Recycle(GameObject go)
    {
        if (rootNode == null)
        {
            rootNode = new GameObject("poolRoot");
            rootNode.transform.position = Vector3.zero;
            rootNode.transform.rotation = Quaternion.identity;
        }
        // Zeroed before parenting with worldPositionStays false, so the local transform also ends
        // up at identity.
        go.transform.position = Vector3.zero;
        go.transform.rotation = Quaternion.identity;
        go.transform.SetParent(rootNode.transform, false);
        go.SetActive(false);

        // The object was already moved under the root and deactivated. Object.Destroy removes it
        // at the end of the frame.
        if (!m_oToMap.ContainsKey(go))
        {
            Object.Destroy(go);
            return;
        }

        GameObject ori = m_oToMap[go];
        m_oToMap.Remove(go);

        if (curCacheCount > maxCacheCount)
        {
            Object.Destroy(go);
            gc();
            return;
        }

        // Layer 5 is Unity's built-in UI layer; objects on it keep their layer, and the rest go to
        // layer 0.
        if (go.layer != 5)
        {
            ECUnityHelper.SetLayer(go, 0);
        }
        Queue<GameObject> list = null;
        if (!m_pool.TryGetValue(ori, out list))
        {
            list = new Queue<GameObject>();
            m_pool.Add(ori, list);
        }

        list.Enqueue(go);
        curCacheCount++;
    }

    /// <summary>
    /// Forgets all mappings, so clones still in use are destroyed when they are recycled later.
    /// </summary>
    public void ReleaseAll()
    {
        m_oToMap.Clear();
        m_pool.Clear();
        curCacheCount = 0;
        Object.Destroy(rootNode);
        rootNode = null;
    }

    /// <summary>
    /// Destroys every child of the root, including clones still queued, and empties the queues.
    /// m_oToMap is kept, so clones in use can still be recycled. Destroy is deferred, so childCount
    /// stays fixed while the loop runs. rootNode must already exist, which Recycle ensures.
    /// </summary>
    public void gc()
    {
        for (int i = 0; i < rootNode.transform.childCount; i++)
        {
            Transform t = rootNode.transform.GetChild(i);
            Object.Destroy(t.gameObject);
        }

        m_pool.Clear();
        curCacheCount = 0;
    }
    
}

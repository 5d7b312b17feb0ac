/*
 * Manages a pooled scene entity whose model is created from a prefab path, either at once from the
 * pool or later through an asynchronous load. CreateObject takes a cached clone when it can.
 * Otherwise it queues a loader, and updateForItem builds the model when the load finishes.
 * Position and rotation live in caches, so they can be set before the model exists and are applied
 * to it later. InitComponent builds the mount-point map and the list of renderers this entity
 * owns, which the material effects use. reset undoes all of this and returns the model and minimap
 * icon to GameObjectPool. Minimap icons are chosen from the minimap type, with an optional pending
 * state set from Lua.
 */
using LuaInterface;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game3DAbout
{
    public abstract class Entity : IAsyncObject, IUpdater, IPoolObj<int>
    {
        public long m_logicID;
        [NoToLuaAttribute]
        public ObjectType m_objType;
        protected GameObject m_gameObj;
        protected MountPointSet m_mountPt = new MountPointSet();
        public bool m_isMounted;
        protected AnimFXRunningMgr m_fxMgr = new AnimFXRunningMgr();
        public bool m_isVisitable = true;
        public GameObject m_miniMapIcon = null;
        protected C3DMiniMapHolder m_miniHolder = null;
        public float destAngleY = 0;

        public CBinderManager m_BinderMgr = new CBinderManager();


        public string _prefabName = string.Empty;
        public string _prefixName = string.Empty;
        public string _prefabPath = string.Empty;
        public RenderComponent m_renderComponent = new RenderComponent();

        private Vector3 positionCache = Vector3.zero;
        private Quaternion rotationCache = Quaternion.identity;

        /// <summary>
        /// -100 marks that no minimap state is pending; AddMiniMapIcon uses a pending value once
        /// and then resets it to -100.
        /// </summary>
        public int m_miniMapState4Lua = -100;

        /// <summary>
        /// Converts the long to double; IDs above 2^53 lose precision.
        /// </summary>
        public double logicID4Lua
        {
            get
            {
                return m_logicID;
            }
        }

        public int ObjType
        {
            get { return (int)m_objType; }
            set { m_objType = (ObjectType)value; }
        }

        public GameObject gameObject
        {
            get
            {
                return m_gameObj;
            }
        }

        public abstract int key();

        public virtual void Init(long logicID,ObjectType ot)
        {
            m_logicID = logicID;
            m_objType = ot;
        }


        public virtual void CreateObject(string prefabPath, Vector3 pos, Quaternion rotation, LoadPriority loadPriority)
        {
            _prefabPath = prefabPath;
            _prefixName = ECUnityHelper.GetPrefixName(prefabPath);
            m_isReady = false;
            // Returns null when ResourcesManager has no cached GameObject for the path, which
            // sends creation down the asynchronous branch.
            m_gameObj = GameObjectPool.Instance.Instantiate(prefabPath);
            if (m_gameObj != null)
            {
                InitComponent();
            }
            else
            {
                ///尝试异步加载 这里有很多组合 要考虑到数据完整性
                AsyncLoadInfo loader = ResourcesManager.Instance.AsyncLoadGameObject(prefabPath, loadPriority);
                // Registers with the shared queue, which later calls updateForItem or
                // updateForBadResource for this loader.
                WaitforResource(Singleton<AsyncObjectQueue>.instance, loader);
            }

            // When the model is still loading, this only fills the caches; updateForItem copies
            // them onto the new model.
            Position = pos;
            Rotation = rotation;

            m_BinderMgr.Init(this);
            m_fxMgr.owner = this;
        }

        protected virtual void InitComponent()
        {
            // Saved so that reset can give the clone its name back before returning it to the
            // pool.
            _prefabName = m_gameObj.name;
            m_mountPt.Init(m_gameObj.transform);
            flushRenders();
        }

        /// <summary>
        /// Uses the pool overload that takes the asset, so the clone is recorded against its source
        /// and can be pooled on reset. The loader goes back to ResourcesManager once the clone
        /// exists.
        /// </summary>
        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
            m_gameObj = GameObjectPool.Instance.Instantiate(loadInfo.asset as GameObject);
            m_gameObj.transform.position = Position;
            m_gameObj.transform.rotation = Rotation;
            InitComponent();
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }

        /// <summary>
        /// On failure m_gameObj stays null, and Position and Rotation keep working on their caches
        /// only.
        /// </summary>
        protected override void updateForBadResource(AsyncLoadInfo loadInfo)
        {
            Debug.LogError(string.Format("entity {0} created failed !", loadInfo.m_path));
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }

        public virtual void reset()
        {
            // Stops effects and cancels pending loads first, so that no late load builds a model
            // into an entity that has been reset.
            StopCurAnimSet(true);
            CancelAllWaitResources();
            if (m_miniHolder != null)
                m_miniHolder.reset();
            m_miniHolder = null;

            // Must run before the renderer list is cleared, because RestoreMaterial walks that
            // list to put the original materials back.
            RenderEffectSystem.RestoreMaterial(this.m_renderComponent);
            m_renderComponent.m_renders.Clear();
            if (m_gameObj)
            {
                m_gameObj.name = _prefabName;
                GameObjectPool.Instance.Recycle(m_gameObj);
            }
            m_gameObj = null;
            // m_gameObj is already null here, so only the caches are reset.
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            m_fxMgr.Release();
            m_mountPt.Reset();
            m_BinderMgr.Reset();
            if (m_miniMapIcon)
            {
                GameObjectPool.Instance.Recycle(m_miniMapIcon);
            }
            m_miniMapIcon = null;
        }

        public void destory()
        {
            reset();
        }

        /// <summary>
        /// Collects renderers under the model and skips any that already belong to an entity in
        /// m_BinderMgr.Entitys, so a bound entity's renderers are not claimed twice. found stays
        /// true only when no bound entity lists the renderer. Each kept renderer records its shared
        /// material as the original for RestoreMaterial. The cost is the number of child renderers
        /// times the bound renderers.
        /// </summary>
        protected void flushRenders()
        {
            var renders = m_gameObj.GetComponentsInChildren<Renderer>();
            m_renderComponent.m_renders.Clear();
            for (int i = 0; i < renders.Length; i++)
            {
                bool found = true;
                foreach (var de in m_BinderMgr.Entitys)
                {
                    var list = de.Key.m_renderComponent.m_renders;
                    for (int j = 0; j < list.Count; j++)
                    {
                        if (list[j].m_render == renders[i])
                        {
                            found = false;
                            break;
                        }
                    }

                    if (found == false)
                        break;
                }

                if (found == true)
                {
                    RenderComponent.RenderState rs = new RenderComponent.RenderState();
                    rs.m_render = renders[i];
                    rs.m_oriMaterial = renders[i].sharedMaterial;
                    m_renderComponent.m_renders.Add(rs);

                }
            }
        }

        /// <summary>
        /// False while the entity is not ready. Otherwise true when any tracked renderer is
        /// visible, which Unity's Renderer.isVisible reports for any camera.
        /// </summary>
        public bool isVisable()
        {
            if (isReady == false)
                return false;

            foreach (var rs in m_renderComponent.m_renders)
            {
                if (rs.m_render.isVisible == true)
                    return true;
            }

            return false;
        }

        [NoToLua]
        public virtual string BuildRealAnimName(string animName)
        {
            return CharacterAnimStringCache.BuildRealAnimName(_prefixName, animName);
        }
        public abstract void PlayAnimation(string anim, float fadetime);
        public virtual void StopAnimation(string anim)
        {

        }


        /// <summary>
        /// Returns -1 while not ready; otherwise returns the id from m_fxMgr, which StopAnimSet
        /// accepts.
        /// </summary>
        public virtual int PlayAnimSet(string name, float fadetime, bool iterate = false)
        {
            if (isReady == true)
                return m_fxMgr.PlayAnimSet(name, fadetime, iterate);

            return -1;
        }

        public virtual void StopAnimSet(int player_id)
        {
            if (m_fxMgr.m_Dic.ContainsKey(player_id) == true)
            {
                m_fxMgr.StopDisplayer(player_id);
            }
            else
            {
            }
        }

        /// <summary>
        /// With immediate set, m_fxMgr.LateUpdate runs at once with true, instead of waiting for
        /// OnLateUpdate, which passes false.
        /// </summary>
        public virtual void StopCurAnimSet(bool immediate = false)
        {
            foreach (var de in m_fxMgr.m_Dic)
            {
                m_fxMgr.StopDisplayer(de.Key);
            }

            if (immediate == true)
            {
                m_fxMgr.LateUpdate(immediate);
            }

        }

        /// <summary>
        /// A null mountPoint passes no socket. An empty one selects the model root through
        /// GetMountPoint's isRoot case. Any other name is looked up, on a bound entity when tag is
        /// non-zero. When no socket is found, null is passed on to GfxManager.
        /// </summary>
        public virtual int PlayGfx(string path, string mountPoint, int tag, Vector3 offset, Vector3 rotation, float scale, float length, bool bFollow)
        {
            Transform socket = null;
            if (mountPoint != null)
            {
                //recursion the bip node
                socket = GetMountPoint(mountPoint, tag, (mountPoint == string.Empty));

            }

            if (socket)
                return GfxManager.Instance.PlayGfx(path, socket, offset, rotation, scale, length, bFollow);
            else
                return GfxManager.Instance.PlayGfx(path, socket, offset, rotation, scale, length, bFollow);
        }

        public virtual void StopGfx(int id)
        {
            GfxManager.Instance.StopGfx(id);
        }

        public virtual int PlaySound(string path, float maxDistance)
        {
            // Uses the cached Position, so this works even before the model has loaded.
            return AudioManager.Instance.Play3DSound(path, Position, maxDistance, null);
        }

        public bool valid
        {
            get;
            set;
        }

        public virtual void OnUpdate(float deltaTime)
        {
        }

        public virtual void OnLateUpdate(float deltaTime)
        {
            this.m_fxMgr.LateUpdate(false);
        }
        public virtual void OnFixedUpdate(float deltaTime)
        {
        }

        /// <summary>
        /// The cache is the value of record; the transform is only written while a model exists.
        /// </summary>
        public Vector3 Position
        {
            get
            {
                return positionCache;
            }
            set
            {
                positionCache = value;
                if (m_gameObj)
                {
                    m_gameObj.transform.position = value;
                }
            }
        }

        public Quaternion Rotation
        {
            get
            {
                return rotationCache;
            }
            set
            {
                rotationCache = value;
                // While mounted, the cache still changes, but the model's transform is left alone.
                if (m_gameObj && !m_isMounted)
                {
                    m_gameObj.transform.rotation = value;
                }
            }
        }

        public float angleY
        {
            get
            {
                return Rotation.eulerAngles.y;
            }
            set
            {
                // Rebuilds from the Euler angles of the cached rotation; setting 90 on the
                // identity rotation gives Quaternion.Euler(0, 90, 0).
                Vector3 euler = Rotation.eulerAngles;
                euler.y = value;
                Rotation = Quaternion.Euler(euler);
            }
        }

        /// <summary>
        /// Maps node names under the model root to their transforms, filled when InitComponent runs
        /// and extended by later lookups.
        /// </summary>
        protected class MountPointSet
        {
            Transform _rootNode;
            Dictionary<string, Transform> m_Mounts = new Dictionary<string, Transform>();

            public void Init(Transform root)
            {
                _rootNode = root;
                InitData(root);
            }

            /// <summary>
            /// A node that is skipped also hides its whole subtree. Nested clones are skipped but
            /// the root is kept, even though the root clone's own name contains "(Clone)".
            /// </summary>
            void InitData(Transform t)
            {
                try
                {
                    //meaningless mountpoint
                    if (t.gameObject.activeInHierarchy == false)
                        return;

                    //these objects should not search
                    if (t.name.Contains("(Clone)") && t != _rootNode)
                        return;

                    //old particle
                    if (t.GetComponent<ParticleSystem>() != null)
                        return;

                    // The first node with a given name wins. A duplicate makes Add throw; that
                    // throw is caught and logged in this call, so the duplicate's children are not
                    // walked, but its siblings still are.
                    m_Mounts.Add(t.name, t);
                    for (int i = 0; i < t.childCount; i++)
                    {
                        InitData(t.GetChild(i));
                    }
                }
                catch (Exception e)
                {
                    string rootName = string.Empty;
                    if (_rootNode != null)
                        rootName = _rootNode.name;

                    string s = string.Format("{0} rootNode : {1} name :{2}", e.Message, rootName, t.name);
                    Debug.LogError(s);
                }
            }

            public void Reset()
            {
                _rootNode = null;
                m_Mounts.Clear();
            }

            /// <summary>
            /// On a cache miss, it searches the whole hierarchy, including nodes that InitData
            /// skipped, and caches any hit. With no root (before Init or after Reset) a miss gives
            /// null.
            /// </summary>
            public Transform FindMountPoint(string name)
            {
                Transform t = null;
                // A miss searches the full hierarchy without InitData's filters and caches any
                // hit. Misses are not cached, so each repeated miss searches again.
                if (m_Mounts.TryGetValue(name, out t) == false && _rootNode != null)
                {
                    t = ForceFindMountPos(name, _rootNode);
                    if (t != null)
                        m_Mounts.Add(name, t);
                    return t;
                }
                return t;
            }

            /// <summary>
            /// Depth-first and pre-order: the node itself is tested before its children, and the
            /// first match is returned.
            /// </summary>
            Transform ForceFindMountPos(string name, Transform t)
            {
                if (t.name == name)
                {
                    return t;
                }
                for (int i = 0; i < t.childCount; i++)
                {
                    Transform rt = ForceFindMountPos(name, t.GetChild(i));
                    if (rt != null)
                        return rt;
                }
                return null;
            }
        }

        public bool isChar()
        {
            return m_objType == ObjectType.e_character || m_objType == ObjectType.e_CombineMonster || m_objType == ObjectType.e_Player || m_objType == ObjectType.e_EquipNPC;
        }

        /// <summary>
        /// A non-zero tag resolves the mount point on the bound entity registered under that tag,
        /// not on this model. While there is no model, the root is null.
        /// </summary>
        public Transform GetMountPoint(string name, int tag, bool isRoot = false)
        {
            // isRoot only takes effect with an empty name; with a non-empty name the normal lookup
            // runs.
            if (isRoot && name.Length == 0)
            {
                return this.gameObject ? this.gameObject.transform : null;
            }

            if (tag != 0)
            {
                return this.m_BinderMgr.GetMountPoint(tag, name);
            }

            return this.m_mountPt.FindMountPoint(name);
        }
        /// <summary>
        /// 通知小地图
        /// </summary>
        public void NoticeMiniMap()
        {
            // Looks up a Lua global function and passes this entity to it. Dispose releases the
            // Lua reference after the single call.
            LuaFunction func = LuaClient.Instance.Lua.GetFunction("MiniMapManger.OnModel3DReady", true);
            if (func != null)
            {
                func.Call<Entity>(this);
                func.Dispose();
                func = null;
            }
        }
        public void SetMiniMapState(int s)
        {
            m_miniMapState4Lua = s;
        }
        /// <summary>
        /// 小地图标记
        /// </summary>
        public void AddMiniMapIcon(int e_Mini)
        {
            // A pending state from SetMiniMapState overrides the argument once.
            if (m_miniMapState4Lua != -100)
            {
                e_Mini = m_miniMapState4Lua;
                m_miniMapState4Lua = -100;
            }
            // e_none, e_door, e_wall and values not listed here leave m_miniMapIcon as it was.
            // Every other case sets it from the pool by path, which gives null when the prefab is
            // not cached.
            switch ((E_MiniMap)e_Mini)
            {
                case E_MiniMap.e_none:
                    break;
                case E_MiniMap.e_main_player:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_mainPlayer");
                    break;
                case E_MiniMap.e_other_player:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_otherPlayer");
                    break;
                case E_MiniMap.e_enemy:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_enemy");
                    break;
                case E_MiniMap.e_mine:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_mine");
                    break;
                case E_MiniMap.e_tree:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_tree");

                    break;
                case E_MiniMap.e_building:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_building");
                    break;
                case E_MiniMap.e_floor:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_floor");
                    break;
                case E_MiniMap.e_hint:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_hint");
                    break;
                case E_MiniMap.e_corpse:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_corpse");
                    break;
                case E_MiniMap.e_glass:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_grass");
                    break;
                case E_MiniMap.e_rock:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_rock");
                    break;
                case E_MiniMap.e_stick:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_stick");
                    break;
                case E_MiniMap.e_backpack:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_backpack");
                    break;
                case E_MiniMap.e_door:
                    break;
                case E_MiniMap.e_wall:
                    break;
                case E_MiniMap.e_pick_up:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_pickUp");
                    break;
                case E_MiniMap.e_deadbox:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_deadBox");
                    break;
                case E_MiniMap.e_box:
                    m_miniMapIcon = GameObjectPool.Instance.Instantiate("other/miniMap_Icon_box");
                    break;
                default:
                    break;
            }
            // Without an icon, floor, door and wall stop here; every other type, e_none included,
            // goes to a C3DMiniMapHolder, which is created once and reused.
            if (m_miniMapIcon == null)
            {
                if (e_Mini == (int)E_MiniMap.e_floor || e_Mini == (int)E_MiniMap.e_door || e_Mini == (int)E_MiniMap.e_wall)
                {
                    return;
                }

                if (m_miniHolder == null) { m_miniHolder = new C3DMiniMapHolder(); }
                m_miniHolder.Init(this, e_Mini);
                return;
            }
            SetMiniMapIcon(e_Mini);
        }
        public GameObject SetMiniMapIcon(int e_Mini)
        {
            try
            {
                // Board types face the minimap camera's yaw in world space. The others lie flat at
                // a local 90 degrees on X relative to the model.
                bool bIsBoard = false;
                E_MiniMap e = (E_MiniMap)e_Mini;
                switch (e)
                {
                    case E_MiniMap.e_main_player:
                        break;
                    case E_MiniMap.e_other_player:
                        break;
                    case E_MiniMap.e_enemy:
                        break;
                    case E_MiniMap.e_mine:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_tree:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_building:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_floor:
                        break;
                    case E_MiniMap.e_hint:
                        break;
                    case E_MiniMap.e_corpse:
                        break;
                    case E_MiniMap.e_glass:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_rock:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_stick:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_backpack:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_door:
                        break;
                    case E_MiniMap.e_wall:
                        break;
                    case E_MiniMap.e_pick_up:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_deadbox:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_box:
                        bIsBoard = true;
                        break;
                    case E_MiniMap.e_none:
                        break;
                    default:
                        m_miniMapIcon.SetActive(false);
                        break;
                }

                // Any value other than e_none ends up active here, including the default case.
                m_miniMapIcon.SetActive(!(e == E_MiniMap.e_none));
                // Parented to the model, so a null model throws and is logged by the catch below.
                m_miniMapIcon.transform.parent = m_gameObj.transform;
                m_miniMapIcon.transform.localPosition = e_Mini == (int)E_MiniMap.e_hint ? new Vector3(0, -0.1f, 0) : Vector3.zero;
                // Divides by the parent's X scale so that, for a root model, the icon's world size
                // stays 5, or 7 for hints; a model scaled 2 gives a local scale of 2.5.
                m_miniMapIcon.transform.localScale = e_Mini == (int)E_MiniMap.e_hint ? Vector3.one * 7f / m_miniMapIcon.transform.parent.localScale.x : Vector3.one * 5f / m_miniMapIcon.transform.parent.localScale.x;
                if (!bIsBoard)
                {
                    Quaternion q = new Quaternion();
                    q.eulerAngles = new Vector3(90f, 0, 0);
                    m_miniMapIcon.transform.localRotation = q;
                }
                else
                {
                    // Uses only the camera's Y angle, so board icons turn with the minimap view
                    // and stay flat.
                    CMiniMapCamera cam = CMiniMapCamera.instance;
                    float y = cam.transform.rotation.eulerAngles.y;
                    m_miniMapIcon.transform.eulerAngles = new Vector3(90f, y, 0);
                }

                return m_miniMapIcon;
            }
            catch (Exception e)
            {
                // Any exception is logged, and the method returns null instead of the icon.
                Debug.LogError(e.Message);
            }
            return null;
        }
    }
}

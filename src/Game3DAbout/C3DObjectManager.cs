/*
 * Keeps one registry of scene entities per category (characters, dynamic objects, buildings,
 * pickups, dead boxes and UI models), each a dictionary keyed by logic ID, and reuses entity
 * instances through a pool keyed by object type. Create methods take an entity from the pool or
 * build one, Init it, then load its prefab at once or, while a scene is loading, queue the load in
 * m_CacheData for OnLoadSceneFinished to replay. BeforeUpdate may rebuild the visible list each
 * frame. Destroy methods take an entity off its registry, the update list and the visible list
 * before pooling it. Init must be called once so scene-load events drive the queuing.
 */
using System.Collections.Generic;
using UnityEngine;
namespace Game3DAbout
{
    /// <summary>
    ///  对象管理器 :管理所有在3d场景内的对象单件 
    /// </summary>
    public class C3DObjectManager : UpdateObjectManager
    {
        /// <summary>
        /// Read-only view of m_visiableList, created once in the constructor. Its content is
        /// refreshed only on frames where isVisableListDirty is true.
        /// </summary>
        public ListVisiter<Entity> VisableListVisiter;
        /// <summary>
        /// True only for a frame in which UpdateVisableList rebuilt the visible list, and false on
        /// skipped frames.
        /// </summary>
        private bool m_bVisableListDirty;
        /// <summary>
        /// Set between the e_LoadScene and e_LoadSceneFinished events. While it is true, creation
        /// calls queue their prefab load instead of starting it.
        /// </summary>
        private bool m_needCache;
        /// <summary>
        /// Holds the arguments of one deferred CreateObject call, plus whether the owner joins the
        /// update list once its object is created.
        /// </summary>
        struct CreateCacheData
        {
            public string prefabPath;
            public Vector3 pos;
            public Quaternion rotation;
            /// <summary>
            /// This entity is already Init-ed and registered when it is queued; only its prefab
            /// load waits.
            /// </summary>
            public Entity owner;
            public bool needBreath;
            public LoadPriority loadPriority;
        };


       //char 管理器 
        private Dictionary<long, C3DCharacter> m_charData = new Dictionary<long, C3DCharacter>();
        //建筑物动态物件管理器 
        private Dictionary<long, C3DDynamicObject> m_DynamicData = new Dictionary<long, C3DDynamicObject>();
        //ui 用摸型 
        //这里 他的 key是进程贯穿的 可以保证不重复 但不同进程 id可能会重复 区别真正的ID 用logicID
        private Dictionary<long, C3DUIModel> m_UIModelData = new Dictionary<long, C3DUIModel>();
        //建筑物管理器 
        private Dictionary<long, C3DDynamicObject> m_BuildingData = new Dictionary<long, C3DDynamicObject>();
        //物品管理器 
        private Dictionary<long,C3DDynamicObject> m_PickupData = new Dictionary<long, C3DDynamicObject>();

        //死亡ITEM管理器 
        private Dictionary<long, C3DDynamicObject> m_DeadBoxData = new Dictionary<long, C3DDynamicObject>();

        //pool for all obj 
        private ObjArrayPool s_ObjectPool = new ObjArrayPool(12,50);
        //缓存创建对象的参数
        private LinkedList<CreateCacheData> m_CacheData = new LinkedList<CreateCacheData>();

        /// <summary>
        /// UpdateVisableList rebuilds this from the registries and never adds an entity whose
        /// m_isVisitable is false. Destroy methods also remove entries right away, so a destroyed
        /// entity does not stay listed until the next rebuild.
        /// </summary>
        private List<Entity> m_visiableList = new List<Entity>();
        //UI MODEL'ID 采用int64
        private IDAllocer_Int64 uiModelIDAllocer = new IDAllocer_Int64(1);
        /// <summary>
        /// The constructor is private, so instances come only from Instance.
        /// </summary>
        private C3DObjectManager()
            : base()
        {
            VisableListVisiter = new ListVisiter<Entity>(m_visiableList);
        }

        public bool isVisableListDirty
        {
            get
            {
                return m_bVisableListDirty;
            }
        }

        private static C3DObjectManager _instance = null;
        /// <summary>
        /// Created lazily on first access; every later access returns the same object.
        /// </summary>
        public static C3DObjectManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new C3DObjectManager();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Subscribes to the scene-load events. Without this call m_needCache stays false and
        /// nothing is ever queued.
        /// </summary>
        public void Init()
        {
            GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadScene, this.OnLoadScene);
            GlobalEventDispatcher.Instance.addEventListener(GlobalEvents.e_LoadSceneFinished, OnLoadSceneFinished);
        }

        private void OnLoadScene()
        {
            m_needCache = true;
        }
        /// <summary>
        /// The flag is cleared before the replay, so objects created while it runs load immediately
        /// instead of being queued again.
        /// </summary>
        private void OnLoadSceneFinished()
        {
            m_needCache = false;
            CreateCache();
        }

        //创建主角扮演者 
        public C3DCharacter CreateCharacter(long logicID, int objType, string prefabPath, Vector3 pos, float angleY, bool isVisitable,int animationSetID)
        {
            // objType is cast without a check, and the same value picks the pool slot and is
            // passed to Init.
            ObjectType ot = (ObjectType)objType;
            // The pool can return null when it holds nothing usable for this type; a new
            // C3DCharacter is built then.
            C3DCharacter c3dCharacter = s_ObjectPool.alloc((int)ot) as C3DCharacter;
            if (c3dCharacter == null)
            {
                c3dCharacter = new C3DCharacter();
            }
            c3dCharacter.Init(logicID, ot);
            c3dCharacter.m_animComponent.m_animSetID = animationSetID;
            c3dCharacter.m_isVisitable = true;

            // Only yaw is applied: angleY degrees about Y, so 90 faces +X.
            Quaternion rotation = Quaternion.Euler(0, angleY, 0);
            c3dCharacter.Position = pos;
            c3dCharacter.Rotation = rotation;

            // During a scene load the character is queued with needBreath true, so CreateCache
            // adds it to the update list later. Otherwise it loads at high priority and is updated
            // from this point on.
            if (m_needCache)
            {
                AddCache(prefabPath, ref pos, ref rotation, c3dCharacter, true, LoadPriority.eHigh);
            }
            else
            {
                c3dCharacter.CreateObject(prefabPath, pos, rotation, LoadPriority.eHigh);
                addToUpdateList(c3dCharacter);
            }
            // The character is registered in both branches, so GetChar finds a queued character
            // before its prefab has loaded.
            m_charData.Add(c3dCharacter.m_logicID, c3dCharacter);
            return c3dCharacter;
        }
        //创建 一个动态物体 
        public C3DDynamicObject CreateDynamicObject(long logicID,int objType, string prefabPath, Vector3 pos, float angleY, bool isVisitable)
        {
            //暂时这里 不判断类型是否和key 对应
            ObjectType ot = (ObjectType)objType;
            // The check runs before any pool allocation, so a duplicate id allocates nothing and
            // the caller gets null.
            if (m_DynamicData.ContainsKey(logicID))
            {
                Debug.LogError("sameKEY id=" + logicID + "  " + prefabPath);
                return null; 
            }
            // needBreath is false, so dynamic objects are not put on the update list.
            C3DDynamicObject dynamicObject = CreateObject<C3DDynamicObject>(logicID, ot, prefabPath, pos, angleY, LoadPriority.eNormal, false, isVisitable);
            if (dynamicObject != null)
            {
              m_DynamicData.Add(dynamicObject.m_logicID, dynamicObject);
            }
           
            return dynamicObject;
        }

        //创建一个建筑 
        public C3DDynamicObject CreateBuilding(long logicID,string prefabPath, Vector3 pos, float angleY, bool isVisitable)
        {
            // Unlike CreateDynamicObject, this method makes no duplicate check; Dictionary.Add
            // throws ArgumentException for an id that is already present.
            C3DDynamicObject dynamicObject = CreateObject<C3DDynamicObject>(logicID, ObjectType.e_Build, prefabPath, pos, angleY, LoadPriority.eNormal, false,isVisitable);
            if (dynamicObject != null)
            {
                m_BuildingData.Add(dynamicObject.m_logicID, dynamicObject);
            }
            return dynamicObject;

        }

        //由已经加载好的物体 来创建一个建筑物 
        public C3DDynamicObject AddBuilding(long logicID,GameObject obj,bool isVisitable)
        {
            C3DDynamicObject building = null;
            // Wraps a GameObject that already exists instead of loading a prefab, so nothing is
            // queued even during a scene load. An id that is already registered keeps its entity
            // and only gets the new object and visibility.
            if(m_BuildingData.ContainsKey(logicID))
            {
                building = m_BuildingData[logicID];
            }else{
               building = s_ObjectPool.alloc( (int)ObjectType.e_Build) as C3DDynamicObject;
               if(building == null)
               {
                   building = new C3DDynamicObject();
               }
               building.Init(logicID,ObjectType.e_Build);
               m_BuildingData.Add(logicID,building);
            }
            building.m_isVisitable = isVisitable;
            building.SetGameObject(obj);

            return building;

        }

            //创建一个掉落物 
        public C3DDynamicObject CreatePickupObj(long logicID, string prefabPath, Vector3 pos, float angleY, bool isVisitable)
        {
            C3DDynamicObject dynamicObject = CreateObject<C3DDynamicObject>(logicID, ObjectType.e_Pickup, prefabPath, pos, angleY, LoadPriority.eNormal, false, isVisitable);
            if (dynamicObject != null)
            {
                m_PickupData.Add(dynamicObject.m_logicID, dynamicObject);
            }
            return dynamicObject;

        }

        //创建一个死亡掉落物 
        public C3DDynamicObject CreateDeadBox(long logicID, string prefabPath, Vector3 pos, float angleY, bool isVisitable)
        {
            // Dead boxes are tracked in their own dictionary; DestoryDeadBox, DestoryObj(Entity)
            // and ClearAll remove them.
            C3DDynamicObject dynamicObject = CreateObject<C3DDynamicObject>(logicID, ObjectType.e_DeadBox, prefabPath, pos, angleY, LoadPriority.eNormal, false, isVisitable);
            if (dynamicObject != null)
            {
                m_DeadBoxData.Add(dynamicObject.m_logicID, dynamicObject);
            }
            return dynamicObject;

        }
        //创建一个GameObject
        private T CreateObject<T>(long logicID,ObjectType ot, string prefabPath, Vector3 pos, float angleY, LoadPriority loadPriority, bool needBreath = false, bool isVisitable = true)
            where T : Entity, new()
        {
            // The pool hands back an object that `as T` turns into null when it is missing or of
            // another class; a fresh T is built then.
            T obj = s_ObjectPool.alloc((int)ot) as T;
            if (obj == null)
            {
                obj = new T();
            }
            // Init runs before the load or the queueing, so the logic ID and type are set even
            // while the prefab is still pending.
            obj.Init(logicID,ot);
            obj.m_isVisitable = isVisitable;
            Quaternion rotation = Quaternion.Euler(0, angleY, 0);
            // Both branches return the same usable entity; they differ only in when the prefab
            // loads and when the entity joins the update list.
            if (m_needCache)
            {
                AddCache(prefabPath, ref pos, ref rotation, obj, needBreath, loadPriority);
            }
            else
            {
                obj.CreateObject(prefabPath, pos, rotation, loadPriority);
                if (needBreath)
                {
                    addToUpdateList(obj);
                }
            }
            return obj;
        }

        //创建一个wp
        public C3DWeapon CreateWeapon(string prefabPath)
        {
            // The weapon gets logic ID 0 and no registry entry. Its caller owns it, and C3DUIModel
            // releases it through DestoryObj(Entity). isVisitable false keeps it out of the
            // visible list.
            C3DWeapon weapon = this.CreateObject<C3DWeapon>(0, ObjectType.e_Weapon, prefabPath, Vector3.zero, 0, LoadPriority.eHigh, false, false);
            // Set here so the path is known even when the load was queued, because HoldWeapon
            // compares it to skip re-creating the same weapon.
            weapon._prefabPath = prefabPath;
            return weapon;
        }

        //正面图摸型上的背包
        public C3DBackpack CreateBackpack(string prefabPath)
        {
            C3DBackpack backpack = CreateObject<C3DBackpack>(0, ObjectType.e_Backpack, prefabPath, Vector3.zero, 0, LoadPriority.eHigh, false, false);
            backpack._prefabPath = prefabPath;
            return backpack;
        }
        //创建UI摸型 
        public C3DUIModel CreateUIModel(string prefab)
        {
            // Each UI model gets a fresh ID from uiModelIDAllocer rather than one from the caller.
            // needBreath true adds it to the update list, and isVisitable false keeps it out of
            // the visible list.
            C3DUIModel uim = this.CreateObject<C3DUIModel>(uiModelIDAllocer.AllocID(), ObjectType.e_UIModel, prefab, Vector3.zero, 0, LoadPriority.eHigh, true, false);
            if(uim!=null)
            {
                m_UIModelData.Add(uim.m_logicID,uim);
            }

            return uim;
        }
        //由一个对象拷贝一个UI摸型 
        public C3DUIModel CreateUIModel(Entity oriObj)
        {
            // Bypasses CreateObject<T> and the scene-load queue, so the copy is built at once from
            // oriObj.
            C3DUIModel uim = s_ObjectPool.alloc((int)ObjectType.e_UIModel) as C3DUIModel;
            if (uim == null)
            {
                uim = new C3DUIModel();
            }
            long newLogicID = uiModelIDAllocer.AllocID();
            uim.Init(newLogicID, ObjectType.e_UIModel);
            uim.CreateObject(oriObj);
            //缓存中 key 是全局的ID
            m_UIModelData.Add(newLogicID, uim);
            addToUpdateList(uim);//创建对象直头就开始刷新对象 
            return uim;
        }


        //取角色 
        public C3DCharacter GetChar(long id)
        {
            C3DCharacter  t = null;
            if (m_charData.TryGetValue(id, out t))
            {
                return t;
            }
            return null;
           
        }
        //取动态物件 
        public C3DDynamicObject GetObj(long id)
        {
            C3DDynamicObject t = null;
            if (m_DynamicData.TryGetValue(id, out t))
            {
                return t;
            }
            return null;

        }

        //取建筑物 
        public C3DDynamicObject GetBuilding(long id)
        {
            // Like the other getters, this returns null for an unknown id instead of throwing.
            if (m_BuildingData.ContainsKey(id))
            {
                return m_BuildingData[id];
            }
            return null;
        }

        //取死亡物品
        public C3DDynamicObject GetDeadBox(long id)
        {
            C3DDynamicObject t = null;
            if (m_DeadBoxData.TryGetValue(id, out t))
            {
                return t;
            }
            return null;
        }
        //取UI摸型 
        public C3DUIModel GetUIModel(long id)
        {
            C3DUIModel t = null;
            if (m_UIModelData.TryGetValue(id, out t))
            {
                return t;
            }
            return null;
        }

        private void CreateCache()
        {
            // Runs in the order requests were queued. The queue is emptied afterwards, so a later
            // scene load replays only what was queued during it.
            LinkedList<CreateCacheData>.Enumerator enumer = m_CacheData.GetEnumerator();
            while (enumer.MoveNext())
            {
                // Each owner was Init-ed and registered when it was queued; only the load itself
                // was deferred.
                enumer.Current.owner.CreateObject(enumer.Current.prefabPath, enumer.Current.pos,
                    enumer.Current.rotation, enumer.Current.loadPriority);
                if (enumer.Current.needBreath)
                {
                    this.addToUpdateList(enumer.Current.owner);
                }
            }
            // The enumerator is a struct walked without foreach, so it is disposed explicitly.
            enumer.Dispose();
            m_CacheData.Clear();
        }

        /// <summary>
        /// pos and rotation arrive by ref but are copied into the struct, so later changes to the
        /// caller's variables do not reach the queue.
        /// </summary>
        protected void AddCache(string prefab, ref Vector3 pos, ref Quaternion rotation, Entity owner,bool needBreath, LoadPriority loadPriority)
        {
            CreateCacheData t = new CreateCacheData();
            t.prefabPath = prefab;
            t.pos = pos;
            t.rotation = rotation;
            t.owner = owner;
            t.needBreath = needBreath;
            t.loadPriority = loadPriority;
            m_CacheData.AddLast(t);
        }

        //删除一个对象 
        public void DestoryObj(Entity obj)
        {
            // The entity leaves the update and visible lists before it is recycled, so a pooled
            // entity is neither updated nor listed.
            removeFromUpdateList(obj);
            removeVisiable(obj);
            int key = obj.key();
            // Characters are found by isChar(); every other registry is picked by key(). An entity
            // that matches no branch is only taken off the lists and recycled.
            if (obj.isChar())
            {
                m_charData.Remove(obj.m_logicID);
            }
            else if (key == (int)ObjectType.e_DynamicObj)
            {
                m_DynamicData.Remove(obj.m_logicID);
         
            }else if(key == (int)ObjectType.e_UIModel)
            {
                
                // The ID goes back to the allocator, so a later CreateUIModel can reuse it.
                uiModelIDAllocer.Collect(obj.m_logicID);
                m_UIModelData.Remove(obj.m_logicID);
          
            }else if(key == (int)ObjectType.e_Build)
            {

                m_BuildingData.Remove(obj.m_logicID);

            }else if(key == (int)ObjectType.e_Pickup){
                m_PickupData.Remove(obj.m_logicID);
            }else if(key == (int)ObjectType.e_DeadBox){
                m_DeadBoxData.Remove(obj.m_logicID);
            }
            
            s_ObjectPool.recycle(obj);
            
        }
        //删除一个对象  指定了类型 客户端稍稍快点
        public void DestoryObj(long id)
        {
            // Searches characters, dynamic objects, UI models and buildings in that order and
            // removes only the first match. An unknown id returns without any effect.
            Entity entity = null;
            if (m_charData.ContainsKey(id))
            {
                entity = m_charData[id];
                m_charData.Remove(id);
            }
            else if (m_DynamicData.ContainsKey(id))
            {
                entity = m_DynamicData[id];
                m_DynamicData.Remove(id);
            }
            else if (m_UIModelData.ContainsKey(id))
            {
                entity = m_UIModelData[id];
                m_UIModelData.Remove(id);
                uiModelIDAllocer.Collect(id);
            }
            else if (m_BuildingData.ContainsKey(id))
            {
                entity = m_BuildingData[id];
                m_BuildingData.Remove(id);
            }else{
                return;
            }
            removeFromUpdateList(entity);
            removeVisiable(entity);
            s_ObjectPool.recycle(entity);
        }
        //删除建筑物
        public void DestroyBuildingObj(long id)
        {
            Entity entity = null;
            if (m_BuildingData.ContainsKey(id))
            {
                entity = m_BuildingData[id];
                m_BuildingData.Remove(id);
            }
            else
            {
                return;
            }
            removeFromUpdateList(entity);
            removeVisiable(entity);
            s_ObjectPool.recycle(entity);
        }

        //删除道具 
        public void DestoryPickupObj(long id)
        {
            Entity entity = null;
            if(m_PickupData.ContainsKey(id))
            {
                entity = m_PickupData[id];
                m_PickupData.Remove(id);
            }else{
                return;
            }
            removeFromUpdateList(entity);
            removeVisiable(entity);
            s_ObjectPool.recycle(entity);
        }

        public void DestoryDeadBox(long id)
        {
            Entity entity = null;
            if (m_DeadBoxData.ContainsKey(id))
            {
                entity = m_DeadBoxData[id];
                m_DeadBoxData.Remove(id);
            }
            else
            {
                return;
            }
            removeFromUpdateList(entity);
            removeVisiable(entity);
            s_ObjectPool.recycle(entity);
        }

        //清楚对象管理器所有数据 

        public void ClearAll()
        {
            // The update list and the queued loads are dropped first. Queued entities are still in
            // the registries, so the loops below recycle them too.
            clearUpdate();
            m_CacheData.Clear();


            foreach (KeyValuePair<long, C3DCharacter> pair in m_charData)
            {
                s_ObjectPool.recycle(pair.Value);
            }
            
            m_charData.Clear();

            foreach (KeyValuePair<long, C3DDynamicObject> pair in m_DynamicData)
            {
                s_ObjectPool.recycle(pair.Value);
            }
            
            m_DynamicData.Clear();

            foreach (KeyValuePair<long, C3DDynamicObject> pair in m_BuildingData)
            {
                s_ObjectPool.recycle(pair.Value);
            }

            m_BuildingData.Clear();

            foreach (KeyValuePair<long, C3DDynamicObject> pair in m_PickupData)
            {
                s_ObjectPool.recycle(pair.Value);
            }
            m_PickupData.Clear();

            foreach (KeyValuePair<long, C3DDynamicObject> pair in m_DeadBoxData)
            {
                s_ObjectPool.recycle(pair.Value);
            }
            m_DeadBoxData.Clear();

            // The visible list is cleared last, once its entities have been recycled.
            clearVisable();

        }


        protected override void BeforeUpdate(float deltaTime)
        {
             // The base update step runs first, then the visible list is refreshed.
             base.BeforeUpdate(deltaTime);
             UpdateVisableList();
        }
       
        //帧频
        private const float TargetUpdateFPS = 30.0f;

        float updateVisableAdd = 0.0f;

        //为了确保帧率不受到掉帧的影响   用在刷新可视列表里  

        private void UpdateVisableList()
        {
            // Adds CFps.FPS / 30 each frame and rebuilds once the sum reaches 1, then resets it to
            // 0. At 60 FPS the step is 2, so every frame rebuilds; at 15 FPS it is 0.5, so every
            // second frame does.
            updateVisableAdd += CFps.FPS / TargetUpdateFPS;
            if (updateVisableAdd < 1)
            {
                // On a skipped frame the flag goes false and m_visiableList keeps its previous
                // content.
                m_bVisableListDirty = false;
                return;
            }
            updateVisableAdd = 0;
            m_bVisableListDirty = true;
            m_visiableList.Clear();

            // Registries are scanned in a fixed order: characters, dynamic objects, buildings,
            // pickups, then dead boxes. UI models are not scanned.
            Dictionary<long, C3DCharacter>.Enumerator charEnumer = m_charData.GetEnumerator();
            while (charEnumer.MoveNext())
            {
                C3DCharacter owner = charEnumer.Current.Value;
                // An entity is listed only if it is flagged visitable and also passes its own
                // isVisable() check.
                if (owner.m_isVisitable)
                {
                    if (owner.isVisable())
                    {
                        m_visiableList.Add(owner);
                    }
                }
            }
            charEnumer.Dispose();

            Dictionary<long, C3DDynamicObject>.Enumerator dynamicEnumer = m_DynamicData.GetEnumerator();
            while (dynamicEnumer.MoveNext())
            {
                C3DDynamicObject owner = dynamicEnumer.Current.Value;
                if (owner.m_isVisitable)
                {
                    if (owner.isVisable())
                    {
                        m_visiableList.Add(owner);
                    }
                }
            }
            dynamicEnumer.Dispose();

            Dictionary<long, C3DDynamicObject>.Enumerator buildingEnumer = m_BuildingData.GetEnumerator();
            while (buildingEnumer.MoveNext())
            {
                C3DDynamicObject owner = buildingEnumer.Current.Value;
                if (owner.m_isVisitable)
                {
                    if (owner.isVisable())
                    {
                        m_visiableList.Add(owner);
                    }
                }
            }
            buildingEnumer.Dispose();

            Dictionary<long, C3DDynamicObject>.Enumerator pickupEnumer = m_PickupData.GetEnumerator();
            while (pickupEnumer.MoveNext())
            {
                C3DDynamicObject owner = pickupEnumer.Current.Value;
                if (owner.m_isVisitable)
                {
                    if (owner.isVisable())
                    {
                        m_visiableList.Add(owner);
                    }
                }
            }
            pickupEnumer.Dispose();

            Dictionary<long, C3DDynamicObject>.Enumerator deadBoxEnumer = m_DeadBoxData.GetEnumerator();
            while (deadBoxEnumer.MoveNext())
            {
                C3DDynamicObject owner = deadBoxEnumer.Current.Value;
                if (owner.m_isVisitable)
                {
                    if (owner.isVisable())
                    {
                        m_visiableList.Add(owner);
                    }
                }
            }
            deadBoxEnumer.Dispose();
        }
       

        private void removeVisiable(Entity entity)
        {
            // List.Remove searches linearly and removes only the first match; an entity not in the
            // list is ignored.
            m_visiableList.Remove(entity);
        }

        private void clearVisable()
        {
            m_visiableList.Clear();
        }
    }
}

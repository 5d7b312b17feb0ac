/*
 * Shows a model for UI display: a root object from "other/UIModel" holds the real model, which is
 * placed on the UIModel layer. The model comes from GameObjectPool at once or through an async
 * load that updateForItem completes; InitComponent then wires animation and equipment and sets
 * m_isReady. ToState remembers a state requested before then and replays it, while equipment,
 * weapon and backpack calls made before the model exists are dropped. Weapons and backpacks are
 * created through C3DObjectManager and bound in OnUpdate once loaded, and reset unbinds everything
 * and pools both objects.
 */
using UnityEngine;
using LuaInterface;

namespace Game3DAbout
{
    public class C3DUIModel : Entity
    {
        /// <summary>
        /// Last state passed to ToState. It is replayed when the model becomes ready and when
        /// SetAnimGroup changes the group.
        /// </summary>
        protected CharStates m_stateCache;
        protected GameObject m_uiModel;
        protected Animation anim;
        protected AnimStateMachine m_asm = new AnimStateMachine();
        protected EquipManCombiner m_Combiner = new EquipManCombiner(false);
        protected C3DWeapon m_mainWeapon;//主武器
        /// <summary>
        /// True from the creation of m_mainWeapon until OnUpdate binds it. While it is true the
        /// weapon is unbound, so removing the weapon skips UnBind.
        /// </summary>
        protected bool m_waitingWeapon;
        protected C3DBackpack m_Backpack;
        protected bool m_waitingBackpack;
        protected string m_weaponHoldPoint = string.Empty;//武器挂接点
        protected string m_BackpackHoldPoint = string.Empty;//背包挂接点
        /// <summary>
        /// Every UI model is parented under an instance of this prefab. reset renames the root to
        /// "UIModel" before pooling it.
        /// </summary>
        private const string rootPrefabPath = "other/UIModel";
        internal AnimationComponent m_animComponent = new AnimationComponent();

        public AnimStateMachine animPlayer
        {
            get
            {
                return m_asm;
            }
        }
        public override void CreateObject(string prefabPath, Vector3 pos, Quaternion rotation, LoadPriority loadPriority)
        {
            _prefabPath = prefabPath;
            _prefixName = ECUnityHelper.GetPrefixName(prefabPath);
            // Stays false until InitComponent runs, whether the model comes from the pool or from
            // the async load.
            m_isReady = false;

            // The root is taken from the pool; when the pool has none, the prefab is loaded
            // synchronously and instantiated.
            m_gameObj = GameObjectPool.Instance.Instantiate(rootPrefabPath);
            if (m_gameObj == null)
            {
                GameObject o = ResourcesManager.Instance.LoadGameObject(rootPrefabPath);
                m_gameObj = GameObjectPool.Instance.Instantiate(o);
            }

            // A pooled model is set up at once. Otherwise an async load is queued and
            // updateForItem finishes the setup later, so the entity can stay not ready for several
            // frames.
            GameObject uiModel = GameObjectPool.Instance.Instantiate(prefabPath);
            if (uiModel != null)
            {
                SetUIGameObject(uiModel);
                InitComponent();
            }else{
                AsyncLoadInfo loadInfo = ResourcesManager.Instance.AsyncLoadGameObject(prefabPath, loadPriority);
                this.WaitforResource(Singleton<AsyncObjectQueue>.instance, loadInfo);
            }
            // These apply to the root, and the model itself sits at the root's origin.
            Position = pos;
            Rotation = rotation;

            m_BinderMgr.Init(this);
            m_fxMgr.owner = this;
        }

        

        /// <summary>
        /// The manager and the pool use this value to choose the registry and pool slot, so it must
        /// match the type given to Init.
        /// </summary>
        public override int key()
        {
            return (int)m_objType;
        }

        //将其他物体作为摸型 拷贝一份 
        public void CreateObject(Entity clone) 
        {
            // Builds synchronously from the clone's prefab path instead of copying its GameObject,
            // so the copy is ready on return.
            m_isReady = false;
            m_gameObj = GameObjectPool.Instance.Instantiate(rootPrefabPath);
            if (m_gameObj == null)
            {
                var go = ResourcesManager.Instance.LoadGameObject(rootPrefabPath);
                m_gameObj = GameObjectPool.Instance.Instantiate(go);
            }
            //不走缓存 因为拷贝的本体是会激活的  走缓存会有BUG
            _prefixName = ECUnityHelper.GetPrefixName(clone._prefabPath);
            GameObject uiModel = GameObjectPool.Instance.Instantiate(clone._prefabPath);

            if (uiModel == null)
            {
                GameObject go = ResourcesManager.Instance.LoadGameObject(clone._prefabPath);
                uiModel = GameObjectPool.Instance.Instantiate(go);
            }
            SetUIGameObject(uiModel);
            InitComponent();
        
            Position = Vector3.zero;
            Rotation = Quaternion.identity;

            m_BinderMgr.Init(this);
            m_fxMgr.owner = this;

            // Only players have equipment to copy; for any other type the copy is just the bare
            // model.
            if (clone.m_objType == ObjectType.e_Player)
            {
                C3DCharacter cloneChar = clone as C3DCharacter;
                //拷贝角色对应的武器 //拷贝速度大于改级安装  故而最后调用武器设置 
                SetAnimGroup(cloneChar.GetAnimGroup());
                m_animComponent.CopyFrom(cloneChar.m_animComponent);
                
                // Equipment slots 0 to 3 are copied, and a slot with an empty postfix name is
                // skipped.
                for (int i = 0; i < 4; i++)
                {
                    C3DCharacter.EquipData data = cloneChar.GetEquipData(i);
                    if (!string.IsNullOrEmpty(data.postFixName))
                    {
                        PutOnEquip(data.pos, data.rootPath, data.postFixName);
                    }
                }
                 
                //武器拷贝
                C3DCharacter.WeaponData weaponData = cloneChar.GetWeaponData();
                // A null prefabPath means the source holds no weapon.
                if (weaponData.prefabPath != null)
                {
                    HoldWeapon(weaponData.prefabPath, weaponData.mount, weaponData.animGroup);
                }

                //角色背包 
                C3DCharacter.BackpackData backpackData = cloneChar.GetBackpackData();

                if (backpackData.prefabPath != null)
                {
                    PutBackPackOn(backpackData.prefabPath, backpackData.mount);
                }
            }
        }

        //装备一件衣服
        public void PutOnEquip(int pos, string rootPath,string prefabPostFixName)
        {
            // A call made before the model is set is dropped, not queued.
            if (m_uiModel == null)
            {
                return;
            }
            // For example, rootPath "equip", prefix "hero" and postfix "coat" give
            // "equip/hero_coat".
            string prefabPath = string.Format("{0}/{1}_{2}",rootPath, _prefixName,prefabPostFixName);
            m_Combiner.PartOn(pos, prefabPath);
        }
        //脱下一件衣服 
        public void PutOffEquip(int Pos)
        {
            if (m_uiModel != null)
            {
                m_Combiner.PartOff(Pos, false);
            }
        }
        //托武器 有的摸型可能 没做武器接口 蛋疼
        public void HoldWeapon(string prefabPath, string mount, int animGroup)
        {
            // Holding the same path again does nothing, so repeated calls don't reload the weapon.
            if (m_mainWeapon != null && m_mainWeapon._prefabPath == prefabPath )
            {
                return;
            }
            if (m_uiModel == null)
            {
                return;
            }


            // The old weapon is unbound only if it was already bound, and is then returned to the
            // manager.
            if (m_mainWeapon != null)
            {
                if (!m_waitingWeapon)
                {
                    m_BinderMgr.UnBind(m_mainWeapon);
                }
                C3DObjectManager.Instance.DestoryObj(m_mainWeapon);
            }
            // OnUpdate binds the new weapon once it is ready; until then m_waitingWeapon stays
            // true.
            m_mainWeapon = C3DObjectManager.Instance.CreateWeapon(prefabPath);
            m_weaponHoldPoint = mount;
            m_waitingWeapon = true;
            // Replays the cached state if the group changed.
            SetAnimGroup(animGroup);
           
        }
        //卸下武器
        public void UnloadWeapon()
        {
            if (m_mainWeapon == null)
            {
                return;
            }
            if (!m_waitingWeapon)
            {
                m_BinderMgr.UnBind(m_mainWeapon);
            }
            SetAnimGroup(1);
            C3DObjectManager.Instance.DestoryObj(m_mainWeapon);
            m_waitingWeapon = false;
            m_mainWeapon = null;
            m_weaponHoldPoint = string.Empty;
        }
        //WP上背包
        public void PutBackPackOn(string prefabPath,string mount)
        {
            if (m_Backpack != null && m_Backpack._prefabPath == prefabPath)
            {
                return;
            }
            // The mount is stored before the model check, so it is kept even when the rest of the
            // call is dropped.
            m_BackpackHoldPoint = mount;
            if (m_uiModel == null)
            {
                return;
            }
            
            if (m_Backpack != null)
            {
                if (!m_waitingBackpack)
                {
                    m_BinderMgr.UnBind(m_Backpack);
                }
                C3DObjectManager.Instance.DestoryObj(m_Backpack);
            }
            m_Backpack = C3DObjectManager.Instance.CreateBackpack(prefabPath);
            m_waitingBackpack = true;
        }
        //WP 脱下背包
        public void TakeBackPackOff()
        {
            if (m_Backpack == null)
            {
                return;
            }
            if (!m_waitingBackpack)
            {
                m_BinderMgr.UnBind(m_Backpack);
            }
            C3DObjectManager.Instance.DestoryObj(m_Backpack);
            m_waitingBackpack = false;
            m_Backpack = null;
            m_BackpackHoldPoint = string.Empty;
            
        }
        /// <summary>
        /// Async load callback: instantiates the loaded asset through the pool, finishes setup,
        /// then returns the loader to ResourcesManager.
        /// </summary>
        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
            GameObject go = GameObjectPool.Instance.Instantiate(loadInfo.asset as GameObject);
            SetUIGameObject(go);
            InitComponent();
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }

        protected override void InitComponent()
        {
            // _prefabName is kept so reset can restore the model's name before pooling it.
            _prefabName = m_uiModel.name;
            
            m_mountPt.Init(m_uiModel.transform);
            anim = m_uiModel.GetComponent<Animation>();
            m_Combiner.Init(m_uiModel);

            // AlwaysAnimate keeps the animation running even when Unity would cull it as
            // offscreen.
            anim.cullingType = AnimationCullingType.AlwaysAnimate;
            m_asm.Init(anim);
            m_asm.StandState = CharStandState.e_standing;
            

            m_animComponent.m_animPlayer = anim;
            m_animComponent.m_prefix = _prefixName;
           
            flushRenders();
            // m_isReady must be set before ToState, because ToState forwards to the state machine
            // only when ready.
            m_isReady = true;
            ToState(m_stateCache);
        }
       
        public void SetUIGameObject(GameObject go)
        {
            //删除召听器 
            AudioListener listener = go.GetComponentInChildren<AudioListener>();
            if(listener!=null)
            {
                GameObject.DestroyImmediate(listener);
            }

            // The "HeadText" child is detached before Destroy because Destroy takes effect only at
            // the end of the frame; detaching removes it from the model right away.
            GameObject head = ECUnityHelper.FindChild(go, "HeadText");
            if (head != null)
            {
                head.transform.parent = null;
                GameObject.Destroy(head);
            }

            // A model already attached goes back to the pool before it is replaced.
            if (m_uiModel != null)
            {
                GameObjectPool.Instance.Recycle(m_uiModel);
            }
            m_uiModel = go;
            m_uiModel.transform.position = Vector3.zero;
            m_uiModel.transform.rotation = Quaternion.identity;
            m_uiModel.transform.localScale = Vector3.one;
            ECUnityHelper.SetLayer(m_uiModel, LayerMask.NameToLayer("UIModel"));

            // worldPositionStays false keeps the zeroed transform as local values, so the model
            // sits at the root's origin.
            m_uiModel.transform.SetParent(this.m_gameObj.transform, false);
        }

        public override void OnUpdate(float deltaTime)
        {
            if (!isReady)
            {
                return;
            }
            bool renderChange = false;
            // When m_Combiner.OnLateUpdate reports true, renderers are flushed and the layer is
            // reapplied below.
            if (isReady && m_Combiner != null && m_Combiner.OnLateUpdate())
            {
                flushRenders();
                renderChange = true;
            }
            // Binding waits for isReady so the weapon's object exists when it is attached to the
            // mount point.
            if (m_waitingWeapon && m_mainWeapon.isReady)
            {
                m_BinderMgr.Bind(m_weaponHoldPoint, m_mainWeapon, Vector3.zero, Quaternion.identity, 1.0f);
                m_waitingWeapon = false;
                renderChange = true;
            }
            if (m_waitingBackpack && m_Backpack.isReady)
            {
                m_BinderMgr.Bind(m_BackpackHoldPoint, m_Backpack, Vector3.zero, Quaternion.identity, 1.0f);
                m_waitingBackpack = false;
                renderChange = true;
            }
            // Newly combined parts and attachments are put on the UIModel layer too.
            if (renderChange)
            {
                ECUnityHelper.SetLayer(m_uiModel, LayerMask.NameToLayer("UIModel"));
            }
            // When no clip is playing, the model falls back to idle.
            if (!anim.isPlaying)
            {
                ToState(CharStates.e_idle);
            }
            m_asm.OnUpdate(deltaTime);
            base.OnUpdate(deltaTime);
        }

        public override void OnLateUpdate(float deltaTime)
        {
            base.OnLateUpdate(deltaTime);
        }

        public void ToState(CharStates eState)
        {
            // The state is always remembered, even before the model is ready.
            m_stateCache = eState;
            if (isReady)
            {
                m_asm.ToState(eState);
            }
        }


        [NoToLuaAttribute]
        public override string BuildRealAnimName(string animName)
        {
            return m_animComponent.GetRealAnim(animName);
        }

        public override void PlayAnimation(string anim, float fadetime)
        {
            if (!isReady)
                return;

            m_asm.PlayAnimation(anim, fadetime, 1f);
        }

        public void SetAnimGroup(int animGrp)
        {
            int prevAnimGroup = m_asm.WeaponAnimGroup;
            m_asm.WeaponAnimGroup = animGrp;
            // The current state is replayed only when the group actually changed.
            if (prevAnimGroup != animGrp)
            {                
                ToState(m_stateCache);
            }
        }

        public override void reset()
        {
            // Running effects end first, then pending async loads are cancelled so a late load
            // cannot attach to a recycled object.
            StopCurAnimSet(true);
            CancelAllWaitResources();
            UnloadWeapon();
            TakeBackPackOff();
            m_BinderMgr.Reset();
            m_asm.reset();
            RenderEffectSystem.RestoreMaterial(m_renderComponent);
            m_renderComponent.m_renders.Clear();
            if(m_Combiner!=null)
            {
                m_Combiner.reset();
            }
           
            Position = Vector3.zero;
            Rotation = Quaternion.identity;
            m_fxMgr.Release();
           
            m_mountPt.Reset();

            // Unity's implicit bool check also skips an object that was already destroyed. Its
            // name is restored before it goes back to the pool.
            if (m_uiModel)
            {
                m_uiModel.name = _prefabName;
                GameObjectPool.Instance.Recycle(m_uiModel);
            }
            m_uiModel = null;

            if (m_gameObj)
            {
                m_gameObj.name = "UIModel";
                GameObjectPool.Instance.Recycle(m_gameObj);
            }
            m_gameObj = null;

        }

        public void FlushAnimationComponent()
        {
           // Does nothing before the model is ready, since anim is assigned in InitComponent.
           if(isReady)
           {
               anim.cullingType = AnimationCullingType.AlwaysAnimate;
           }
            
        }

    }



}

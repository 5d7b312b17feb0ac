/*
 * Drives an animated character entity: movement, turning, animation states, combined equipment
 * meshes, and an attached weapon and backpack. Requests for state, equipment, weapon and backpack
 * are recorded in fields even before the model exists, and InitComponent replays them once the
 * game object is loaded. OnUpdate binds a weapon or backpack to its mount once its asset reports
 * ready, advances SmoothRotater and MoveAgent, and steps the AnimStateMachine. OnLateUpdate lets
 * the combiner rebuild the model and reports changes to the Lua function
 * RoleManager.OnRole3DReady. reset undoes all of this and returns the game objects to
 * GameObjectPool.
 */
using System.Runtime.InteropServices;
using System;
using UnityEngine;
using LuaInterface;


namespace Game3DAbout
{
    public class C3DCharacter : Entity
    {

		[NoToLua]
		public struct EquipData{
			public int pos; 
			public string rootPath;
			public string postFixName;			
			/// <summary>
			/// Empty record with all fields null or zero. PutOffEquip stores it, and GetEquipData
			/// returns it for an out-of-range position.
			/// </summary>
			public static EquipData zero;
			static EquipData()
			{
				zero.pos = 0;
				zero.postFixName = null;
				zero.rootPath = null;
			}
		}
		//对人物装备的相关数据；已定义得到的方法
		[NoToLua]
		public struct BackpackData
		{
			public string prefabPath;
			public string mount;
		}
		
		[NoToLua]
		public struct WeaponData{
			public string prefabPath;
			public string mount;
			public int animGroup;
		}
		/// <summary>
		/// Last requested state. InitComponent replays it once the model is ready, and SetAnimGroup
		/// replays it when the weapon animation group changes.
		/// </summary>
		protected CharStates m_stateCache;//角色状态控制

		// std stuff
		protected AnimStateMachine m_asm = new AnimStateMachine();
		
		/// <summary>
		/// Created in Init only for players, equip NPCs and combine monsters, so other object types
		/// keep it null. OnLateUpdate and reset check for that.
		/// </summary>
		protected IObjCombiner m_Combiner;
		
		protected C3DWeapon m_mainWeapon;
		/// <summary>
		/// True from the moment HoldWeapon creates the weapon until OnUpdate binds it to its mount.
		/// While it is true the weapon is not bound, so the unbind calls are skipped.
		/// </summary>
		protected bool m_waitingWeapon;
		/// <summary>
		/// Set whenever an attachment is bound or removed or the combiner rebuilds the mesh.
		/// OnLateUpdate clears it and tells Lua with isNew false.
		/// </summary>
		protected bool m_isModelDirty = false;
		
		protected bool m_waitingBackpack;
		protected C3DBackpack m_Backpack;
		
		protected MoveAgent m_moveAgent = new MoveAgent(); //移动  
		public bool isSkill = false;//技能 

		protected SmoothRotater m_smoothRotater = new SmoothRotater();  //平滑转动
		public float angleSpeed = 0;//转动的速度


        internal AnimationComponent m_animComponent = new AnimationComponent();//以提前定义   
		protected AnimStateMachine animPlayer
		{
			get
			{
				return m_asm;
			}
		}
        public bool isMoving
        {
            get
            {
				return m_moveAgent.isMoving;
            }
        }
		public override int key()
		{
			return (int)m_objType;
		}
		/// <summary>
		/// Four slots indexed by equipment position. PutOnEquip and PutOffEquip index the array
		/// directly, so Pos must be 0 to 3 there.
		/// </summary>
		EquipData[] _equipDataList = new EquipData[4];
		WeaponData _weaponData = new WeaponData();
        BackpackData  _backpackData = new BackpackData();
		/// <summary>
		/// The combiner type is chosen by object type: EquipManCombiner for players and equip NPCs,
		/// MonsterCombiner for combine monsters.
		/// </summary>
		public override void Init(long logicID, ObjectType ot)
		{
			base.Init(logicID, ot);
			if ( ot == ObjectType.e_Player || ot == ObjectType.e_EquipNPC )
			{
                m_Combiner = new EquipManCombiner(true);
            }
            else if (ot == ObjectType.e_CombineMonster)
            {
				m_Combiner = new MonsterCombiner();
			}
			isSkill = false;
		}

        //对其状态的控制 
        public CharStandState StandState
        {
            // Any assignment, even of the current value, sends the character back to idle.
            set { m_asm.StandState = value; ToState(CharStates.e_idle); }
            get { return m_asm.StandState; }
        }

        public bool isFighting
        {
            set {
                bool old = m_asm.isFighting;
                m_asm.isFighting = value;
                // Only a real change of the fighting flag restarts idle, so setting the same value
                // twice does not interrupt the animation.
                if( old != value )
                    ToState(CharStates.e_idle);
            } get { return m_asm.isFighting; }
        }

        public void SetBaseSpeed(float walk_speed, float run_speed)
        {
            m_asm.SetBaseSpeed(walk_speed,run_speed);
        }

		public void ToRunning( float speed )
        {
            // The running flag is set before SetSpeed, which also receives it as its second
            // argument.
            m_asm.isRunning = true;
            m_asm.SetSpeed(speed,true);
        }

        public void SetProwlParam( float param )
        {
            m_asm.prowl_RateParam = param;
        }
		public void ToWalk( float speed )
        {
            m_asm.isRunning = false;
            m_asm.SetSpeed(speed,false);
        }

		public void ToState(CharStates eState)
		{
			// The state is always cached, so a request made before loading is replayed by
			// InitComponent.
			m_stateCache = eState;
            if (isReady)
                m_asm.ToState(eState);
		}
        /// <summary>
        /// Unlike the single-argument overload, this one sets the state directly with SetState and
        /// then plays the named animation set. The state is still cached when the model is not
        /// ready.
        /// </summary>
        public void ToState(CharStates eState, string animSet, float fade)
        {
            m_stateCache = eState;
            if (!isReady) return;
            m_asm.SetState(eState);
            PlayStateAnimSet(animSet, fade);
        }

		[NoToLua]
		public override string BuildRealAnimName(string animName)
		{
			return m_animComponent.GetRealAnim(animName);
		}

        /// <summary>
        /// Looks up animSetName in AnimSetMgr's dictionary. Names containing "common" have their
        /// animation mapped through BuildRealAnimName. The matching FX displayer is registered in
        /// m_fxMgr under its id, and that id is returned.
        /// </summary>
        int PlayStateAnimSet(string animSetName, float fade)
        {
            string anim = AnimSetMgr.Instance.anim_name_Dic[animSetName].anim;
            if( animSetName.Contains("common") )
                anim = BuildRealAnimName(anim);

            m_asm.PlayStateAnim(anim,1.0f);
            AnimFXDisplayer displayer = AnimFXDisplayMgr.Instance.GetAnimDisplayer(m_fxMgr);
            displayer.PlayAnimFX(animSetName,false);
            m_fxMgr.m_Dic.Add(displayer.id, displayer);
            return displayer.id;
        }

        /// <summary>
        /// The animation component and state machine are set up first, because the later
        /// SetAnimGroup calls need them. Players and equip NPCs then switch to group 1 and replay
        /// the recorded equipment, weapon and backpack. HoldWeapon can change the group again for
        /// the weapon.
        /// </summary>
        protected override void InitComponent()//typeid  这里有一个 m_objtype 动态变化
        {
            base.InitComponent();
            Animation anim = m_gameObj.GetComponent<Animation>();
            m_animComponent.Init(_prefabPath, _prefixName, anim);
            SetAnimGroup(m_animComponent.m_set.defaultAnimGrp);
            m_asm.Init(_prefixName, anim);

            if (m_objType == ObjectType.e_Player ||
                m_objType == ObjectType.e_EquipNPC)
            {
                m_Combiner.Init(m_gameObj);
                SetAnimGroup(1);
                for (int i = 0; i < _equipDataList.Length; i++)
                {
                    if (_equipDataList[i].postFixName != null && _equipDataList[i].postFixName.Length > 0)
                    {
                        //选择部位 路径 prefab名，可以拼凑看到的数据
                        PutOn(_equipDataList[i].pos,_equipDataList[i].rootPath, _equipDataList[i].postFixName);
                    }
                }


                //武器和背包加载
                if (_weaponData.prefabPath != null)
                {
                        HoldWeapon(_weaponData.prefabPath, _weaponData.mount, _weaponData.animGroup);
                }
                if (_backpackData.prefabPath != null)
                {
                        PutBackPackOn(_backpackData.prefabPath, _backpackData.mount);
                }
            }
            else if (m_objType == ObjectType.e_CombineMonster)
            {
                    m_Combiner.Init(m_gameObj);
            }
            
            // The ready flag is raised only after every recorded part is replayed. After that the
            // cached state plays once, and Lua and the minimap are told the model exists.
            m_isReady = true;
            ToState(m_stateCache);//播放依次动画
            NoticeLuaModelReady(true);
            NoticeMiniMap();
        }




        public override void OnUpdate(float deltaTime)
        {
            if (!isReady) return;//先创建 再通过更新改变实际内容
            // A weapon created by HoldWeapon is bound only once its own asset is ready, at zero
            // offset, identity rotation and scale 1.
            if ( m_waitingWeapon && m_mainWeapon.isReady )
            {
                 m_BinderMgr.Bind(_weaponData.mount,m_mainWeapon,Vector3.zero,Quaternion.identity,1.0f);
                 m_waitingWeapon = false;
                 m_isModelDirty = true;
            }
			
			if( m_waitingBackpack && m_Backpack.isReady)
			{	
				 m_BinderMgr.Bind(_backpackData.mount,m_Backpack, Vector3.zero, Quaternion.identity, 1.0f);
                 m_waitingBackpack = false;
                 m_isModelDirty = true;
			}
            if (m_smoothRotater.isRotating)
                Rotation = m_smoothRotater.OnUpdate(Rotation, deltaTime);

            if (m_moveAgent.isMoving)
            {
                Position = m_moveAgent.OnUpdate(Position, deltaTime);
                // This branch runs only on the frame the move finishes after StopMoveTo. The
                // character snaps to the stored facing and returns to idle. During a skill, idle
                // is set on the state machine with SetState, and m_stateCache is left as it was.
                if (!m_moveAgent.isMoving && stopAnim_when_reach )
                {
                    TurnTo(stopFace_dir, true);
                    stopAnim_when_reach = false;
                    if ( isSkill )
                        m_asm.SetState(CharStates.e_idle);
                    else
                        ToState(CharStates.e_idle);
                }
            }

            // The state machine advances after position and rotation are updated for this frame.
            m_asm.OnUpdate(deltaTime);	//状态动画，播放的状态，这里可以实现很多，个性化的需求							

            base.OnUpdate(deltaTime);
        }

        /// <summary>
        /// InitComponent reports a new model with isNew true. This method reports later changes
        /// with false, and at most once per frame however many changes occurred.
        /// </summary>
        public override void OnLateUpdate(float deltaTime){

            base.OnLateUpdate(deltaTime);
            if (isReady)
            {
            	//组合器 
                if ( m_Combiner != null && m_Combiner.OnLateUpdate() )
                {

                    //清空处理渲染列表
                    flushRenders();


                    m_isModelDirty = true;
                }
            }

            if (m_isModelDirty)
            {
                m_isModelDirty = false;
                NoticeLuaModelReady(false);
            }
        }
        public override void PlayAnimation( string anim , float fadetime )
        {
            if (!isReady) return;
            m_asm.PlayAnimation(anim, fadetime, 1.0f);

        }
        public override void StopAnimation(string anim)
        {
            if (!isReady) return;
            m_asm.StopAnim(anim, 0.0f);
        }

        
		/// <summary>
		/// destAngleY records the target angle in both modes, even while a smooth turn is still in
		/// progress.
		/// </summary>
		public void TurnTo(float angle, bool immediate)
		{
            if (immediate)
            {
                Rotation = m_smoothRotater.TurnToImmediate(angle);
            }
            else
            {
                m_smoothRotater.TurnTo( angle, angleSpeed );
            }
            destAngleY = angle;
		}
		public void LookAt(Vector3 pos, bool immediate = false)
		{
            Vector3 dir = pos - Position; //计算差距
            // Targets closer than the threshold are ignored, so a near-zero vector is never
            // normalized. The squared length is compared, so dir (3,0,4) gives 25.
            if (dir.sqrMagnitude < CharacterConst.MOVE_STOP_DISTANCE)
                return;

            dir.Normalize();
            if (immediate)
            {
                Rotation = m_smoothRotater.LookAtImmediate(dir);
            }
            else
            {
                m_smoothRotater.LookAt(dir, angleSpeed);

                Quaternion rotation = SmoothRotater.calcQuaternion(dir);

                // destAngleY is updated here only in the smooth branch; the immediate branch
                // leaves it unchanged.
                destAngleY = rotation.eulerAngles.y;
            }
		}
		/// <summary>
		/// Moving is cached even before the model is ready. The speed is applied using the state
		/// machine's current running flag.
		/// </summary>
		public void MoveTo( Vector3 pos, float speed )
		{
			m_moveAgent.MoveTo( pos, speed );
			m_stateCache = CharStates.e_moving;

            if (isReady)
            {
                m_asm.SetSpeed( speed,m_asm.isRunning );
                m_asm.ToState(CharStates.e_moving);
            }
		}

		/**带移动时间移动
		 * 
		 */ 
		public void MoveTo( Vector3 dest, float time, bool faceTo )
		{
			// A zero time is replaced by 0.0001 so the division cannot fail. A distance of 5 over
			// time 2 gives speed 2.5. This overload does not change the animation state or
			// m_stateCache.
			time = time == 0 ? 0.0001f : time;
			float speed = Vector3.Distance(dest, Position) / time;
			m_moveAgent.MoveTo( dest, speed );
			if( faceTo )
			    LookAt(dest, true);
		}


        //向某个方向偏移距离move
        public void Move(Vector3 from, int angle, float speed)
        {
            // The offset distance is speed * 3 * REPORT_MOVE_DELTA, so speed 2 moves 6 ×
            // REPORT_MOVE_DELTA along angle from the point given.
            Vector3 dest = CGame3DUtility.GetDestPos(from, angle, speed * 3 * CharacterConst.REPORT_MOVE_DELTA);//3D,距离/时间
			LookAt( dest, false );
			MoveTo(dest, speed);
        }
		
		
		public void StopMoving()
		{
			m_moveAgent.Stop();
            if (isReady)
            {
                ToState(CharStates.e_idle);
            }
		}

        /// <summary>
        /// Facing applied by TurnTo when a StopMoveTo move arrives. StopMoveTo passes an int,
        /// stored here as a float.
        /// </summary>
        float stopFace_dir;
        bool stopAnim_when_reach = false;

        /// <summary>
        /// MoveTo runs first, then a smooth LookAt toward dest. The arrival flag is set last and is
        /// checked in OnUpdate.
        /// </summary>
        public void StopMoveTo(Vector3 dest, float speed , int face_dir )
        {
            MoveTo(dest, speed);
            LookAt( dest, false );
            stopFace_dir = face_dir;
            stopAnim_when_reach = true;
        }

        private void PutOn(int pos, string rootPath,string prefabPostFixName)
        {
            // Builds rootPath/prefix_postfix; for example "equip", "man" and "head" give
            // "equip/man_head".
            string prefab = string.Format("{0}/{1}_{2}", rootPath, _prefixName, prefabPostFixName);
            m_Combiner.PartOn(pos, prefab);
        }
        public void PutOnEquip( int Pos ,string rootPath,string prefabPostFixName )
        {
         
			EquipData ed = new EquipData();
			ed.pos = Pos;
			ed.rootPath = rootPath;
			ed.postFixName = prefabPostFixName;
			// The slot is recorded even before the model exists, so InitComponent can put it on
			// later.
			_equipDataList[Pos] = ed;
            if (m_gameObj == null)
                return;

            PutOn( Pos, rootPath, prefabPostFixName );
        }
        /// <summary>
        /// The empty record is stored first. PartOff is called with false, so no limbs are created,
        /// unlike DropPart's option.
        /// </summary>
        public void PutOffEquip( int Pos )
        {
			_equipDataList[Pos] = EquipData.zero;
            
            if (m_gameObj != null)
                m_Combiner.PartOff( Pos, false );
        }


		[NoToLua]
		public EquipData GetEquipData( int pos )
		{
			if( pos < 0 || pos >= _equipDataList.Length )
				return EquipData.zero;
			else
				return _equipDataList[pos];
		}

        /// <summary>
        /// Unlike PutOffEquip, this leaves the slot record in _equipDataList unchanged.
        /// </summary>
        public void DropPart(int Pos, bool bCreateLimbs)
        {
            m_Combiner.PartOff(Pos, bCreateLimbs);
        }

        public bool HasPart(int mask) 
        {
            return m_Combiner.HasPart(mask);
        }

        /// <summary>
        /// Asking for the weapon already held does nothing. Otherwise the request is recorded, and
        /// without a model nothing more happens. An old weapon is unbound only if it was already
        /// bound, then destroyed. The new one waits for OnUpdate to bind it, and ignore keeps the
        /// current animation group.
        /// </summary>
        public void HoldWeapon(string prefabPath, string mount, int animGroup ,bool ignore = false)
        {
            if (m_mainWeapon != null && m_mainWeapon._prefabPath == prefabPath)
                return;
			
			_weaponData.prefabPath = prefabPath;
			_weaponData.mount = mount;
			_weaponData.animGroup = animGroup;
			
			if (m_gameObj == null)
				return;
			
            if ( m_mainWeapon != null )
            {
                if (!m_waitingWeapon)
                    m_BinderMgr.UnBind(m_mainWeapon);

                C3DObjectManager.Instance.DestoryObj(m_mainWeapon);
            }
            m_mainWeapon = C3DObjectManager.Instance.CreateWeapon( prefabPath );
            m_waitingWeapon = true;
            if( !ignore )
                SetAnimGroup( animGroup );
        }

        /// <summary>
        /// After a real unload the animation group goes back to 1 and the model is marked dirty so
        /// Lua is told.
        /// </summary>
        public void UnloadWeapon()
        {
            // A weapon asked for before the model loaded is only recorded; the record is dropped.
            if (m_mainWeapon == null)
            {
                _weaponData.prefabPath = null;
                _weaponData.mount = null;
                return;
            }

            if (!m_waitingWeapon)
                m_BinderMgr.UnBind(m_mainWeapon);

            SetAnimGroup(1);
            C3DObjectManager.Instance.DestoryObj(m_mainWeapon);
            m_waitingWeapon = false;
            m_mainWeapon = null;
            m_isModelDirty = true;
			
			_weaponData.prefabPath = null;
			_weaponData.mount = null;
        }

        /// <summary>
        /// Follows the same steps as HoldWeapon, with no animation group.
        /// </summary>
        public void PutBackPackOn(string prefabPath,string mount)
        {			
			if( m_Backpack != null && m_Backpack._prefabPath == prefabPath )
				return;
			
			_backpackData.prefabPath = prefabPath;
			_backpackData.mount = mount;
			
			if (m_gameObj == null)
				return;

			if( m_Backpack != null )
			{
				if(!m_waitingBackpack)
					m_BinderMgr.UnBind(m_Backpack);				
				C3DObjectManager.Instance.DestoryObj(m_Backpack);
			}			
			m_Backpack = C3DObjectManager.Instance.CreateBackpack(prefabPath);
            m_waitingBackpack = true;
        }

        public void TakeBackPackOff()
        {
			if( m_Backpack == null )
			{
				_backpackData.prefabPath = null;
				_backpackData.mount = null;
				return;
			}
			
			if(!m_waitingBackpack)
				m_BinderMgr.UnBind(m_Backpack);
			
            C3DObjectManager.Instance.DestoryObj(m_Backpack);
            m_waitingBackpack = false;
            m_Backpack = null;
            m_isModelDirty = true;
			
			_backpackData.prefabPath = null;
			_backpackData.mount = null;
        }


        [NoToLua]
        public WeaponData GetWeaponData()
        {
            return _weaponData;
        }
		[NoToLua]
		public BackpackData GetBackpackData()
		{
			return _backpackData;
		}
        /// <summary>
        /// The cached state is replayed only when the model is ready and the group actually
        /// changes; for example, going from group 1 to 3 replays it.
        /// </summary>
        public void SetAnimGroup(int animGrp)
        {
            int oldGrp = m_asm.WeaponAnimGroup;
            m_asm.WeaponAnimGroup = animGrp;
            if (isReady && animGrp != oldGrp )
            {
                m_asm.ToState( m_stateCache );
            }
        }
        public int GetAnimGroup()
        {
            return m_asm.WeaponAnimGroup;
        }

        /// <summary>
        /// The weapon and backpack are removed while the binder still holds them, before
        /// m_BinderMgr.Reset. The combiner is dropped, so Init must run again to make a new one.
        /// </summary>
        public override void reset()
        {
            m_stateCache = CharStates.e_idle;
            StopCurAnimSet(true);
            CancelAllWaitResources();
            UnloadWeapon();
            TakeBackPackOff();
            m_asm.reset();
            m_BinderMgr.Reset();
            m_moveAgent.Stop();
            m_smoothRotater.Stop();

            Array.Clear(_equipDataList, 0, _equipDataList.Length);
            Position = Vector3.zero;
            Rotation = Quaternion.identity;

            m_fxMgr.Release();
            m_mountPt.Reset();
			RenderEffectSystem.RestoreMaterial(m_renderComponent);
			m_renderComponent.m_renders.Clear();

            if (m_Combiner != null)
                m_Combiner.reset();
            m_Combiner = null;

            {
                if (m_gameObj)
                {
                    // The child named "bubble" is detached and recycled on its own, so it is not
                    // pooled together with the model. The model gets its prefab name back before
                    // going to the pool.
                    Transform bubble = m_gameObj.transform.Find("bubble");
                    if (bubble != null)
                    {
                        bubble.SetParent(null);
                        GameObjectPool.Instance.Recycle(bubble.gameObject);
                    }
                    m_gameObj.name = _prefabName;
                    GameObjectPool.Instance.Recycle(m_gameObj);
                }
                m_gameObj = null;

                if (m_miniMapIcon)
                {
                    GameObjectPool.Instance.Recycle(m_miniMapIcon);
                }
                m_miniMapIcon = null;
            }

        }

		/// <summary>
		/// The Lua function is looked up on every call and disposed right after the call. If the
		/// lookup returns null, nothing happens.
		/// </summary>
		void NoticeLuaModelReady(bool isNew)
		{
			LuaInterface.LuaFunction func = LuaClient.Instance.Lua.GetFunction("RoleManager.OnRole3DReady", true);
			if (func != null)
			{
				func.Call<C3DCharacter,bool>(this,isNew);
				func.Dispose();
				func = null;
			}
		}
        
    }

}//namespace

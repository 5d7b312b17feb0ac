/*
 * Plays visual effects by ID. PlayGfx takes a GfxPlayer from a pool or builds a new one, gives it
 * a fresh ID and starts its load. It tracks the player both in a dictionary for lookup by ID and
 * in a list for per-frame updates. GameEngine.EndLateTick calls OnLateUpdate each frame; a player
 * counts down its life and switches to a fade-out window on Stop. Once that window is spent, the
 * player resets itself and returns true, and the manager drops it from both collections and
 * recycles it. StopGfx and OnDisplayerStop only start the fade-out and never remove the player
 * themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using LuaInterface;

namespace Game3DAbout
{
	public class GfxManager  
	{
		static GfxManager _instance = null;        
		public static GfxManager Instance
		{
			get
			{
				if(_instance == null)
				{
					_instance = new GfxManager();
				}
                return _instance;
			}
		}

        /// <summary>
        /// Source of the IDs that PlayGfx returns and StopGfx takes; they must be unique among live
        /// players because m_dicQuery.Add throws on a duplicate key.
        /// </summary>
        IDAllocer_Int32 m_IDAllocer = new IDAllocer_Int32(1);
        StackObjPool s_pool = new StackObjPool(50);

        Dictionary<int, GfxPlayer> m_dicQuery = new Dictionary<int, GfxPlayer>();

        List<GfxPlayer> m_updateList = new List<GfxPlayer>();

        GfxManager() 
        {
        }

        public int PlayGfx(string path, Transform bindTo, Vector3 offset, Vector3 euler, float scale, float length, bool isFollow)
        {
            // A null result, or an object that is not a GfxPlayer, falls through to a new
            // instance.
            GfxPlayer gfxPlayer = s_pool.alloc() as GfxPlayer;
            if (gfxPlayer == null)
            {
                gfxPlayer = new GfxPlayer();
            }

            gfxPlayer.id = m_IDAllocer.AllocID();
            gfxPlayer.Init(path, bindTo, offset, euler, scale, length, isFollow);

            m_dicQuery.Add(gfxPlayer.id, gfxPlayer);
            m_updateList.Add(gfxPlayer);

            return gfxPlayer.id;
        }

        /// <summary>
        /// stop gfx without call backfunc
        /// </summary>
        public void StopGfx(int id)
        {
            GfxPlayer gfxPlayer = null;
            if (m_dicQuery.TryGetValue(id, out gfxPlayer))
            {
                gfxPlayer.Stop();
            }
        }
            
        [NoToLuaAttribute]
        public void OnDisplayerStop(int gfxID)
        {
            GfxPlayer gfxPlayer = null;
            if (m_dicQuery.TryGetValue(gfxID, out gfxPlayer))
            {
                gfxPlayer.OnDisplayerStop();
            }
        }

        [NoToLuaAttribute]
        public void OnLateUpdate(float deltaTime)
        {
            // Walks backward so that RemoveAt(i) only shifts entries already visited.
            for (int i = m_updateList.Count - 1; i >= 0; i--)
            {
                GfxPlayer gfxPlayer = m_updateList[i];
                // True only after the fade-out window has run out and the player has already reset
                // itself, so here it is removed and pooled.
                if (gfxPlayer.OnLateUpdate(deltaTime))
                {
                    m_updateList.RemoveAt(i);
                    m_dicQuery.Remove(gfxPlayer.id);
                    s_pool.recycle(gfxPlayer);
                }
            }
        }

        [NoToLuaAttribute]
        public void ClearAll()
        {
            for (int i = m_updateList.Count - 1; i >= 0; i--)
            {
                GfxPlayer gfxPlayer = m_updateList[i];
                // Releases the effect object before the player is pooled, whether or not the
                // effect had finished.
                gfxPlayer.destory();

                m_updateList.RemoveAt(i);
                m_dicQuery.Remove(gfxPlayer.id);
                s_pool.recycle(gfxPlayer);
            }
        }
	};

    /// <summary>
    /// One effect instance: it loads its object, applies scale and placement, counts down its life
    /// and fades out; reset returns it to an empty state so GfxManager can pool it.
    /// </summary>
    public class GfxPlayer : IAsyncObject, INoKeyPoolObj
    {
        GameObject m_obj;
        Transform m_bindRoot;
        Vector3 m_offset = Vector3.zero;
        Vector3 m_rotateEuler = Vector3.zero;
        float m_scale = 1.0f;

        /// <summary>
        /// Seconds of life left before Stop; counts down from length.
        /// </summary>
        float m_surviveTime;
        float m_length;
        /// <summary>
        /// Seconds left in the fade-out window; once this reaches zero or below, the player is
        /// destroyed.
        /// </summary>
        float m_limitLife;

        bool m_isFadingOut;
        bool m_bInfinite;
        bool m_isFollow;
        /// <summary>
        /// Set when particle sizes were multiplied, so reset knows to divide them back.
        /// </summary>
        bool m_bScaled;

        ParticleSystem[] m_particles;

        public int  id;

        public GfxPlayer()
        {
        }

        public void Init(string path, Transform bindTo, Vector3 offset, Vector3 euler, float scale, float length, bool isFollow)
        {
            m_bindRoot = bindTo;
            m_offset = offset;
            m_rotateEuler = euler;
            m_length = length;
            m_surviveTime = length;
            // A length of zero or less never expires on its own and ends only through Stop.
            m_bInfinite = m_surviveTime <= 0f; 
            m_isFollow = isFollow;
            // Clamps to 0.0001 so the divisions in reset never divide by zero; a scale of 0 or -2
            // becomes 0.0001.
            m_scale = Mathf.Max(scale, 0.0001f);
            

            // Takes an instance straight from the pool when the path is already loaded; otherwise
            // a null result starts a low-priority async load queued on the shared
            // AsyncObjectQueue, and the overrides below handle the loaded or failed result.
            m_obj = GameObjectPool.Instance.Instantiate(path);
            if (m_obj != null)
            {
                m_isReady = true;
                BindTo();
            }
            else
            {
                AsyncLoadInfo info = ResourcesManager.Instance.AsyncLoadGameObject(path, LoadPriority.eLow);
                WaitforResource(Singleton<AsyncObjectQueue>.instance, info);
            }
        }

        protected override void updateForItem(AsyncLoadInfo loadInfo)
        {
            m_obj = GameObjectPool.Instance.Instantiate(loadInfo.asset as GameObject);
            m_isReady = true;
            BindTo();

            // The loader is handed back only after its asset has been instantiated.
            ResourcesManager.Instance.RecycleLoader(loadInfo);
        }

        protected override void updateForBadResource(AsyncLoadInfo loadInfo)
        {
            Debug.LogError(string.Format("entity {0} created failed !", loadInfo.m_path));
            
            ResourcesManager.Instance.RecycleLoader(loadInfo);
            destory();
        }

        public bool OnLateUpdate(float deltaTime)
        {
            // Fade-out takes priority: once Stop has run, the survive time no longer counts down.
            if (m_isFadingOut)
            {
                m_limitLife -= deltaTime;
                if (m_limitLife <= 0)
                {
                    destory();
                    return true;
                }
            }
            else if(m_bInfinite == false)
            {
                m_surviveTime -= deltaTime;
                if (m_surviveTime <= 0f)
                {
                    // Starts the fade-out but returns false, so removal waits for a later frame.
                    // Here m_surviveTime is zero or below, so Stop sets m_limitLife to at most
                    // zero and the next update destroys the player; for example, a 5 s effect
                    // whose survive time reaches -0.01 gets a window of -0.01.
                    Stop();
                    return false;
                }
            }

            // Follows the bind root again only when the object is loaded, following was requested
            // and the root Transform still exists (Unity's bool conversion is false for a
            // destroyed object).
            if (m_bindRoot && isReady && m_isFollow)
            {
                RefreshBind();
            }

            return false;
        }

        void BindTo()
        {
            // At a scale other than 1, each child particle system's start size is multiplied too;
            // scale 2 turns a start size of 0.5 into 1.0.
            if (m_scale != 1f)
            {
                m_particles = m_obj.GetComponentsInChildren<ParticleSystem>();
                
                for (int i = 0; i < m_particles.Length; ++i )
                {
                    m_particles[i].startSize *= m_scale;
                }

                m_bScaled = true;
            }

            m_obj.transform.localScale *= m_scale;
            
            // Without a bind root, the offset is taken as a world position and the euler angles as
            // a world rotation.
            if (m_bindRoot != null)
            {
                RefreshBind();
            }
            else
            {
                m_obj.transform.position = m_offset;
                m_obj.transform.rotation = Quaternion.Euler(m_rotateEuler);
            }            
        }

        void RefreshBind()
        {
            m_obj.transform.position = m_bindRoot.position;
            m_obj.transform.rotation = m_bindRoot.rotation;
            // Translate and Rotate default to local space, so the offset and angles are applied
            // relative to the bind root's orientation.
            m_obj.transform.Translate(m_offset);
            m_obj.transform.Rotate(m_rotateEuler);
        }

        const float GFX_FADE_FPS = 20f;
        public void Stop()
        {
            // Particle emission is stopped only when the frame rate is above 20; the fade-out
            // window starts either way.
            if (m_obj && CFps.FPS > GFX_FADE_FPS)
            {
                fadeout(m_obj.transform);
            }
            m_isFadingOut = true;
            // The window is 20% of the full length, capped by the remaining life. A length of 5
            // with 3 s left gives 1 s. An infinite effect with length 0 gives 0 and is destroyed
            // on the next update.
            m_limitLife = Mathf.Min(0.2f * m_length, m_surviveTime);

        }
        
        public void OnDisplayerStop()
        {
            // Only bound effects react to their displayer stopping; effects placed in the world
            // keep running.
            if (m_bindRoot != null)
            {
                Stop();
            }
        }

        //Fadeout all particles in hierarchy
        void fadeout(Transform t)
        {
            // Reuses the particle list that BindTo already gathered when it applied scaling.
            if (m_particles == null)
            {
                m_particles = t.GetComponentsInChildren<ParticleSystem>();
            }

            for(int i = 0; i < m_particles.Length; ++i)
            {
                m_particles[i].Stop();
            }
        }

        public void reset()
        {
            CancelAllWaitResources();

            if (m_obj)
            {
                // Undoes the scaling before pooling the object, so the next user gets the original
                // sizes; a start size of 1.0 divided by 2 returns to 0.5.
                if (m_bScaled == true)
                {
                    for (int i = 0; i < m_particles.Length; ++i)
                    {
                        m_particles[i].startSize /= m_scale;
                    }

                    m_obj.transform.localScale /= m_scale;   
                }

                GameObjectPool.Instance.Recycle(m_obj);
            }

            m_bScaled = false;
            m_particles = null;
            m_obj = null;
            
            m_bindRoot = null;
            m_offset = Vector3.zero;
            m_rotateEuler = Vector3.zero;
            m_scale = 1.0f;

            m_surviveTime = 0f;

            m_isFadingOut = false;
            m_limitLife = 0f;

            m_bInfinite = false;
            m_isFollow = false;
        }

        public void destory()
        {
            reset();
        }
    }
}

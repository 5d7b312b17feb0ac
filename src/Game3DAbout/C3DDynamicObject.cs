/*
 * Entity for models driven by a plain Unity Animation component, with no state machine or
 * equipment. It becomes ready as soon as InitComponent finds the Animation and notifies the
 * minimap. SetGameObject replaces the model with an existing game object, recycling the old one to
 * GameObjectPool and taking its position, rotation and prefix name from the new object.
 */
using UnityEngine;

namespace Game3DAbout
{
    public class C3DDynamicObject : Entity
    {
        Animation m_animPlayer = null;


        protected override void InitComponent()
        {
            base.InitComponent();

            m_animPlayer = m_gameObj.GetComponent<Animation>();
            m_isReady = true;

            NoticeMiniMap();
        }

        public override void PlayAnimation(string anim, float fadetime)
        {
            if (m_animPlayer != null)
                m_animPlayer.CrossFade(anim, fadetime);
        }

        public override void OnUpdate( float deltaTime )
        {
            if (!isReady) return;
        }

        public override int key()
        {
            return (int)(m_objType);
        }

        public override void StopAnimation( string anim )
        {
            if (m_animPlayer != null)
                m_animPlayer.Stop(anim);
        }




        /// <summary>
        /// The old object gets its prefab name back before recycling. The ready flag stays false
        /// until InitComponent has run on the new object.
        /// </summary>
        public void SetGameObject(GameObject go)
        {//怪物中从模型池加载 但是要把原本模型名字施放了
            m_isReady = false;
            if (m_gameObj != null)
            {
                m_gameObj.name = _prefabName;
                GameObjectPool.Instance.Recycle(m_gameObj);
            }
            m_gameObj = go;

            Position = m_gameObj.transform.position;
            Rotation = m_gameObj.transform.rotation;

            _prefixName = ECUnityHelper.SplitFileName(m_gameObj.name, true);
            InitComponent();
            m_isReady = true;
        }

        /// <summary>
        /// After the base reset, the object plays the idle1 animation, mapped through
        /// BuildRealAnimName, with no fade.
        /// </summary>
        public override void reset()
        {
            base.reset();
            string anim = BuildRealAnimName("idle1");
            PlayAnimation(anim, 0);
        }
    }
}

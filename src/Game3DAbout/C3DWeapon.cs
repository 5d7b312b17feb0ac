/*
 * Weapon entity keyed by its object type; it ignores animation requests and is ready once its
 * components initialise.
 */
using UnityEngine;
namespace Game3DAbout
{
	public class C3DWeapon : Entity
	{
		public override int key()
		{
			return (int)this.m_objType;
		}

		public override void PlayAnimation(string anim, float fadetime)
		{
			
		}

		protected override void InitComponent ()
		{
			base.InitComponent ();
			this.m_isReady = true;
		}
	}
}

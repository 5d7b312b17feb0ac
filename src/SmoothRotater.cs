/*
 * Turns an orientation toward a yaw-only target a step at a time. LookAt or TurnTo sets the
 * target, and the caller passes its current rotation into OnUpdate and applies the result until
 * isRotating turns false.
 */
using UnityEngine;

public class SmoothRotater
{
		private bool m_isRotating;
		private float m_angleSpeed;
		private Quaternion m_turnTo = Quaternion.identity;
		
		public bool isRotating{
				get{
					return m_isRotating;
				}
		}
	
		public void LookAt(Vector3 dir,float speed)
		{
			m_turnTo = calcQuaternion (dir);
			m_isRotating = true;
			m_angleSpeed = speed;
		}
	
	public Quaternion LookAtImmediate(Vector3 dir)
	{
		m_isRotating = false;
		return calcQuaternion (dir);
	}
			
		public void TurnTo(Quaternion to,float speed)
		{
			m_turnTo = to;
			m_isRotating = true;
			m_angleSpeed = speed;
		}
	
		public void TurnTo(float angleY,float speed)
		{
			m_turnTo = Quaternion.Euler (0,angleY,0);
			m_isRotating = true;
			m_angleSpeed = speed;
		}
		public Quaternion TurnToImmediate(float angleY)
		{
			m_isRotating = false;
			return Quaternion.Euler (0,angleY,0);
		}
		
		public Quaternion OnUpdate(Quaternion ori,float deltaTime)
		{
		    if(!m_isRotating)
				return ori;
		
			// Each frame covers a fixed share of the remaining turn, capped at 1: speed 5 at
			// deltaTime 0.02 gives a share of 0.1.
			Quaternion to = Quaternion.Slerp (ori, m_turnTo,Mathf.Min(1, m_angleSpeed * deltaTime));
														
			// Compares Y angles the short way round, so 359 against 1 degree gives 2.
			float diff = Mathf.Abs(Mathf.DeltaAngle(ori.eulerAngles.y, m_turnTo.eulerAngles.y));
			if (diff <= 1.0f)
			{
				to = m_turnTo;
				m_isRotating = false;
			}
			return to;			
		}
		
		public void Stop()
		{
			m_isRotating = false;
		}
	
	/// <summary>
	/// Pitch and roll are dropped, so a direction pointing up and forward yields a plain heading.
	/// </summary>
	public static Quaternion calcQuaternion(Vector3 dir)
	{
		Quaternion orientationQuat = Quaternion.LookRotation(dir);
		Vector3 euler = orientationQuat.eulerAngles;
        euler.x = 0;
        euler.z = 0;

        return Quaternion.Euler(euler);
	}
}

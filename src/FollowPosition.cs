/*
 * While target is active in the hierarchy, this object is placed at the target's world position
 * plus offset every frame.
 */
using UnityEngine;

public class FollowPosition : MonoBehaviour {
	public Transform target;
	public Vector3 scale = Vector3.one;
	public Vector3 offset = Vector3.zero;

	void Update ()
	{
        if (target != null && target.transform.gameObject.activeInHierarchy)
        {
            transform.position = target.position + offset;
        }

	}
}

/*
 * Its Awake and Start are empty, and nothing reads its private fields.
 */
using UnityEngine;

public class WorldMapMove : MonoBehaviour {
	private Vector3 _min;
	private Vector3 _max;
	bool startFlag = false;
	Vector2 first = Vector2.zero;
	Vector2 second = Vector2.zero;
	private Vector3 vecPos = Vector3.zero;
	
	void Awake()
	{
		
	}
	
	public void Start()
	{
	}
	
}

using UnityEngine;

public class CloudMove : MonoBehaviour {
	float pos = 0.0f;
	public float speed = 0.05f;
	public float bounds = 6.0f;
	private int factor = 1;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		// Reverses once pos passes ±bounds, so with defaults z swings between about -6 and 6.
		if (pos > bounds) {
			factor = -1;
		} else if (pos < -bounds) {
			factor = 1;
		}
		pos += Time.deltaTime * speed * factor;
		transform.localPosition = new Vector3(0.0f, 0.0f,pos);
	}
}

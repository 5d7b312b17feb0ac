using UnityEngine;

public class nameText : MonoBehaviour {
	//设置人物头上的名经字
	Transform targets = null;

	// Use this for initialization
	void Start () {
		Update();
	}
	void Update () {
		// Copies the camera's rotation so the name lies parallel to the screen.
		transform.rotation = Camera.main.transform.rotation;
	}
}

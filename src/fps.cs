/*
 * Shows a frames-per-second readout in the corner. Update measures the rate and OnGUI draws it in
 * a color chosen by its value.
 */
using UnityEngine;

public class fps : MonoBehaviour {
 
	//上次更新帧率的时间;  
	private float m_LastUpdateShowTime = 0f;
	//更新帧率的时间间隔; 
	private float m_UpdateShowDeltaTime = 0.01f;
	//帧数;  
	private int m_FrameUpdate = 0;
	//帧率;  
	private float m_FPS = 0; 

	void Awake() {
		// Caps the frame rate at 100, so the readout cannot exceed about 100.
		Application.targetFrameRate = 100;
	}

	void Start () {
		m_LastUpdateShowTime = Time.realtimeSinceStartup;
	}
	
	void Update () {
		++m_FrameUpdate;

		// The 0.01 s interval is shorter than most frames, so this usually recomputes every frame;
		// one 0.0167 s frame gives 1 / 0.0167 ≈ 60.
		if (Time.realtimeSinceStartup - m_LastUpdateShowTime >= m_UpdateShowDeltaTime) {
			m_FPS = m_FrameUpdate / (Time.realtimeSinceStartup - m_LastUpdateShowTime);
			m_FrameUpdate = 0;
			m_LastUpdateShowTime = Time.realtimeSinceStartup;
		}
	}

	void OnGUI() {
		GUI.skin.label.fontSize = 22;
		int w = Screen.width / 10, h = Screen.height / 10;
		// 30 or more is white, 20 to 30 yellow, and below 20 red.
		if (m_FPS >= 30) {
			GUI.skin.label.normal.textColor = Color.white;
		} else if (m_FPS >= 20) {
			GUI.skin.label.normal.textColor = Color.yellow;
		} else {
			GUI.skin.label.normal.textColor = Color.red;
		}
		// Placed at 5% of the screen size, e.g. (96, 54) on 1920x1080.
		GUI.Label (new Rect (w * 0.5f, h * 0.5f, 150, 100), "FPS: " + m_FPS.ToString ("f2"));
	}
}

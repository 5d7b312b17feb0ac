using UnityEngine;
using System.Collections;


public class UI_damage : MonoBehaviour {
	LRUcache pool;
	ArrayList fellow;
	public int pool_size;

	void Awake () {
		pool_size = 32;
		fellow = new ArrayList();
		for (int i = 0; i < pool_size; i++) {
			// Every clone copies the same template child, which stays in place and is never given
			// to the pool.
			GameObject target = transform.Find("Damage/damage").gameObject;
			GameObject cloned_ = GameObject.Instantiate(target);
			cloned_.name = "damage"+i.ToString();
			cloned_.SetActive(false);
			// Parented beside the template so clones render under the same UI parent.
			cloned_.transform.parent = target.transform.parent;
			cloned_.transform.localPosition = new Vector3(0, 0, 0);
			fellow.Add(cloned_.transform);
		}
		pool = new LRUcache(fellow, pool_size);
	}
	 
	void Update () {
		// Skips the per-frame scan while no label is showing.
		if (pool != null && pool.Used > 0) {
			pool.update();
		}
	}

	Vector3 Screen2World(Vector3 pos) {
		Vector3 wPos = UICamera.currentCamera.ScreenToWorldPoint(pos);
		return wPos;
	}

	public void HurtEvent(int hurt, Vector3 pos1, Vector3 scaleStart, Vector3 scaleEnd, Color color, float time) {
		int _hurt = hurt;
		Vector3 pos = pos1;
		Vector3 _pos = Camera.main.WorldToScreenPoint(pos);

		// Hits that project outside the screen are dropped without taking a label from the pool.
		if (_pos.x < 0.0f || _pos.y < 0.0f || _pos.x > Screen.width || _pos.y > Screen.height) {
			return;
		}
		// Converts to the UI camera's world space, where the labels live.
		Vector3 wPos = Screen2World(_pos);
		PlayerHurtNum(_hurt, wPos, scaleStart, scaleEnd, color,time);
	}
	public void textEvent(string text, Vector3 pos1, Vector3 scaleStart, Vector3 scaleEnd, Color color, int typ, float time) {
		Vector3 pos = pos1;
		Vector3 _pos = Camera.main.WorldToScreenPoint(pos);
		if (_pos.x < 0.0f || _pos.y < 0.0f || _pos.x > Screen.width || _pos.y > Screen.height) {
			return;
		}
		Vector3 wPos = Screen2World(_pos);
		PlayerText(text, wPos, scaleStart, scaleEnd, color, typ, time);
	}
	

	void PlayerHurtNum(int num, Vector3 wPos, Vector3 scaleStart, Vector3 scaleEnd, Color color, float time) {
		pool.insert(wPos, scaleStart, scaleEnd, num, color, time);
	}

	void PlayerText(string text, Vector3 wPos, Vector3 scaleStart, Vector3 scaleEnd, Color color, int typ, float time) {
		pool.insert(wPos, scaleStart, scaleEnd, text, color, typ, time);
	}
}

/*
 * Shows floating damage numbers and text over world positions. Awake clones the "Damage/damage"
 * label 32 times into a hidden pool, a LRUcache. HurtEvent and textEvent project the world point
 * through Camera.main, drop it if it falls off-screen, convert it to a UI-camera world point and
 * insert it into the pool. Update ticks the pool only while some label is active.
 */
using UnityEngine;
using System.Collections;


public class UI_damage : MonoBehaviour {
	LRUcache pool;
	ArrayList labels;
	public int pool_size;

	void Awake () {
		// Set here, so any value given in the inspector is replaced by 32.
		pool_size = 32;
		labels = new ArrayList();
		for (int i = 0; i < pool_size; i++) {
			GameObject target = transform.Find("Damage/damage").gameObject;
			GameObject clone = GameObject.Instantiate(target);
			clone.name = "damage"+i.ToString();
			clone.SetActive(false);
			// Clones share the template's parent, so they sit in the same UI hierarchy as the
			// original label.
			clone.transform.parent = target.transform.parent;
			clone.transform.localPosition = new Vector3(0, 0, 0);
			labels.Add(clone.transform);
		}
		pool = new LRUcache(labels, pool_size);
	}
	 
	void Update () {
		if (pool != null && pool.Used > 0) {
			pool.update();
		}
	}

	Vector3 Screen2World(Vector3 pos) {
		return UICamera.currentCamera.ScreenToWorldPoint(pos);
	}

	public void HurtEvent(int hurt, Vector3 pos, Vector3 scaleStart, Vector3 scaleEnd, Color color, float time) {
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);

		// Rejects points outside the screen rectangle; with width 1280, x = -5 or x = 1300 returns
		// without showing anything.
		if (screenPos.x < 0.0f || screenPos.y < 0.0f || screenPos.x > Screen.width || screenPos.y > Screen.height) {
			return;
		}
		Vector3 wPos = Screen2World(screenPos);
		PlayerHurtNum(hurt, wPos, scaleStart, scaleEnd, color,time);
	}
	public void textEvent(string text, Vector3 pos, Vector3 scaleStart, Vector3 scaleEnd, Color color, int typ, float time) {
		Vector3 screenPos = Camera.main.WorldToScreenPoint(pos);
		if (screenPos.x < 0.0f || screenPos.y < 0.0f || screenPos.x > Screen.width || screenPos.y > Screen.height) {
			return;
		}
		Vector3 wPos = Screen2World(screenPos);
		PlayerText(text, wPos, scaleStart, scaleEnd, color, typ, time);
	}
	

	void PlayerHurtNum(int num, Vector3 wPos, Vector3 scaleStart, Vector3 scaleEnd, Color color, float time) {
		pool.insert(wPos, scaleStart, scaleEnd, num, color, time);
	}

	void PlayerText(string text, Vector3 wPos, Vector3 scaleStart, Vector3 scaleEnd, Color color, int typ, float time) {
		pool.insert(wPos, scaleStart, scaleEnd, text, color, typ, time);
	}
}

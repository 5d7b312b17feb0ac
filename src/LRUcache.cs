/*
 * Keeps a fixed ring of prebuilt label Transforms for floating numbers and text. Each insert takes
 * the next slot in round-robin order, even if that slot is still showing. It sets the label,
 * places it and starts its scale and position tweens. update adds elapsed real time to each active
 * slot and hides the slot once life seconds have passed. Used counts the active slots.
 */
using UnityEngine;
using System.Collections;

public class LRUcache{ 

	private int vol;
	private int used;
	private int nextIndex;
	private ArrayList elements;
	float initial;
	float accelerate;
	float life;
	/// <summary>
	/// cap must not exceed queue.Count, and each queue item must be a Transform with a UILabel,
	/// because insert indexes elements by nextIndex up to cap - 1.
	/// </summary>
	public LRUcache(ArrayList queue, int cap) {
		vol = cap;
		nextIndex = 0;
		used = 0;
		elements = new ArrayList();
		life = 0.5f;
		initial = 220.0f;
		accelerate = -80.0f;
		for( int i = 0; i < queue.Count; i++) {
			elements.Add(new Element(queue[i] as Transform));
		}
	}
	public int Used {
		get{return used;}
		set{used = value;}
	}
	public float Initial {
		get{return initial;}
		set{initial = value;}
	}
	public float Accelerate {
		get{return accelerate;}
		set{accelerate = value;}
	}
	public float Life {
		get{return life;}
		set{life = value;}
	}

	public void insert(Vector3 Pos, Vector3 scaleStart, Vector3 scaleEnd, int damage, Color color, float time) {
		// 如果达到容量，从头开始复用
		if (nextIndex >= vol) {
			nextIndex = 0;
		}
		Element element = elements[nextIndex] as Element;
		// 如果这个元素是无效的， used++
		if (element.Time < 0f) {
			used++;
		}
		UILabel attLabel = element.Own.GetComponent<UILabel>();
		// The number is shown negated, so a hit of 120 reads "-120".
		damage=-damage;
		attLabel.color = color;
		attLabel.text = damage.ToString();
		element.Own.position = Pos;
		// z is zeroed in local space so the label lies on its parent's plane.
		element.Own.localPosition = new Vector3(element.Own.localPosition.x, element.Own.localPosition.y, 0);
		// 启动数字运动
		element.Time = Time.realtimeSinceStartup;
		element.Duration = 0.0f;
		element.Own.gameObject.SetActive(true);
		element.Own.localScale = scaleStart;
		TweenScale.Begin(element.Own.gameObject, time, scaleEnd);
		// Drifts the label 10 right and 50 up from its placed local position over 0.5 seconds.
		TweenPosition.Begin(element.Own.gameObject, 0.50f, new Vector3(element.Own.localPosition.x+10f,element.Own.localPosition.y+50f,element.Own.localPosition.z));
		nextIndex++;
	}

	public void insert(Vector3 Pos, Vector3 scaleStart, Vector3 scaleEnd, string text, Color color, int typ, float time) {
		// 如果达到容量，从头开始复用
		if (nextIndex >= vol) {
			nextIndex = 0;
		}
		Element element = elements[nextIndex] as Element;
		// 如果这个元素是无效的， used++
		if (element.Time < 0f) {
			used++;
		}
		UILabel attLabel = element.Own.GetComponent<UILabel>();
		attLabel.color = color;
		attLabel.text = text;
		element.Own.position = Pos;
		element.Own.localPosition = new Vector3(element.Own.localPosition.x, element.Own.localPosition.y, 0);
		// 启动数字运动
		element.Time = Time.realtimeSinceStartup;
		element.Duration = 0.0f;
		element.Own.gameObject.SetActive(true);
		element.Own.localScale = scaleStart;
		TweenScale.Begin(element.Own.gameObject, time, scaleEnd);
		TweenPosition.Begin(element.Own.gameObject, 0.50f, new Vector3(element.Own.localPosition.x+10f,element.Own.localPosition.y+50f,element.Own.localPosition.z));
		nextIndex++;
	}

	private void updatePosition(Element p) {
		float lastY = p.Own.localPosition.y;
		float x = p.Own.localPosition.x;
		float z = p.Own.localPosition.z;
		p.Own.localPosition = new Vector3(x, lastY ,z);
	}

	/// <summary>
	/// Duration grows by real-time deltas. With life 0.5 and calls 0.2 s apart it goes 0, 0.2, 0.4,
	/// 0.6, and the call after it reaches 0.6 hides the slot and frees it.
	/// </summary>
	public void update() {
		for(int i = 0; i < elements.Count; i++) {
			Element element = elements[i] as Element;
			if (element.Time > -1f) {
				if (element.Duration < life) {
					float cur = Time.realtimeSinceStartup;
					element.Duration += (cur - element.Time);
					element.Time = cur;
				} else {
					used--;
					element.Time = -1f;
					element.Duration = -1f;
					// 从画面中清除出去
					element.Own.gameObject.SetActive(false);
				}
			}
		}
	}
}

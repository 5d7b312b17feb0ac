/*
 * Idle timer. It counts seconds with no key or mouse button held, and past timeLimit it calls the
 * Lua TimeOutPanel.show(true) once. Any input then resets the count and calls TimeOutPanel.Reset.
 */
using UnityEngine;
using LuaInterface;


public class autoLeave : MonoBehaviour {
	public  int timeLimit = 30;// 时限，如果是30， 那么就会在30秒以上退出

	private bool isCounting = true;
	private float time;
	LuaFunction func = null;
	LuaFunction reset_func = null;
	private void Awake() {
		time = 0;
		isCounting = true;
	}
	private void Update() {
		if (Input.anyKey) {
			// Any input restarts the idle count from zero.
			if (time > 0) {
				time = 0.0f;
			}
			if (!isCounting) {
				isCounting = true;
				// The Lua function is looked up on first use and cached for later calls.
				if (reset_func == null) {
					reset_func = LuaClient.Instance.Lua.GetFunction("TimeOutPanel.Reset");
					reset_func.Call();
				} else {
					reset_func.Call();
				}
			}
		} else {
			if (isCounting) {
				time += Time.deltaTime;
				if (time > timeLimit) {
					if (func == null) {
						func = LuaClient.Instance.Lua.GetFunction("TimeOutPanel.show");
						func.Call(true);
					} else {
						func.Call(true);
					}
					// Clearing isCounting stops the timer, so the panel shows once until input resumes.
					isCounting = false;
				}
			}
		}
	}
}

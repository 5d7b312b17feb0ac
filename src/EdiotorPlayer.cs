/*
 * Lets a keyboard-driven character be previewed when GameEngine.Instance.Ep is null; otherwise the
 * object destroys itself in Start. Start clones the camera and model prefabs and derives an
 * animation prefix from the model's name. Update turns WASD into a step, moves and turns toward
 * it, and cross-fades run or idle. LateUpdate then advances the camera.
 */
using System;
using Game3DAbout;
using UnityEngine;

public class EdiotorPlayer : MonoBehaviour {
	public CMainCamera m_cam;
    public  GameObject m_go;
	private Animation animPlayer;
	private bool isMoving = false;
	public float speed = 6.0f;
	 private string prefix=string.Empty;
	 private string runAnim="_run1";
	 private string idleAnim="_idle1";
	void Start(){
		if(GameEngine.Instance.Ep!=null){
			UnityEngine.Object.Destroy(this.gameObject);
			return;
		}
		m_cam = UnityEngine.Object.Instantiate<CMainCamera>(m_cam);
		m_cam.Init();
		m_go = UnityEngine.Object.Instantiate<GameObject>(m_go);
		m_go.transform.SetParent(this.transform,false);
		animPlayer=m_go.GetComponent<Animation>();
		prefix = m_go.name;
        // Cuts a clone suffix and then everything from the first underscore: "hero_a(Clone)"
        // becomes "hero_a", then "hero", so clips are looked up as "hero_run1" and "hero_idle1".
        var pos = prefix.IndexOf('(');
        if (pos >= 0)
        {
            prefix = prefix.Substring(0, pos);
        }
        pos = prefix.IndexOf('_');
         if (pos >= 0)
        {
            prefix = prefix.Substring(0, pos);
        }
		PlayAnim(idleAnim);
	}
	private void PlayAnim(string anim){
		if(animPlayer){
			animPlayer.CrossFade(string.Format("{0}{1}",prefix,anim));
		}
	}
	void Update(){
		bool oldMoving=isMoving;
		Vector3 result = moveOffsetUpdate();
		if(isMoving){
			// Normalizing shortens a diagonal such as (1,0,-1) to length 1, so diagonal moves are
			// no faster.
			result.Normalize();
	        Vector3 beginPos = this.transform.position;
	        Vector3 target = beginPos + result;
			// Moves a fraction speed * deltaTime of the one-unit step, e.g. 6 * 0.016 = 0.096
			// units this frame.
			this.transform.position = Vector3.Lerp(beginPos, target, (this.speed) * Time.deltaTime);
			
			Vector3 dir = target-beginPos;
			dir.Normalize();
            Quaternion look = Quaternion.LookRotation(dir);
            Vector3 euler = look.eulerAngles;
			// Zeroing pitch and roll leaves only the yaw, so the model stays upright.
			euler.x=0;euler.z=0;
			this.transform.rotation =Quaternion.Euler(euler);
			PlayAnim(runAnim);
		}else{
			PlayAnim(idleAnim);
		}
	}
	private Vector3 moveOffsetUpdate(){
		isMoving=false;
		Vector3 result = Vector3.zero;
		if(Input.GetKey(KeyCode.W)){
			result.z=-1;
			isMoving=true;
		}else if(Input.GetKey(KeyCode.S)){
			result.z=1;
			isMoving=true;
		}
		if(Input.GetKey(KeyCode.A)){
			result.x=1;
			isMoving=true;
		}else if(Input.GetKey(KeyCode.D)){
			result.x=-1;
			isMoving=true;
		}
		return result;
	}
	void  LateUpdate (){
        m_cam.OnLateUpdate(Time.deltaTime);
	}
}

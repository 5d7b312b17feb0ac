/*
 * Runs a build-placement mode in which the main camera follows a helper object that the player
 * drags across the ground, and taps choose a placement point through Lua. OnEnable moves the
 * helper above the camera's current target, gives it to the camera and tilts the camera 8 degrees.
 * OnDisable returns the camera to the Player-tagged object and undoes the tilt. Each Update
 * handles touch input first and then moves the confirm and adjust buttons over tarpos.
 */
using UnityEngine;
using LuaFramework;

public class BuildMap : MonoBehaviour {
	public GameObject mapTarget;  
	public Vector3 tarpos;
	GameObject uiConfirm; //放置确认UI
	GameObject uiAdjust;  //摄像机移动到此位置按钮UI
	/// <summary>
	/// Raycast masks: mask hits layer 0 only, and uiMask hits layers 5 and 8.
	/// </summary>
	LayerMask mask = 1;
	LayerMask uiMask = 32|256;
	Vector3 start;
	Vector3 end;
	bool isDrag = false;
	bool onui = false;
	public bool needMove = true;

	void Awake()
	{
		// The helper is tagged, raised to y 5 and kept across scene loads.
		if (mapTarget == null) {
			mapTarget = new GameObject("mapPlayer");
		}
		mapTarget.tag = "helpPlayer";
		mapTarget.transform.localPosition= new Vector3(0,5f,0);
		GameObject.DontDestroyOnLoad (mapTarget);

		uiConfirm = transform.Find ("baifang/daoju/queding").gameObject;
		uiAdjust = transform.Find ("baifang/daoju/baifang").gameObject;
	}

	void Start () {
	
	}

	void OnEnable()
	{
		needMove = true;
		if (Game3DAbout.CMainCamera.instance == null) {
			return;
		}
		if (Game3DAbout.CMainCamera.instance.target != null) {
			// This is a local variable, not the tarpos field, so the selected build point is not
			// changed.
			Vector3 tarpos = Game3DAbout.CMainCamera.instance.target.transform.position;
			mapTarget.transform.position=tarpos;
			mapTarget.transform.localPosition += new Vector3(0,5,0);
		}
		Game3DAbout.CMainCamera.instance.target = mapTarget;
		if (Game3DAbout.CMainCamera.instance != null) {
			Game3DAbout.CMainCamera.instance.transform.Rotate(8, 0, 0, Space.Self);
		}
	}
	
	void OnDisable()
	{
		needMove = false;
		if (Game3DAbout.CMainCamera.instance == null) {
			return;
		}
		Game3DAbout.CMainCamera.instance.target = GameObject.FindGameObjectWithTag ("Player");
		if (Game3DAbout.CMainCamera.instance != null) {
			Game3DAbout.CMainCamera.instance.transform.Rotate(-8, 0, 0, Space.Self);
		}
	}
	
	// Update is called once per frame
	void Update () {
		DealWithTouchInput ();
		UITracing ();
	}

	//建造镜头和UI跟踪
	void UITracing()
	{
		#region  跟踪选择点的UI
		// tarpos is projected to the main camera's viewport and then into UI-camera world space.
		// Local z is zeroed so both buttons stay in the UI plane.
		Vector3 pos = Camera.main.WorldToViewportPoint (tarpos);
		if (UICamera.currentCamera == null) {
			Debug.Log("UICamera.currentCamera is null");
			return;
		}
		pos = UICamera.currentCamera.ViewportToWorldPoint (pos);
		uiConfirm.transform.position = pos;
		uiConfirm.transform.localPosition = new Vector3 (uiConfirm.transform.localPosition.x, uiConfirm.transform.localPosition.y, 0);
		uiAdjust.transform.position = pos;
		uiAdjust.transform.localPosition = new Vector3 (uiAdjust.transform.localPosition.x, uiAdjust.transform.localPosition.y, 0);
		#endregion
	}

	void DealWithInput()
	{
		// Mouse version of DealWithTouchInput, with the same onui, drag-threshold and tap rules.
		if (Input.GetMouseButtonDown (0)) {
			CheckOnUI();
			start = Input.mousePosition;
			end = Input.mousePosition;
		}

		if (onui) {
			return ;
		}

		if (Input.GetMouseButton (0)) {
			//拖动镜头
			if(isDrag)
			{
				//钻机移动偏移量
				MoveObject(end,Input.mousePosition);
			}
			if((start-Input.mousePosition).magnitude>10f && !isDrag)
			{
				isDrag =true;
				//钻机移动偏移量
				MoveObject(start,Input.mousePosition);
			}
			end =Input.mousePosition;
		}

		if (Input.GetMouseButtonUp (0)) {
			end = Input.mousePosition;
			//判断是否开启拖动
			if(!isDrag)
			{
				//获取碰撞体和点击地点
				GetCollisionPos(end);
			}
			isDrag=false;
		}
	}

	/// <summary>
	/// A press that starts over UI sets onui, which blocks dragging and tapping until the next
	/// press. Movement more than 10 pixels from the start becomes a drag that pans the helper by
	/// each frame's delta, and a release without a drag is a tap passed to GetCollisionPos.
	/// </summary>
	void DealWithTouchInput()
	{
		if (Input.touchCount>0) {
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				CheckOnUI();
				start = Input.mousePosition;
				end = Input.mousePosition;
			}
		}

		if (onui) {
			return ;
		}
		if (Input.touchCount>0) {
			if(Input.GetTouch(0).phase == TouchPhase.Moved)
			{
				//拖动镜头
				if(isDrag)
				{
					MoveObject(end,Input.mousePosition);
				}
				if((start-Input.mousePosition).magnitude>10f && !isDrag)
				{
					isDrag =true;
					MoveObject(start,Input.mousePosition);
				}
				end =Input.mousePosition;
			}
		}
		if (Input.touchCount>0) {
			if(Input.GetTouch(0).phase == TouchPhase.Ended)
			{
				end = Input.mousePosition;
				//判断是否开启拖动
				if(!isDrag)
				{
					//获取碰撞体和点击地点
					GetCollisionPos(end);
				}
				isDrag=false;
			}
		}
	}

	void CheckOnUI()
	{
		Ray ray = UICamera.currentCamera.ScreenPointToRay (Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 1000,uiMask)) {
			onui = true;
		} else {
			onui = false;
		}
	}

	/// <summary>
	/// Both screen points are placed at the helper's depth, so their world difference is the drag
	/// on the ground. It is applied in the helper's local axes without y, and negated so the scene
	/// follows the finger. A move that takes x or z outside 2..42 is undone: from x 41.8, a step of
	/// +0.5 gives 42.3 and is reverted.
	/// </summary>
	void MoveObject(Vector3 from, Vector3 to)
	{
		Vector3 tarscreen = Camera.main.WorldToScreenPoint(mapTarget.transform.position);
		to.z = tarscreen.z;
		from.z = tarscreen.z;

		Vector3 dist = Camera.main.ScreenToWorldPoint(to) - Camera.main.ScreenToWorldPoint(from);
		//转为本地坐标
		Vector3 localvec = mapTarget.transform.InverseTransformVector(dist);
		//本地化y轴消除
		mapTarget.transform.Translate (new Vector3 (localvec.x, 0, localvec.z)*-1);
		//区域限制
		Vector3 tarpos = mapTarget.transform.position;
		if (tarpos.x < 2 || tarpos.x > 42 || tarpos.z < 2 || tarpos.z > 42) {
			mapTarget.transform.Translate (new Vector3 (localvec.x, 0, localvec.z));
		}
	}

	void GetCollisionPos(Vector3 pos)
	{
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay (pos);
		RaycastHit hit;
		// Only layer-0 colliders within 1000 units count. The first Lua return value is cast to
		// Vector3 and replaces tarpos.
		if (Physics.Raycast (ray, out hit, 1000, mask)) {  
			//调用lua获取选择返回的坐标 判断该坐标是否合法，通过则给 tarpos赋值，否则 不给tarpos赋值
			tarpos = (Vector3)Util.CallLuaMethod("BuildPanel","DealWithClick",hit.collider.gameObject,hit.point)[0];
		}
	}

	public void TryGetSuitable()
	{
		// Same as GetCollisionPos, but the ray is cast from the screen centre and Lua's AutoBuild
		// is called instead.
		Ray ray = UnityEngine.Camera.main.ScreenPointToRay(new Vector3(Screen.width/2,Screen.height/2,0));
		RaycastHit hit;
		if (Physics.Raycast (ray, out hit, 1000, mask)) {  
			//调用lua获取选择返回的坐标 判断该坐标是否合法，通过则给 tarpos赋值，否则 不给tarpos赋值
			tarpos = (Vector3)Util.CallLuaMethod("BuildPanel","AutoBuild",hit.collider.gameObject,hit.point)[0];
		}
	}

}

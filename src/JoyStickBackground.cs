/*
 * Implements an NGUI virtual joystick: the thumb jumps to the touch point on press, follows the
 * drag within the panel and returns to its rest position on release. OffsetFromOrigin holds the
 * touch point minus the rest position. Awake registers the component as
 * Inputer.Instance.m_joyStick.
 */
using UnityEngine;

public class JoyStickBackground : MonoBehaviour {
	public Transform thumb;
	
	Vector3 mTargetPos;
	public UIPanel panel;

	
	bool isReset = true;
	bool mStarted;
	int mTouchID;
	bool mPressed;

	[SerializeField] protected Vector3 originPos = Vector3.zero;
	protected Vector3 offsetFromOrigin = Vector3.zero;

	public Vector3 OffsetFromOrigin {
		get {
			return offsetFromOrigin;
		}
		set {
			offsetFromOrigin = (value);
		}
	}
	
	void Awake()
	{
		originPos = thumb.localPosition;
		Inputer.Instance.m_joyStick = this;
	}
	
	void Start ()
	{
	}
	
	
	// Update is called once per frame
	void Update () {
		
	}

	Vector3 mLastPos = Vector3.zero;
	
	/// <summary>
	/// NGUI event. Called when the collider gets a press event.
	/// </summary>
	
	void OnPress (bool pressed)
	{
		if (enabled && NGUITools.GetActive(gameObject) && thumb != null)
		{
			if (pressed)
			{
				if (!mPressed)
				{
					// Only the first press is taken, and its touch ID is kept so other fingers can
					// neither drag nor release the stick. GetPoint(0) is the ray origin, which is
					// the touch position in UI-camera world space.
					mTouchID = UICamera.currentTouchID;
					mPressed = true;
					mStarted = false;
					Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
					float dist = 0f;

					Vector3 tarpos  = ray.GetPoint(dist);
					thumb.position = tarpos;

					mLastPos = tarpos;

					isReset = false;
					UpdateVector3FromOrigin(tarpos);
					CancelMovement();
				}
			}
			else if (mPressed && mTouchID == UICamera.currentTouchID)
			{
				mPressed = false;
				// A release by the same finger puts the thumb back at the local position captured
				// in Awake and zeroes the offset.
				thumb.localPosition = originPos;
				OffsetFromOrigin = Vector3.zero;
			}
		}
	}
	
	/// <summary>
	/// NGUI event. Called when the collider gets a drag event.
	/// </summary>
	
	void OnDrag (Vector2 delta)
	{
		// Only the finger that pressed the stick drags it.
		if (!mPressed || mTouchID != UICamera.currentTouchID) {
			return;
		}
		Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
		float dist = 0f;
		Vector3 tarpos  = ray.GetPoint(dist);
		Vector3 moveDelta = tarpos-mLastPos;
		UpdateVector3FromOrigin(tarpos);
		mLastPos = tarpos;
		
		// The first drag after a press adds no movement. After the panel bounds pull the thumb
		// back, CancelMovement resyncs mTargetPos to the thumb's actual position so later deltas
		// start from there.
		if(!mStarted) {
			mStarted = true;
			moveDelta = Vector3.zero;
		}
		if (panel.ConstrainTargetToBounds(thumb, true)) {
			CancelMovement();
		}
		Move(moveDelta);
	}

	void Move (Vector3 moveDelta)
	{
		mTargetPos += moveDelta;
		thumb.position = mTargetPos;
	}
	
	void CancelMovement ()
	{
		if(thumb!=null){
			Vector3 cp = thumb.localPosition;
			thumb.localPosition = cp;
		}
		mTargetPos = thumb!=null?thumb.position:Vector3.zero;
	}
	
	void UpdateVector3FromOrigin (Vector3 pos) {
		OffsetFromOrigin = (pos - originPos);
	}
}

// Stand-in for the NGUI toolkit's UICamera and UIEventListener: the UI camera turns each frame's mouse
// (left button) or touches into OnPress(bool) / OnDrag(Vector2 delta) sent to the object whose collider
// is under the pointer; the pressed object gets the drags and the release even off its collider.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 pos;
        internal GameObject pressed;
    }

    public static Camera currentCamera;
    public static MouseOrTouch currentTouch;
    public static int currentTouchID;

    Camera mCam;
    readonly MouseOrTouch mMouse = new MouseOrTouch();
    readonly List<MouseOrTouch> mTouches = new List<MouseOrTouch>();

    void Awake()
    {
        mCam = GetComponent<Camera>();
    }

    void OnEnable()
    {
        currentCamera = mCam;
    }

    void OnDisable()
    {
        if (currentCamera == mCam)
        {
            currentCamera = null;
        }
    }

    // A touch's ID is its index in Input's touches; the mouse is -1.
    void Update()
    {
        if (Input.touchCount == 0)
        {
            Process(-1, mMouse, Input.mousePosition, Input.GetMouseButtonDown(0), Input.GetMouseButtonUp(0));
        }
        for (int i = 0; i < Input.touchCount; i++)
        {
            if (mTouches.Count == i)
            {
                mTouches.Add(new MouseOrTouch());
            }
            Touch t = Input.GetTouch(i);
            Process(i, mTouches[i], t.position, t.phase == TouchPhase.Began, t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        }
    }

    void Process(int id, MouseOrTouch touch, Vector2 pos, bool down, bool up)
    {
        Vector2 delta = pos - touch.pos;
        touch.pos = pos;
        currentTouch = touch;
        currentTouchID = id;
        if (down)
        {
            RaycastHit hit;
            touch.pressed = Physics.Raycast(mCam.ScreenPointToRay(pos), out hit, mCam.farClipPlane, -1) ? hit.collider.gameObject : null;
            Send(touch.pressed, "OnPress", true);
        }
        else if (delta != Vector2.zero)
        {
            Send(touch.pressed, "OnDrag", delta);
        }
        if (up)
        {
            Send(touch.pressed, "OnPress", false);
            touch.pressed = null;
        }
        currentTouch = null;
    }

    // To every script on the object with a method of that name and argument type.
    static void Send(GameObject go, string message, object arg)
    {
        if (go == null)
        {
            return;
        }
        foreach (MonoBehaviour mb in go.GetComponentsInChildren<MonoBehaviour>())
        {
            MethodInfo mi = mb.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { arg.GetType() }, null);
            if (mb.gameObject == go && mi != null)
            {
                mi.Invoke(mb, new[] { arg });
            }
        }
    }
}

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
}

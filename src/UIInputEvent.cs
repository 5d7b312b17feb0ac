/*
 * Two components that forward a UIInput's change and submit events on the same GameObject to a Lua
 * function. Awake finds the UIInput, and Start registers an EventDelegate naming the public Change
 * or Submit method. That method then calls the delegate set by AddLuaChangeFunction or
 * AddLuaSubmitFunction, passing the GameObject.
 */
using UnityEngine;
using LuaInterface;

public class UIInputChangeEvent : MonoBehaviour
{
    private UIInput input;

    public UIInputChangeEvent()
    {
    }

    void Awake()
    {
        input = gameObject.GetComponent<UIInput>();
    }

    private UIEventListener.VoidDelegate onChange;

    public void AddLuaChangeFunction(LuaFunction luaFunc)
    {
        onChange = delegate(GameObject o)
        {
            luaFunc.Call(o);
        };
    }

    void Start()
    {
        // The delegate is bound by method name, so renaming Change breaks the registration.
        EventDelegate ed = new EventDelegate(this, "Change");
        input.onChange.Add(ed);
    }

    public void Change()
    {
        // onChange is null until AddLuaChangeFunction runs, so a change before that throws
        // NullReferenceException; each later call replaces the previous function.
        onChange(gameObject);
    }
}

public class UIInputSubmitEvent : MonoBehaviour
{
    private UIInput input;

    public UIInputSubmitEvent()
    {
    }

    void Awake()
    {
        input = gameObject.GetComponent<UIInput>();
    }

    private UIEventListener.VoidDelegate onSubmit;

    public void AddLuaSubmitFunction(LuaFunction luaFunc)
    {
        onSubmit = delegate(GameObject o)
        {
            luaFunc.Call(o);
        };
    }

    void Start()
    {
        EventDelegate ed = new EventDelegate(this, "Submit");
        input.onSubmit.Add(ed);
    }

    public void Submit()
    {
        onSubmit(gameObject);
    }
}

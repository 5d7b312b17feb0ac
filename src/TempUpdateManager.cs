/*
 * Holds a multicast per-frame callback. Add subscribes a delegate unless a matching one is already
 * subscribed, Remove unsubscribes it, and OnUpdate invokes every subscriber with the frame's delta
 * time.
 */
using UnityEngine;

public class TempUpdateManager
{
    public delegate void CommonEvent(float deltaTime);

    private event CommonEvent updateHandler;

    public void Add(CommonEvent evt)
    {
        if (evt == null)
        {
            return;
        }
        bool isRepeat = false;

        if (updateHandler != null)
        {
            foreach (CommonEvent item in updateHandler.GetInvocationList())
            {
                // A duplicate is a delegate with the same target object and the same method name,
                // so an overload with that name on the same target is not added.
                if (item.Target == evt.Target && item.Method.Name == evt.Method.Name)
                {
                    isRepeat = true;
                    break;
                }
            }
        }
        
        if (isRepeat)
        {
            return;
        }
        updateHandler += evt;
    }

    public void Remove(CommonEvent evt)
    {
        if (evt == null)
        {
            return;
        }
        updateHandler -= evt;
    }

    public void OnUpdate(float deltaTime)
    {
        if (updateHandler != null)
        {
            updateHandler(deltaTime);
        }
    }
}

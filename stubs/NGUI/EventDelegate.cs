// Stand-in for the NGUI toolkit's EventDelegate: calls a named public parameterless method of a behaviour.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

public class EventDelegate
{
    private MonoBehaviour target;
    private string methodName;

    public EventDelegate(MonoBehaviour target, string methodName)
    {
        this.target = target;
        this.methodName = methodName;
    }

    public void Execute()
    {
        if (target == null)
        {
            return;
        }
        MethodInfo method = target.GetType().GetMethod(methodName, BindingFlags.Public | BindingFlags.Instance, Type.EmptyTypes);
        method?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, null, null);
    }

    public static void Execute(List<EventDelegate> list)
    {
        // A null list throws here, while NGUI's static Execute skips a null list.
        for (int i = 0; i < list.Count; i++)
        {
            list[i].Execute();
        }
    }
}

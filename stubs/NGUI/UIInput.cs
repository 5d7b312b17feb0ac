// Stand-in for the NGUI toolkit's UIInput: a text value with change and submit events.
using System.Collections.Generic;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public List<EventDelegate> onChange = new List<EventDelegate>();
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    private string mValue = "";

    // Setting a different text fires onChange.
    public string value
    {
        get { return mValue; }
        set
        {
            if (mValue == value)
            {
                return;
            }
            mValue = value;
            EventDelegate.Execute(onChange);
        }
    }

    // What pressing Enter in the field does.
    public void Submit()
    {
        EventDelegate.Execute(onSubmit);
    }
}

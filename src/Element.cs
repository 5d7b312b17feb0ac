/*
 * Tracks one pooled label: its Transform, the last time it was updated, and the seconds it has
 * been shown. A value of -1 in both marks an idle slot.
 */
using UnityEngine;

public class Element{ 

    private Transform own;
    private float time; // 有效时间判定
    private float duration; // 缩放的时间
    // 构造函数
    public Element(Transform target) {
        own = target;
        time = -1f;
        duration = -1f;
    }
    public Transform Own{
        get {return own;}
        set {own = value;}
    }
    public float Time {
        get {return time;}
        set {time = value;}
    }
    public float Duration {
        get {return duration;}
        set {duration = value;}
    }
}

/*
 * Plain data holders for one timed visual effect and one sound. AnimDeserializea fills them from
 * key=value text, and they are read when the effects are played.
 */
using UnityEngine;

public class OutLivedGFXParam
{
    public string strFilePath = string.Empty;
    public Vector3 vPos = Vector3.zero;
    public Vector3 vRot = Vector3.zero;
    public string parentName = string.Empty;
    public float length;
    public bool isLink;
    public bool bSkillTargetPos;
    public int eventType;
    public bool isStatic;
    /// <summary>
    /// Stays true unless an END=0 entry clears it.
    /// </summary>
    public bool bAnmScope = true;
    public int tag;
    public bool inf;
}
public class OutLivedSoundParam
{
    public string strFilePath = string.Empty;
    public float volume = 1.0f;
    public Vector3 vPos = Vector3.zero;
    public bool isFollow;
    public bool autoDestroy = true;
}

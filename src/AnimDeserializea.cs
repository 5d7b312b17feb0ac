/*
 * Parses space-separated KEY=VALUE strings into OutLivedGFXParam and OutLivedSoundParam objects.
 * Each public entry point splits the text into tokens, splits each token on '=', and passes the
 * pair to a private switch that writes the matching field. Keys that never appear keep the
 * defaults from the param classes. A malformed token ends parsing with null, while a value the
 * switch rejects is only logged and parsing goes on with the next token. Every exception,
 * including the one from null input, is logged and turns into a null result.
 */
using System;

using UnityEngine;

public static class AnimDeserializea
{

    /// <summary>
    /// Example: "PATH=fx/a HH=root#hand TIME=2.5" gives strFilePath fx/a, parentName "root hand"
    /// and length 2.5, with every other field left at its default.
    /// </summary>
    public static OutLivedGFXParam GetGFXParamFromString(string strGfxParam)
    {
        try
        {
            OutLivedGFXParam param = new OutLivedGFXParam();
            // Two spaces in a row, or a leading or trailing space, yield an empty token, and so
            // does empty input. That token has no '=' and makes the whole result null.
            string[] props = strGfxParam.Split(' ');

            foreach (var prop in props)
            {
                string[] keyAndValue = prop.Split('=');
                // A flag-like token must still carry a value, as in LINK=1. A bare LINK, or a
                // value that itself contains '=', fails this check.
                if (keyAndValue.Length == 2)
                {
                    // A rejected value leaves the earlier and later fields as parsed, so the
                    // returned object can be partly filled.
                    if (!AddValueToGfxParam(ref param, keyAndValue[0], keyAndValue[1]))
                    {
                        Debug.Log("Failed to Parse GFXParam," + strGfxParam);
                    }
                }
                else
                {
                    Debug.Log("Failed to Parse GFXParam," + strGfxParam);
                    return null;
                }
            }

            return param;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }

    public static OutLivedSoundParam GetSoundParamFromString(string strSoundParam)
    {
        try
        {
            OutLivedSoundParam param = new OutLivedSoundParam();
            string[] props = strSoundParam.Split(' ');

            foreach (var prop in props)
            {
                string[] keyAndValue = prop.Split('=');
                if (keyAndValue.Length == 2)
                {
                    if (!AddValueToSoundParam(ref param, keyAndValue[0], keyAndValue[1]))
                    {
                        Debug.Log("Failed to Parse SounfParam," + strSoundParam);
                    }
                }
                else
                {
                    Debug.Log("Failed to Parse SounfParam," + strSoundParam);
                    return null;
                }
            }

            return param;
        }
        catch (Exception ex)
        {
            Debug.Log(ex.Message);
            return null;
        }
    }

    /// <summary>
    /// Applies one key to param. It returns false only when a known key's value has the wrong
    /// shape: a POS or ROT that is not three comma parts, or a TIME, EVENTTYPE, END, STATIC or TAG
    /// that is not a number. Keys are case-sensitive, and unknown keys are accepted silently.
    /// </summary>
    private static bool AddValueToGfxParam(ref OutLivedGFXParam param, string strKey, string strValue)
    {
        switch (strKey)
        {
            case "PATH":
                {
                    param.strFilePath = strValue;
                    break;
                }
            case "HH":
                {
                    // Values cannot hold spaces because tokens are split on them, so '#' is turned
                    // back into a space here: root#hand becomes "root hand".
                    string strParent = strValue.Replace('#', ' ');
                    param.parentName = strParent;
                    break;
                }
            case "POS":
                {
                    string[] temp = strValue.Split(',');
                    // Three parts that do not parse as floats leave vPos unchanged and still count
                    // as success; only the wrong number of parts returns false. float.TryParse
                    // here follows the current culture's number format.
                    if (temp.Length == 3)
                    {
                        float x;
                        float y;
                        float z;
                        if (float.TryParse(temp[0], out x) &&
                            float.TryParse(temp[1], out y) &&
                            float.TryParse(temp[2], out z))
                        {
                            param.vPos = new UnityEngine.Vector3(x, y, z);
                        }
                    }
                    else
                    {
                        Debug.Log("Failed to Parse gfx pos");
                        return false;
                    }
                    break;
                }
            case "ROT":
                {
                    // Same rules as POS, writing vRot.
                    string[] temp = strValue.Split(',');
                    if (temp.Length == 3)
                    {
                        float x;
                        float y;
                        float z;
                        if (float.TryParse(temp[0], out x) &&
                            float.TryParse(temp[1], out y) &&
                            float.TryParse(temp[2], out z))
                        {
                            param.vRot = new UnityEngine.Vector3(x, y, z);
                        }
                    }
                    else
                    {
                        Debug.Log("Failed to Parse gfx Rot");
                        return false;
                    }
                    break;
                }

            case "TIME":
                {
                    float length;
                    if (float.TryParse(strValue, out length))
                    {
                        param.length = length;
                    }
                    else
                    {
                        Debug.Log("Failed to read gfx Time");
                        return false;
                    }
                    break;
                }
            // LINK and TARGETPOS ignore the text after '='; the key alone sets the flag.
            case "LINK":
                {
                    param.isLink = true;
                    break;
                }
            case "TARGETPOS":
                {
                    param.bSkillTargetPos = true;
                    break;
                }
            case "EVENTTYPE":
                {
                    int eventType;
                    if (int.TryParse(strValue, out eventType))
                    {
                        param.eventType = eventType;
                    }
                    else
                    {
                        Debug.Log("Failed to read gfx eventType");
                        return false;
                    }
                    break;
                }
            // Only END=0 clears bAnmScope. Any other integer keeps the default true, and a
            // non-integer is rejected.
            case "END":
                {
                    int endValue;
                    if (int.TryParse(strValue, out endValue))
                    {
                        if (endValue == 0)
                        {
                            param.bAnmScope = false;
                        }
                    }
                    else
                    {
                        Debug.Log("Failed to read gfx Time");
                        return false;
                    }
                    break;
                }
            // Only STATIC=1 sets isStatic; other integers leave it false.
            case "STATIC":
                {
                    int staticValue;
                    if (int.TryParse(strValue, out staticValue))
                    {
                        if (staticValue == 1)
                        {
                            param.isStatic = true;
                        }
                    }
                    else
                    {
                        Debug.Log("Failed to read gfx static");
                        return false;
                    }
                    break;
                }
            case "TAG":
                {
                    int tag;
                    if (int.TryParse(strValue, out tag))
                    {
                        param.tag = tag;
                    }
                    else
                    {
                        Debug.Log("Failed to read gfx tag");
                        return false;
                    }
                    break;
                }
            // Unlike the other integer keys, a bad INF value is not rejected; anything but 1
            // leaves inf false. GetLongestTime in AnimFXDisplayer treats inf as an endless effect.
            case "INF":
                {
                    int inf;
                    if (int.TryParse(strValue, out inf) && inf == 1)
                    {
                        param.inf = true;
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        return true;
    }

    /// <summary>
    /// Sound counterpart of AddValueToGfxParam. It returns false only for a POS whose value is not
    /// three comma parts.
    /// </summary>
    private static bool AddValueToSoundParam(ref OutLivedSoundParam param, string strKey, string strValue)
    {
        switch (strKey)
        {
            case "PATH":
                {
                    param.strFilePath = strValue;
                    break;
                }
            case "VOL":
                {
                    // A VOL that is not a float is ignored, and volume stays 1.0.
                    float vol;
                    if (float.TryParse(strValue, out vol))
                    {
                        param.volume = vol;
                    }
                    break;
                }
            // Only FOLLOW=1 sets isFollow; any other value, numeric or not, leaves it false.
            case "FOLLOW":
                {
                    int result;
                    if (int.TryParse(strValue, out result) && result == 1)
                    {
                        param.isFollow = true;
                    }
                    break;
                }
            case "POS":
                {
                    string[] temp = strValue.Split(',');
                    if (temp.Length == 3)
                    {
                        float x;
                        float y;
                        float z;
                        if (float.TryParse(temp[0], out x) &&
                            float.TryParse(temp[1], out y) &&
                            float.TryParse(temp[2], out z))
                        {
                            param.vPos = new UnityEngine.Vector3(x, y, z);
                        }
                    }
                    else
                    {
                        Debug.Log("Failed to Parse Audio pos");
                        return false;
                    }
                    break;
                }
            default:
                {
                    break;
                }
        }

        return true;
    }
}

/*
 * Static helpers that re-encode text between UTF-8 and the encoding returned by
 * AOTEncoding936.GetEncoding(), plus a plain ASCII decoder; the conversions catch every exception
 * and report failure only through their return value.
 */
using System.Text;
using UnityEngine;

public class ACodingUtility{

    public ACodingUtility()
    {

    }

    /// <summary>
    /// Encodes str as UTF-8 (code page 65001), converts those bytes to the other encoding, decodes
    /// them back into a string and logs it. Any exception, such as one from a null str, gives null.
    /// </summary>
    public static string UTF8ToGB2312(string str)
    {
        try
        {
            Encoding utf8 = Encoding.GetEncoding(65001);
            Encoding gb2312 = AOTEncoding936.GetEncoding();
            byte[] bytes = utf8.GetBytes(str);
            byte[] bytes02 = Encoding.Convert(utf8, gb2312, bytes);
            string str02 = gb2312.GetString(bytes02);
            Debug.Log(str02);
            return str02;
        }
        catch
        {
            
        }

        return null;
    }

    public static byte[] UTF8ToGB2312_Bytes(string str)
    {
        try
        {
            Encoding utf8 = Encoding.GetEncoding(65001);
            Encoding gb2312 = AOTEncoding936.GetEncoding();
            byte[] bytes = utf8.GetBytes(str);
            return Encoding.Convert(utf8, gb2312, bytes);
        }
        catch
        {

        }

        return null;
    }


    /// <summary>
    /// Failure here gives string.Empty rather than null.
    /// </summary>
    public static string GB2312ToUTF8(string str)
    {
        try
        {
            Encoding utf8 = Encoding.UTF8;
            Encoding gb2312 = AOTEncoding936.GetEncoding();
            byte[] bytes = gb2312.GetBytes(str);
            byte[] bytes02 = Encoding.Convert(gb2312, utf8, bytes);
            char[] tmp = new char[utf8.GetCharCount(bytes02, 0, bytes02.Length)];
            utf8.GetChars(bytes02, 0, bytes02.Length, tmp, 0);
            return new string(tmp);
        }
        catch
        {
            
        }

        return string.Empty;
    }


    /// <summary>
    /// Each byte above 127 decodes to '?', because ASCIIEncoding replaces bytes it cannot map.
    /// </summary>
    public static string BytesToString(byte[] bytes)
    {
        ASCIIEncoding asciiEncoding = new ASCIIEncoding();
        return asciiEncoding.GetString(bytes);
    }
}

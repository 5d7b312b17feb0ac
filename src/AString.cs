/// <summary>
/// A mutable byte string kept in a byte array, where a null array and a zero-length array both mean
/// empty. Instances are built by copying slices, by joining two strings, by narrowing each char to
/// its low byte, or by encoding through AOTEncoding936. Comparison, equality and hashing work on
/// raw bytes, and case folding touches only ASCII letters. Substrings, search and number parsing
/// all read the same array, and RefToBytes and AnsiStr expose that array directly, so in-place
/// edits can reach the caller. AStringEx repeats these members, decodes ToString as ASCII and adds
/// ToCString.
/// </summary>
public class AString 
{
	public AString() {}
	/// <summary>
	/// Reads str.Length first, so a null str throws NullReferenceException.
	/// </summary>
	public AString(AString str) : this(str.m_Data, 0, str.Length) {}
	/// <summary>
	/// Copies only the bytes before the first zero byte, e.g. {0x41,0x42,0,0x43} gives "AB". With
	/// no zero byte the whole array is copied.
	/// </summary>
	public AString(byte[] szStr) : this(szStr, 0, StrLen(szStr)) {}
	public AString(byte[] szStr, int iLen) : this(szStr, 0, iLen) {}
	/// <summary>
	/// A zero or negative iLen leaves m_Data null, so the result is empty instead of throwing.
	/// Otherwise iLen bytes from start are copied, and later changes to szStr do not show through.
	/// </summary>
	public AString(byte[] szStr, int start, int iLen)
	{
		if (iLen > 0)
		{
			m_Data = new byte[iLen];
			System.Array.Copy(szStr, start, m_Data, 0, iLen);
		}
	}
	/// <summary>
	/// The result holds str1's bytes followed by str2's, e.g. "ab" and "c" give three bytes with
	/// 'c' at index 2. Two empty inputs leave m_Data null.
	/// </summary>
	public AString(AString str1, AString str2)
	{
		int length = str1.Length + str2.Length;
		if (length > 0)
		{
			m_Data = new byte[length];
			if (str1.Length > 0) System.Array.Copy(str1.m_Data, m_Data, str1.Length);
			if (str2.Length > 0) System.Array.Copy(str2.m_Data, 0, m_Data, str1.Length, str2.Length);
		}
	}
	public AString(char[] szUniStr, bool bCastOnly = true)
	{
        int iSrcLen = szUniStr.Length;
		if (iSrcLen > 0)
		{
			if (bCastOnly) m_Data = System.Array.ConvertAll(szUniStr, CharForceToByte);
			else
			{
				m_Data = AOTEncoding936.GetEncoding().GetBytes(szUniStr);
			}
		}
	}
    /// <summary>
    /// Works like the char[] constructor. A null szUniStr throws when its Length is read.
    /// </summary>
    public AString(string szUniStr, bool bCastOnly = true)
	{
        int iSrcLen = szUniStr.Length;
		if (iSrcLen > 0)
		{
			if (bCastOnly)
			{
				m_Data = new byte[iSrcLen];
				for (int i = 0;i < iSrcLen;++i) m_Data[i] = (byte)szUniStr[i];
			}
			else
				m_Data = AOTEncoding936.GetEncoding().GetBytes(szUniStr);
		}
	}

	public int Length { get { return m_Data == null ? 0 : m_Data.Length; } }
	
	/// <summary>
	/// Replaces a null array with an empty one so callers never get null. It returns the live
	/// array, so writing through it changes this string.
	/// </summary>
	public byte[] AnsiStr
	{
		get
		{
			if (m_Data == null) m_Data = new byte[0];
			return m_Data;
		}
	}

	/// <summary>
	/// Decodes the bytes with the AOTEncoding936 encoding, which makes it the counterpart of the
	/// bCastOnly=false constructors.
	/// </summary>
	public string UnicodeStr
	{
		get
		{
			if (m_Data == null) m_Data = new byte[0];
			return AOTEncoding936.GetEncoding().GetString(m_Data);
		}
	}

	/// <summary>
	/// Returns the C-style length: the index of the first zero byte, or the full array length when
	/// there is none. A null array throws.
	/// </summary>
	public static int StrLen(byte[] szStr)
	{
		int len = System.Array.IndexOf(szStr,(byte)0);
		return len >= 0 ? len : szStr.Length;
	}

	/// <summary>
	/// Wraps szStr without copying, so this AString and the caller share one array. Edits made
	/// through the indexer, MakeUpper or MakeLower show up in szStr.
	/// </summary>
	public static AString RefToBytes(byte[] szStr)
	{
		return new AString { m_Data = szStr };
	}

	public static byte CharForceToByte(char u)
	{
		/*	just cast a unicode character to byte, Instead of AOTEncoding936.GetEncoding().GetBytes because the encoding might be wrong initially.	*/
		return (byte)u;
	}

	/// <summary>
	/// These constants are built with the narrowing cast, which keeps these ASCII literals
	/// byte-for-byte.
	/// </summary>
	public static readonly AString Slash = new AString("/", true);
	public static readonly AString Backslash = new AString("\\", true);
	public static readonly AString Dot = new AString(".", true);
	public static readonly AString Unity3D = new AString("unity3d", true);
	
	public static bool IsUpperChar(byte c) {return (c >= 'A' && c <= 'Z');}
	public static bool IsLowerChar(byte c) {return (c >= 'a' && c <= 'z');}
	/// <summary>
	/// CHAR_DIFF is the ASCII gap between cases, e.g. 'a' (97) - 32 = 'A' (65). Bytes outside the
	/// letter ranges pass through unchanged.
	/// </summary>
	public static byte ToUpperChar(byte c) { return IsLowerChar(c) ? (byte)(c - CHAR_DIFF) : c; }
	public static byte ToLowerChar(byte c) { return IsUpperChar(c) ? (byte)(c + CHAR_DIFF) : c; }
	public static bool IsEnglishChar(byte c) {return IsUpperChar(c) || IsLowerChar(c);}
	public static bool IsNewLineChar(byte c)
	{
		return (c == '\n' || c == '\r');
	}
	public bool IsEmpty() { return m_Data == null || m_Data.Length == 0; }
	public void Empty() { m_Data = null; }

	/// <summary>
	/// Ordinal byte compare that returns -1, 0 or 1, treating a null szStr as empty. When one
	/// string is a prefix of the other, the shorter sorts first, e.g. "ab" against "abc" gives -1.
	/// </summary>
	public int Compare(byte[] szStr)
	{
		int len1 = Length, len2 = (szStr == null ? 0 : szStr.Length), len = System.Math.Min(len1, len2);
		for(int i=0; i<len; ++i)
		{
			byte c1 = m_Data[i], c2 = szStr[i];
			if (c1 != c2) return c1 < c2 ? -1 : 1;
		}
		if (len1 == len2) return 0;
		return len1 < len2 ? -1 : 1;
	}
	/// <summary>
	/// A null Str throws, because Str.m_Data is read.
	/// </summary>
	public int Compare(AString Str)
	{
		return Compare(Str.m_Data);
	}
	/// <summary>
	/// Only ASCII letter pairs count as equal across case. Any other mismatch is ordered by raw
	/// byte, so 'a' (97) against 'B' (66) gives 1.
	/// </summary>
	public int CompareNoCase(byte[] szStr)
	{
		int len1 = Length, len2 = (szStr == null ? 0 : szStr.Length), len = System.Math.Min(len1, len2);
		for(int i=0; i<len; ++i)
		{
			byte c1 = m_Data[i], c2 = szStr[i];
			if (c1 != c2)
			{
				if (IsUpperChar(c1) && IsLowerChar(c2) && c1 + CHAR_DIFF == c2) continue;
				if (IsUpperChar(c2) && IsLowerChar(c1) && c2 + CHAR_DIFF == c1) continue;
				return c1 < c2 ? -1 : 1;
			}
		}
		if (len1 == len2) return 0;
		return len1 < len2 ? -1 : 1;
	}
	/// <summary>
	/// A null argument and an empty string are equal here, because both lengths are 0.
	/// </summary>
	public bool Equals(byte[] szStr)
	{
		int len1 = Length, len2 = (szStr == null ? 0 : szStr.Length);
		if (len1 != len2) return false;
		for(int i=0; i<len1; ++i)
		{
			if (m_Data[i] != szStr[i]) return false;
		}
		return true;
	}
	public bool Equals(AString Str)
	{
		return !ReferenceEquals(Str, null) && Equals(Str.m_Data);
	}
	/// <summary>
	/// Any object that is not an AString gives false.
	/// </summary>
	public override bool Equals(object obj)
	{
		if (obj == null) return false;
		AString compObj = obj as AString;
		if (ReferenceEquals(compObj, null)) return false;

		return Equals(compObj);
	}
	/// <summary>
	/// Polynomial hash with multiplier 31 that wraps silently in the default unchecked context,
	/// e.g. "AB" gives 65*31+66 = 2081. Null and empty both hash to 0, which matches Equals
	/// treating them as equal.
	/// </summary>
	public override int GetHashCode()
	{
		if (m_Data == null) return 0;
		int hashCode = 0;
		foreach (byte b in m_Data) hashCode = (hashCode * 31) + b;
		return hashCode;
	}

	public static AString operator +(AString str1, AString str2)
	{
		return new AString(str1, str2);
	}
	/// <summary>
	/// The string operand is narrowed with the cast, not encoded.
	/// </summary>
	public static AString operator +(string str1, AString str2)
	{
		return new AString(new AString(str1), str2);
	}
	public static AString operator +(AString str1, string str2)
	{
		return new AString(str1, new AString(str2));
	}
	/// <summary>
	/// Two nulls are equal and a null is unequal to any string; otherwise the contents are compared
	/// as by Equals.
	/// </summary>
	public static bool operator ==(AString str1, AString str2) { return object.Equals(str1, str2); }
	public static bool operator !=(AString str1, AString str2) { return !(str1 == str2); }

	/// <summary>
	/// Reads or writes m_Data directly, so an empty string with a null array throws on any index.
	/// </summary>
	public byte this[int n]
	{
		get { return m_Data[n]; }
		set { m_Data[n] = value; }
	}

	/// <summary>
	/// Changes bytes in place, so arrays shared through RefToBytes or AnsiStr change too.
	/// </summary>
	public void MakeUpper()
	{
		int iLen = Length;
		for(int i=0; i<iLen; ++i) m_Data[i] = ToUpperChar(m_Data[i]);
	}
	public void MakeLower()
	{
		int iLen = Length;
		for(int i=0; i<iLen; ++i) m_Data[i] = ToLowerChar(m_Data[i]);
	}

	public AString Left(int n) { return Mid(0, n); }
	/// <summary>
	/// Starts at Length - n, e.g. Right(2) on "hello" is Mid(3, 2), which gives "lo".
	/// </summary>
	public AString Right(int n)
	{
		int iFrom = Length - n;
		return Mid(iFrom, n);
	}
	/// <summary>
	/// A negative iNum takes everything to the end, e.g. Mid(2, -1) on "hello" gives "llo". The
	/// result is always a copy.
	/// </summary>
	public AString Mid(int iFrom, int iNum) { return new AString(m_Data, iFrom, iNum < 0 ? Length - iFrom : iNum); }

	/// <summary>
	/// Linear scan from iStart that returns -1 when ch does not occur.
	/// </summary>
	public int Find(byte ch, int iStart = 0)
	{
		int i, iLen = Length;
		for(i = iStart; i < iLen; ++i)
			if (m_Data[i] == ch) return i;
		return -1;
	}
	public int ReverseFind(byte ch)
	{
		int iLen = Length;
		for(int i=iLen-1; i >= 0; --i)
			if (m_Data[i] == ch) return i;
		return -1;
	}

	public void TrimRight()
	{
	}

	/// <summary>
	/// Decodes the bytes as ASCII and parses them with Convert.ToInt32. Empty gives 0, and
	/// non-numeric text throws FormatException.
	/// </summary>
	public int ToInt() 
	{ 
		if (IsEmpty()) return 0;
		System.Text.Encoding enc = System.Text.Encoding.ASCII; 
		string str = enc.GetString(m_Data);
		return System.Convert.ToInt32(str);
	}
	/// <summary>
	/// The invariant culture makes '.' the decimal separator, e.g. "1.5" gives 1.5f whatever the
	/// device locale.
	/// </summary>
	public float ToFloat() 
	{ 
		if (IsEmpty()) return 0.0f;
		System.Text.Encoding enc = System.Text.Encoding.ASCII; 
		string str = enc.GetString(m_Data);
		return System.Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Decodes with Encoding.Default, a different decoder from the one UnicodeStr uses.
	/// </summary>
	public override string ToString()
	{
		if (IsEmpty()) return string.Empty;
		return System.Text.Encoding.Default.GetString(m_Data);
	}
	
	/// <summary>
	/// A null value is a valid empty state. Only AnsiStr, UnicodeStr and Empty change it without
	/// making a new array.
	/// </summary>
	byte[] m_Data;
	public const byte CHAR_DIFF = 32;
}

/// <summary>
/// Same behaviour as AString except for ToString and the extra ToCString.
/// </summary>
[System.Obsolete("Use AString instead")]
public class AStringEx
{
	public AStringEx() {}
	public AStringEx(AStringEx str) : this(str.m_Data, 0, str.Length) {}
	public AStringEx(byte[] szStr) : this(szStr, 0, StrLen(szStr)) {}
	public AStringEx(byte[] szStr, int iLen) : this(szStr, 0, iLen) {}
	public AStringEx(byte[] szStr, int start, int iLen)
	{
		if (iLen > 0)
		{
			m_Data = new byte[iLen];
			System.Array.Copy(szStr, start, m_Data, 0, iLen);
		}
	}
	public AStringEx(AStringEx str1, AStringEx str2)
	{
		int length = str1.Length + str2.Length;
		if (length > 0)
		{
			m_Data = new byte[length];
			if (str1.Length > 0) System.Array.Copy(str1.m_Data, m_Data, str1.Length);
			if (str2.Length > 0) System.Array.Copy(str2.m_Data, 0, m_Data, str1.Length, str2.Length);
		}
	}
	public AStringEx(char[] szUniStr, bool bCastOnly = true)
	{
        int iSrcLen = szUniStr.Length;
		if (iSrcLen > 0)
		{
			if (bCastOnly) m_Data = System.Array.ConvertAll(szUniStr, CharForceToByte);
			else
			{
				m_Data = AOTEncoding936.GetEncoding().GetBytes(szUniStr);
			}
		}
	}
	public AStringEx(string szUniStr, bool bCastOnly = true)
	{
        int iSrcLen = szUniStr.Length;
		if (iSrcLen > 0)
		{
			if (bCastOnly)
			{
				m_Data = new byte[iSrcLen];
				for (int i = 0;i < iSrcLen;++i) m_Data[i] = (byte)szUniStr[i];
			}
			else
				m_Data = AOTEncoding936.GetEncoding().GetBytes(szUniStr);
		}
	}

	public int Length { get { return m_Data == null ? 0 : m_Data.Length; } }
	
	public byte[] AnsiStr
	{
		get
		{
			if (m_Data == null) m_Data = new byte[0];
			return m_Data;
		}
	}

	public string UnicodeStr
	{
		get
		{
			if (m_Data == null) m_Data = new byte[0];
			return AOTEncoding936.GetEncoding().GetString(m_Data);
		}
	}

	public static int StrLen(byte[] szStr)
	{
		int len = System.Array.IndexOf(szStr,(byte)0);
		return len >= 0 ? len : szStr.Length;
	}

	public static AStringEx RefToBytes(byte[] szStr)
	{
		return new AStringEx { m_Data = szStr };
	}

	public static byte CharForceToByte(char u)
	{
		/*	just cast a unicode character to byte, Instead of AOTEncoding936.GetEncoding().GetBytes because the encoding might be wrong initially.	*/
		return (byte)u;
	}

	public static readonly AStringEx Slash = new AStringEx("/", true);
	public static readonly AStringEx Backslash = new AStringEx("\\", true);
	public static readonly AStringEx Dot = new AStringEx(".", true);
	public static readonly AStringEx Unity3D = new AStringEx("unity3d", true);
	
	public static bool IsUpperChar(byte c) {return (c >= 'A' && c <= 'Z');}
	public static bool IsLowerChar(byte c) {return (c >= 'a' && c <= 'z');}
	public static byte ToUpperChar(byte c) { return IsLowerChar(c) ? (byte)(c - CHAR_DIFF) : c; }
	public static byte ToLowerChar(byte c) { return IsUpperChar(c) ? (byte)(c + CHAR_DIFF) : c; }
	public static bool IsEnglishChar(byte c) {return IsUpperChar(c) || IsLowerChar(c);}
	public static bool IsNewLineChar(byte c)
	{
		return (c == '\n' || c == '\r');
	}
	public bool IsEmpty() { return m_Data == null || m_Data.Length == 0; }
	public void Empty() { m_Data = null; }

	public int Compare(byte[] szStr)
	{
		int len1 = Length, len2 = (szStr == null ? 0 : szStr.Length), len = System.Math.Min(len1, len2);
		for(int i=0; i<len; ++i)
		{
			byte c1 = m_Data[i], c2 = szStr[i];
			if (c1 != c2) return c1 < c2 ? -1 : 1;
		}
		if (len1 == len2) return 0;
		return len1 < len2 ? -1 : 1;
	}
	public int Compare(AStringEx Str)
	{
		return Compare(Str.m_Data);
	}
	public int CompareNoCase(byte[] szStr)
	{
		int len1 = Length, len2 = (szStr == null ? 0 : szStr.Length), len = System.Math.Min(len1, len2);
		for(int i=0; i<len; ++i)
		{
			byte c1 = m_Data[i], c2 = szStr[i];
			if (c1 != c2)
			{
				if (IsUpperChar(c1) && IsLowerChar(c2) && c1 + CHAR_DIFF == c2) continue;
				if (IsUpperChar(c2) && IsLowerChar(c1) && c2 + CHAR_DIFF == c1) continue;
				return c1 < c2 ? -1 : 1;
			}
		}
		if (len1 == len2) return 0;
		return len1 < len2 ? -1 : 1;
	}
	public bool Equals(byte[] szStr)
	{
		int len1 = Length, len2 = (szStr == null ? 0 : szStr.Length);
		if (len1 != len2) return false;
		for(int i=0; i<len1; ++i)
		{
			if (m_Data[i] != szStr[i]) return false;
		}
		return true;
	}
	public bool Equals(AStringEx Str)
	{
		return !ReferenceEquals(Str, null) && Equals(Str.m_Data);
	}
	public override bool Equals(object obj)
	{
		if (obj == null) return false;
		AStringEx compObj = obj as AStringEx;
		if (ReferenceEquals(compObj, null)) return false;

		return Equals(compObj);
	}
	public override int GetHashCode()
	{
		if (m_Data == null) return 0;
		int hashCode = 0;
		foreach (byte b in m_Data) hashCode = (hashCode * 31) + b;
		return hashCode;
	}

	public static AStringEx operator +(AStringEx str1, AStringEx str2)
	{
		return new AStringEx(str1, str2);
	}
	public static AStringEx operator +(string str1, AStringEx str2)
	{
		return new AStringEx(new AStringEx(str1), str2);
	}
	public static AStringEx operator +(AStringEx str1, string str2)
	{
		return new AStringEx(str1, new AStringEx(str2));
	}
	public static bool operator ==(AStringEx str1, AStringEx str2) { return object.Equals(str1, str2); }
	public static bool operator !=(AStringEx str1, AStringEx str2) { return !(str1 == str2); }

	public byte this[int n]
	{
		get { return m_Data[n]; }
		set { m_Data[n] = value; }
	}

	public void MakeUpper()
	{
		int iLen = Length;
		for(int i=0; i<iLen; ++i) m_Data[i] = ToUpperChar(m_Data[i]);
	}
	public void MakeLower()
	{
		int iLen = Length;
		for(int i=0; i<iLen; ++i) m_Data[i] = ToLowerChar(m_Data[i]);
	}

	public AStringEx Left(int n) { return Mid(0, n); }
	public AStringEx Right(int n)
	{
		int iFrom = Length - n;
		return Mid(iFrom, n);
	}
	public AStringEx Mid(int iFrom, int iNum) { return new AStringEx(m_Data, iFrom, iNum < 0 ? Length - iFrom : iNum); }

	public int Find(byte ch, int iStart = 0)
	{
		int i, iLen = Length;
		for(i = iStart; i < iLen; ++i)
			if (m_Data[i] == ch) return i;
		return -1;
	}
	public int ReverseFind(byte ch)
	{
		int iLen = Length;
		for(int i=iLen-1; i >= 0; --i)
			if (m_Data[i] == ch) return i;
		return -1;
	}

	public void TrimRight()
	{
	}

	public int ToInt() 
	{ 
		if (IsEmpty()) return 0;
		System.Text.Encoding enc = System.Text.Encoding.ASCII; 
		string str = enc.GetString(m_Data);
		return System.Convert.ToInt32(str);
	}
	public float ToFloat() 
	{ 
		if (IsEmpty()) return 0.0f;
		System.Text.Encoding enc = System.Text.Encoding.ASCII; 
		string str = enc.GetString(m_Data);
		return System.Convert.ToSingle(str, System.Globalization.CultureInfo.InvariantCulture);
	}

	public override string ToString()
	{
		if (IsEmpty()) return string.Empty;
		return System.Text.Encoding.ASCII.GetString(m_Data);
	}

	/// <summary>
	/// Returns a new copy with a trailing zero, e.g. "ab" gives {0x61,0x62,0}. An empty string
	/// gives an empty array with no terminator, and a null m_Data is replaced with an empty array
	/// first.
	/// </summary>
	public byte[] ToCString()
	{
		if (m_Data == null) m_Data = new byte[0];
		int iL = m_Data.Length;
		byte[] str = new byte[0];
		if (iL > 0)
		{
			str = new byte[iL + 1];
			for(int i = 0; i < iL; ++i) str[i] = m_Data[i];
			str[iL] = 0;
		}
		return str;
	}
	
	byte[] m_Data;
	public const byte CHAR_DIFF = 32;
};

using System;

//////////////////////////////////////////////////////////////////////////
//
//	class AScriptFile
//

public class AScriptFile
{

    public const int MAX_LINELEN = 2048;

    private byte[] tokenBuffer;
    private int tokenLength;
    public byte[] m_szToken;
    public byte[] pFileBuf;

    private Int64 pStart;
    private Int64 pEnd;
    private Int64 pCur;

    private Int64 iLine;


    public AScriptFile()
    {
        tokenBuffer = new byte[MAX_LINELEN];
    }

    /// <summary>
    /// Stops at the first differing byte or at dst's zero terminator and returns -1, 0 or 1, so
    /// each input needs a zero byte where its text ends. Example: "ab\0" against "ac\0" gives -1.
    /// </summary>
    public static int strcmp(byte[] src, byte[] dst)
    {
        int ret = 0;
        int src_index = 0;
        int dst_index = 0;

        while ((ret = src[src_index] - dst[dst_index]) == 0)
			if (dst[dst_index]==0)
				break;
			else
			{
				src_index++;
				dst_index++;
			}

        if (ret < 0)
            ret = -1;
        else if (ret > 0)
            ret = 1;

        return ret;
    }

    public bool Open(AFileImage pFile)
    {
        Int64 iSize = pFile.GetFileLength();
        int nRead = 0;
        if (iSize == 0)
            return true;

        // The extra byte holds a zero terminator, which also keeps the two-byte comment checks
        // inside the array when the cursor is on the last real byte.
        pFileBuf = new byte[iSize + 1];

        pFile.Read(pFileBuf, 0, (int)iSize, out nRead);
        pFileBuf[iSize] = 0x00;

        if (nRead != iSize)
            return false;

        pStart = 0;
        pCur = 0;
        pEnd = iSize;

        iLine = 0;

        return true;
    }

    public bool Open(AString szFile)
    {
        AFileImage pFile = new AFileImage();
        if (!pFile.Open(szFile, false))
        {
            pFile.Close();
            return false;
        }
        if (!Open(pFile))
        {
            pFile.Close();
            return false;
        }
        pFile.Close();
        return true;
    }

    /// <summary>
    /// Rewinds to the start of the buffer without rereading the file.
    /// </summary>
    public void ResetScriptFile()
    {
        pCur = 0;
        iLine = 0;
    }

    public bool GetNextToken(bool bCrossLine)
    {

        while (true)
        {
            while (pCur < pEnd)
            {
                // Bytes at or below 32, ';' and ',' are all separators, so none of them can start
                // a token.
                if (pFileBuf[pCur] > 32 && pFileBuf[pCur] != ';' && (pFileBuf[pCur] != ','))
                    break;
                if (pFileBuf[pCur++] == 0x0a)
                {
                    if (!bCrossLine)
                    {
                        // Steps back onto the line feed so that a later call with bCrossLine true
                        // sees it and counts the line.
                        pCur--;
                        return false;
                    }

                    iLine++;
                }
            }


            if (pCur >= pEnd)
                return false;

            // skip the comment
            if (pFileBuf[pCur] == '/' && pFileBuf[pCur + 1] == '/')
            {
                while (pCur < pEnd && pFileBuf[pCur] != 0x0A)
                    pCur++;
                if (pCur >= pEnd)
                    return false;
                // A '//' comment runs to the end of the line, so without bCrossLine there is no
                // token to return and the cursor stays on the line feed.
                if (!bCrossLine)
                    return false;
                pCur++;
                iLine++;
                continue;
            }
            else if (pFileBuf[pCur] == '/' && pFileBuf[pCur + 1] == '*')
            {
                // A block comment that spans a line feed is still consumed in full, but when
                // bCrossLine is false the call then reports no token.
                bool bCrossComment = false;
                pCur += 2;
                while (pFileBuf[pCur] != '*' || pFileBuf[pCur + 1] != '/')
                {
                    if (pCur >= pEnd)
                        return false;
                    if (pFileBuf[pCur] == 0x0A)
                    {
                        if (!bCrossLine)
                            bCrossComment = true;
                        iLine++;
                    }
                    pCur++;
                }
                pCur += 2;
                if (bCrossComment)
                    return false;
                continue;
            }
            break;
        }
        int nTokenIndex = 0;
        // Text inside double quotes or parentheses forms one token, blanks and commas included.
        // The closing delimiter is consumed but not stored, so "(1, 2) x" yields "1, 2".
        if (pFileBuf[pCur] == '\"' || pFileBuf[pCur] == '(')
        {
            char cSep;
            if (pFileBuf[pCur] == '\"')
                cSep = '\"';
            else
                cSep = ')';
            pCur++;
            while (pCur < pEnd && pFileBuf[pCur] != cSep)
            {
                // Tokens are capped at MAX_LINELEN - 1 bytes, leaving room for the terminator in
                // tokenBuffer.
                if (nTokenIndex >= MAX_LINELEN - 1)
                    return false;
                tokenBuffer[nTokenIndex++] = pFileBuf[pCur++];

            }
            pCur++;

        }
        else
        {
            while (pCur < pEnd && (pFileBuf[pCur] > 32 && pFileBuf[pCur] != (byte)';' && (pFileBuf[pCur] != (byte)',')))
            {
                if (nTokenIndex >= MAX_LINELEN - 1)
                    return false;

                tokenBuffer[nTokenIndex++] = pFileBuf[pCur++];
            }
        }


        // tokenBuffer keeps the zero-terminated form that strcmp in MatchToken needs, while
        // m_szToken gets an exact-length copy.
        tokenBuffer[nTokenIndex] = 0x00;
        tokenLength = nTokenIndex;
        m_szToken = new byte[nTokenIndex];
        for (int i = 0; i < nTokenIndex; ++i)
        {
            m_szToken[i] = tokenBuffer[i];
        }

        return true;
    }

    public bool PeekNextToken(bool bCrossLine)
    {
        Int64 nCur = pCur;
        Int64 nLine = iLine;
        bool bRet = GetNextToken(bCrossLine);

        pCur = nCur;
        iLine = nLine;
        return bRet;
    }

    /// <summary>
    /// Consumes tokens across lines until one equals szToken, leaving the cursor just after it.
    /// Case-sensitive matching goes through strcmp, so szToken must end in a zero byte.
    /// </summary>
    public bool MatchToken(byte[] szToken, bool bCaseSensitive)
    {
        while (GetNextToken(true))
        {
            if (bCaseSensitive)
            {
                if (strcmp(tokenBuffer, szToken)==0)
                    return true;
            }
            else
            {
                AString strSrc = AString.RefToBytes(m_szToken);
                if (strSrc.CompareNoCase(szToken) == 0)
                    return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Moves past the next line feed and counts one line, even when the buffer has already ended.
    /// </summary>
    public bool SkipLine()
    {
        while (pCur < pEnd)
        {
            if (pFileBuf[pCur++] == 0x0a)
                break;
        }
        iLine++;
        return true;
    }

    /// <summary>
    /// Converts whatever m_szToken holds after the call. When no new token is found, that is still
    /// the previous token.
    /// </summary>
    public float GetNextTokenAsFloat(bool bCrossLine)
    {
        GetNextToken(bCrossLine);
        string temp = string.Empty;
        for (int i=0;i<m_szToken.Length;++i)
        {
            temp += ((char)m_szToken[i]);
        }
        return Convert.ToSingle(temp, System.Globalization.CultureInfo.InvariantCulture);
    }

	public int GetNextTokenAsInt(bool bCrossLine)
	{
		GetNextToken(bCrossLine);
		string temp = string.Empty;
		for (int i=0;i<m_szToken.Length;++i)
		{
			temp += ((char)m_szToken[i]);
		}
		// Convert.ToInt32 parses with the current culture and throws FormatException for text that
		// is not an integer.
		return Convert.ToInt32(temp);
	}

	public string GetNextTokenAstring(bool bCrossLine)
	{
		GetNextToken(bCrossLine);
		string temp = string.Empty;
		for (int i=0;i<m_szToken.Length;++i)
		{
			temp += ((char)m_szToken[i]);
		}
		return temp;
	}

	/// <summary>
	/// PeekNextToken restores the cursor but keeps the new m_szToken, which is what lets this
	/// convert the peeked value.
	/// </summary>
	public float PeekNextTokenAsFloat(bool bCrossLine)
	{
		PeekNextToken(bCrossLine);
		string temp = string.Empty;
		for (int i=0;i<m_szToken.Length;++i)
		{
			temp += ((char)m_szToken[i]);
		}
		return Convert.ToSingle(temp, System.Globalization.CultureInfo.InvariantCulture);
	}
	
	public int PeekNextTokenAsInt(bool bCrossLine)
	{
		PeekNextToken(bCrossLine);
		string temp = string.Empty;
		for (int i=0;i<m_szToken.Length;++i)
		{
			temp += ((char)m_szToken[i]);
		}
		return Convert.ToInt32(temp);
	}

	public string PeekNextTokenAstring(bool bCrossLine)
	{
		PeekNextToken(bCrossLine);
		string temp = string.Empty;
		for (int i=0;i<m_szToken.Length;++i)
		{
			temp += ((char)m_szToken[i]);
		}
		return temp;
	}

    /// <summary>
    /// Reads the token left by the last Get or Peek call and does not move the cursor.
    /// </summary>
    public float CurrentTokenAsFloat(bool bCrossLine)
    {
        string temp = string.Empty;
        for (int i = 0; i < m_szToken.Length; ++i)
        {
            temp += ((char)m_szToken[i]);
        }
        return Convert.ToSingle(temp, System.Globalization.CultureInfo.InvariantCulture);
    }

    public int CurrentTokenAsInt(bool bCrossLine)
    {
        string temp = string.Empty;
        for (int i = 0; i < m_szToken.Length; ++i)
        {
            temp += ((char)m_szToken[i]);
        }
        return Convert.ToInt32(temp);
    }

    public string CurrentTokenAstring(bool bCrossLine)
    {
        string temp = string.Empty;
        for (int i = 0; i < m_szToken.Length; ++i)
        {
            temp += ((char)m_szToken[i]);
        }
        return temp;
    }
}

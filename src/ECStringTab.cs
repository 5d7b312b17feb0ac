public class ECStringTab {
	public ECStringTab()
	{
		m_strTable = new System.Collections.Hashtable();
	}
	public int size { get { return m_strTable.Count; } }

	/// <summary>
	/// A missing key or a value that is not byte[] makes the cast or the copy throw, and the catch
	/// turns that into null.
	/// </summary>
	public AString GetANSIString( int n )
	{
		try { return new AString((byte[])m_strTable[n]); } 
		catch (System.Exception) { return null; }
	}
	/// <summary>
	/// Turns each backslash-n pair into a real newline. A missing key gives "", since new
	/// string((char[])null) is empty, while a value that is not char[] gives null.
	/// </summary>
	public string GetWideString( int n )
	{
		try { return new string((char[])m_strTable[n]).Replace("\\n","\n"); }
		catch (System.Exception) { return null; }
	}

	/// <summary>
	/// After a successful load, later calls return true without reloading, even with another file
	/// or flag, until Release runs. IsUnicode is set before loading, so it keeps the new value even
	/// when loading fails.
	/// </summary>
	public bool Init(AString strFile, bool bUnicode)
	{
		if( m_bInit ) return true;

		IsUnicode = bUnicode;
		bool bval = bUnicode ?
			LoadWideStrings( strFile ) : 
			LoadANSIStrings( strFile );
		if(!bval) 
		{
			UnityEngine.Debug.Log(string.Format("Failed to open file {0}", strFile));
			return false;
		}
		m_bInit = true;
		return true;
	}

	public void  Release()
	{
		m_strTable.Clear();
		m_bInit = false;
	}
	
	public bool IsUnicode;
	bool		m_bInit;
	
	private bool LoadANSIStrings(AString strFile)
	{	
		AScriptFile ScriptFile = new AScriptFile();
		if (!ScriptFile.Open(strFile))
		{
			UnityEngine.Debug.Log(string.Format("Failed to open file: {0}", strFile));
			return false;
		}
		
		bool	bIndexExist=false;
		bool 	bError = true;
		
		while (ScriptFile.GetNextToken(true))
		{
			string token = ScriptFile.CurrentTokenAstring(true);
			if (token.Contains("#_index"))
				bIndexExist = true;
			else if (token.Contains("#_begin"))
			{
				bError = false;
				break;
			}
		}
		
		// A file with no "#_begin" token loads no strings yet still reports success.
		if (bError)
			return true;

		// The indexed layout alternates keys and values, e.g. `1 "Hi" 2 "Yo"` stores 1→Hi and
		// 2→Yo. A repeated index makes Hashtable.Add throw ArgumentException.
		if (bIndexExist)
		{
			while (ScriptFile.PeekNextToken(true))
			{
				int index = ScriptFile.GetNextTokenAsInt(true);
				ScriptFile.GetNextToken(false);
				m_strTable.Add(index, ScriptFile.m_szToken);
			}
		}
		else
		{
			int n= 0;
			while (ScriptFile.GetNextToken(true))
			{
				m_strTable.Add(n++, ScriptFile.m_szToken);
			}
		}		
		

		return true;
	}
	
	/// <summary>
	/// Follows the same steps as LoadANSIStrings but through AWScriptFile, so the stored values are
	/// char[] tokens, which is the type GetWideString casts to.
	/// </summary>
	private bool LoadWideStrings(AString strFile)
	{
		AWScriptFile ScriptFile = new AWScriptFile();
		if (!ScriptFile.Open(strFile))
		{
			UnityEngine.Debug.Log(string.Format("Failed to open file: {0}", strFile));
			return false;
		}

		bool	bIndexExist=false;
		bool 	bError = true;
		
		while (ScriptFile.GetNextToken(true))
		{
			string token = ScriptFile.CurrentTokenAstring(true);
			if (token.Contains("#_index"))
				bIndexExist = true;
			else if (token.Contains("#_begin"))
			{
				bError = false;
				break;
			}
		}
		
		if (bError)
			return true;

		if (bIndexExist)
		{
			while (ScriptFile.PeekNextToken(true))
			{
				int index = ScriptFile.GetNextTokenAsInt(true);
				// Reading the value without crossing lines means a value on the next line fails
				// this read, and m_szToken then still holds the key's text.
				ScriptFile.GetNextToken(false);
				m_strTable.Add(index, ScriptFile.m_szToken);
			}
		}
		else
		{
			int n= 0;
			while (ScriptFile.GetNextToken(true))
			{
				m_strTable.Add(n++, ScriptFile.m_szToken);
			}
		}
		
		return true;
	}
	
	System.Collections.Hashtable m_strTable;
	
};


public class AWScriptFile {
/// <summary>
/// Tokens are capped at MAX_LINELEN - 1 chars so tokenBuffer keeps room for its '\0'. A longer
/// token makes GetNextToken return false.
/// </summary>
public const int MAX_LINELEN = 2048;


char[] tokenBuffer;
int tokenLength;

public char[] m_szToken;


public char[] pFileBuf;


/// <summary>
/// pCur is the index of the next unread char, pEnd is the char count where the '\0' sits, and iLine
/// counts the newlines passed.
/// </summary>
long pStart;
long pEnd;
long pCur;
long iLine;

public AWScriptFile()
{
	tokenBuffer = new char[MAX_LINELEN];
}

//  返回值与c语言的strcmp函数相同 到"\0"结束
public static int strcmp(char[] src, char[] dst)
{
        int ret = 0;
        int p1 = 0;
        int p2 = 0;

        // Stops at the first difference or when both arrays reach '\0' together. Both arrays need
        // a '\0' within bounds or indexing throws.
        while(((ret = src[p1] - dst[p2])==0)  && (dst[p2] != '\0'))
        {
                p1++;
                p2++;
        }

        if(ret < 0)
        {
                ret = -1 ;
        }
        else if (ret > 0)
        {
                ret = 1 ;
        }

        return  ret;
}



public bool Open(AFileImage pFile)
{
	long iLength = pFile.GetFileLength();
	int dwReadLen = 0;
	// An empty file returns true without a buffer, and with pCur and pEnd both 0, GetNextToken
	// then returns false at once.
	if (iLength == 0)
	{
		return true;
	}
	// allocate memory for read
	byte[] pFileContent = new byte[iLength];
	pFile.Read(pFileContent, 0, (int)iLength, out dwReadLen);
	
	pFileBuf = new char[iLength/2 + 1];
	for(int i =0; i<iLength/2; i++)
	{
		// Each byte pair becomes one char, low byte first, e.g. 0x41,0x00 gives 'A'. An odd
		// trailing byte is dropped.
		pFileBuf[i] = (char)(pFileContent[i*2]+pFileContent[i*2+1]*256);

		
	}
	
	if (dwReadLen != iLength)
	{
		return false;
	}

	pStart = 0;
	pCur = 0;
	// A leading 0xFF byte, as in the byte-order mark 0xFF 0xFE, makes reading start at char 1.
	if(pFileContent[0] == 0xff)
		pCur = 1;
	
	pEnd = iLength/2;
	iLine = 0;
	// The terminator keeps lookahead at pFileBuf[pCur+1] in bounds when the cursor is on the last
	// char.
	pFileBuf[pEnd] = '\0';

	return true;

}


public bool Open(AString szFile)
{
	// Create AFileImage itself
	AFileImage pFile = new AFileImage();

	//	Open this file
	if (!pFile.Open(szFile, false))
	{
		pFile.Close();
		return false;
	}

	//	Open file image
	if (!Open(pFile))
	{
		pFile.Close();
		return false;
	}

	pFile.Close();

	return true;
}


public void ResetScriptFile()
{
	// Rewinds to char 0, so a leading byte-order-mark char is read again.
	pCur = 0;
	iLine = 0;
}

//如果找到返回true 否则返回false
public bool GetNextToken(bool bCrossLine)
{
	int i;

	while (true)
	{
		while (pCur < pEnd)
		{
			if (pFileBuf[pCur] > ' ' && pFileBuf[pCur] != ';' && pFileBuf[pCur] != ',') break;
			if (pFileBuf[pCur++] == '\n')
			{
				if (!bCrossLine)
				{
					// With bCrossLine false, the cursor stays on the '\n' so the next call sees
					// the same line break.
					pCur--;
					return false;
				}
				iLine++;
			}
		}

		//	Is file end ?
		if (pCur >= pEnd) return false;

		//	Check comment
		if (pFileBuf[pCur] == '/' && pFileBuf[pCur+1] == '/')
		{
			while (pCur < pEnd && pFileBuf[pCur] != '\n') pCur++;
			if (pCur >= pEnd)  return false;
			if (!bCrossLine) return false;
			pCur++;	iLine++;
			continue;
		}

		//	Check comment
		if (pFileBuf[pCur] == '/' && pFileBuf[pCur+1] == '*')
		{
			bool bFoundNewLine = false;
			pCur += 2;
			while (pFileBuf[pCur] != '*' || pFileBuf[pCur+1] != '/')
			{
				if (pCur >= pEnd) return false;
				if (pFileBuf[pCur]=='\n')
				{
					if (!bCrossLine) bFoundNewLine = true;
					iLine++;
				}
				pCur++;
			}
			pCur += 2;
			// A block comment that spans a line break still fails a same-line read, but the cursor
			// has already moved past it.
			if (bFoundNewLine) return false;
			continue;
		}

		break;
	}
	
	// Fill it
	i = 0;
	// A quoted or parenthesised token runs to the next '"' or ')' and may hold spaces, separators
	// and newlines. The delimiters are dropped and there is no nesting, e.g. "(a(b)c)" gives
	// "a(b".
	if (pFileBuf[pCur] == '"' || pFileBuf[pCur] == '(')
	{
		char terminator;
		if (pFileBuf[pCur] == '"') terminator = '\"'; else terminator = ')';
		pCur++;
		while ((pCur < pEnd) && (pFileBuf[pCur] != terminator))
		{
			if (i >= MAX_LINELEN - 1) return false;
			tokenBuffer[i++] = pFileBuf[pCur++];
		}
		pCur++;
	}
	else
	{
		// A plain token stops at any char up to ' ', ';' or ',', e.g. "abc;def" gives "abc".
		while ((pCur < pEnd) && (pFileBuf[pCur] > ' ' && pFileBuf[pCur] != ';' && pFileBuf[pCur] != ','))
		{
			if (i >= MAX_LINELEN - 1) return false;
			tokenBuffer[i++] = pFileBuf[pCur++];
		}
	}

	tokenBuffer[i] = '\0';
	tokenLength = i;
	
	m_szToken = new char[i];
	for(int z=0;z<i;++z)
		m_szToken[z] = tokenBuffer[z];	
	
	return true;
}

//如果有找返回true 否则返回false 当无后续项时,返回false
public bool PeekNextToken(bool bCrossLine)
{
	//	Backup position information
	long pCurBak = pCur;
	long iLineBak = iLine;

	//	Match a token
	bool bRet = GetNextToken(bCrossLine);

	//	Restore position information
	pCur = pCurBak;
	iLine = iLineBak;

	return bRet;
}

/// <summary>
/// Consumes tokens up to and including the match. The case-sensitive path compares tokenBuffer
/// through strcmp, and the other path narrows both to bytes and folds ASCII case only.
/// </summary>
public bool MatchToken(char[] szToken, bool bCaseSensitive)
{
	while (GetNextToken(true))
	{
		if (bCaseSensitive)
		{
			if (strcmp(tokenBuffer, szToken) == 0) return true;
		}
		else
		{
			AString str1 = new AString(szToken);
			AString str2 = new AString(m_szToken);
			
			if (str1.CompareNoCase(str2.AnsiStr) == 0)
				return true;
		}		
	}
	
	return false;
}

/// <summary>
/// Moves past the next '\n' or to the end, always adds one line and returns true.
/// </summary>
public bool SkipLine()
{
	while( pCur < pEnd )
	{
		if( '\n' == pFileBuf[pCur++])
			break;
	}
	iLine ++;
	return true;
}

/// <summary>
/// When no token is found, the previous token's text is parsed. The invariant culture makes '.' the
/// decimal separator.
/// </summary>
public float GetNextTokenAsFloat(bool bCrossLine)
{
	GetNextToken(bCrossLine);
	
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];	
	
	return System.Convert.ToSingle(holdString, System.Globalization.CultureInfo.InvariantCulture);
}

public int GetNextTokenAsInt(bool bCrossLine)
{
	GetNextToken(bCrossLine);
	
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];	
	
	return System.Convert.ToInt32(holdString);
}

public string GetNextTokenAstring(bool bCrossLine)
{
	GetNextToken(bCrossLine);
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];
	return holdString;
}
	
public float PeekNextTokenAsFloat(bool bCrossLine)
{
	PeekNextToken(bCrossLine);
	
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];
	
	return System.Convert.ToSingle(holdString, System.Globalization.CultureInfo.InvariantCulture);
}
	
public int PeekNextTokenAsInt(bool bCrossLine)
{
	PeekNextToken(bCrossLine);
	
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];
	
	return System.Convert.ToInt32(holdString);
}
	
public string PeekNextTokenAstring(bool bCrossLine)
{
	PeekNextToken(bCrossLine);
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];
	return holdString;
}

/// <summary>
/// bCrossLine is ignored here, and the last token read or peeked is parsed.
/// </summary>
public float CurrentTokenAsFloat(bool bCrossLine)
{
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];
	
	return System.Convert.ToSingle(holdString, System.Globalization.CultureInfo.InvariantCulture);
}

public int CurrentTokenAsInt(bool bCrossLine)
{
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];
	
	return System.Convert.ToInt32(holdString);
}
		
public string CurrentTokenAstring(bool bCrossLine)
{
	string holdString=string.Empty;
	for(int i=0;i<m_szToken.Length;++i)
		holdString +=m_szToken[i];
	return holdString;
}

	
};

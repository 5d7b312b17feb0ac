/*
 * Loads INI-style text held as raw bytes into an in-memory list of sections, answers typed lookups
 * against it, and writes it back out. Open reads the whole file image into a buffer. ParseFile
 * splits that buffer at line-feed bytes, and ParseLine turns each line into a comment entry, a
 * section header, or a key/value pair appended to the section most recently opened by a header.
 * Comment lines are stored as sections flagged IsComment, so they keep their position when saved.
 * Getters return their defaults until a file has been parsed, while the Write methods go through
 * GetKey, which creates missing sections and keys that either Save overload then persists.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

using UnityEngine;



/// <summary>
/// Sections and keys are found by case-insensitive comparison in list order, so where names repeat,
/// the earliest entry wins.
/// </summary>
public class AIniFile
{
	/// <summary>
	/// Set only after a non-empty file has been read and parsed. Close clears it, and Open refuses
	/// to load again while it is set.
	/// </summary>
	protected bool		_isOpened;
	/*	Name of currently opened section in IniFile
	 */
	protected s_SECTION	_curSect;
	/// <summary>
	/// Every section and comment line, in the order they appeared in the file. Save writes them
	/// back in this same order.
	/// </summary>
	protected List<s_SECTION> _sects = new List<s_SECTION>();

	public AIniFile()
	{
		_isOpened	= false;
		_curSect	= null;
	}
	
	/// <summary>
	/// Runs on the finalizer thread and only drops the in-memory sections.
	/// </summary>
	~AIniFile()
	{
		if(_isOpened)
		{
			Close();
		}
	}
	/// <summary>
	/// Wraps the name in an AFileImage, parses it through Open(AFileImage) and closes the image on
	/// every path, whether or not parsing succeeded.
	/// </summary>
	public bool Open(byte[] szFile)
    {
        AFileImage pFile = new AFileImage();
        if (!pFile.Open(szFile, true))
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
	public bool Open(AFileImage file)
	{
		if(_isOpened)
			return false;		// Already an ini file had been opened
		// A zero-length file returns true but leaves _isOpened false, so later reads fall back to
		// their defaults.
		Int64 size = file.GetFileLength();
        if (size == 0)
            return true;			// File is not available or has a wrong size.

		byte[] buf = new byte[size];
		if(buf == null)
		{
			return true;	// Out of Memory
		}

		int nRead;
		// A short read is handled like an empty file: true is returned, nothing is parsed, and
		// _isOpened stays false.
		if( !file.Read(buf, 0, (int)size, out nRead) || nRead != size)
		{
			buf = null;
			return true;
		}

		// Key lines before the first [section] header are dropped, because ParseLine only stores
		// keys into _curSect.
		_curSect = null;

		if(!ParseFile(buf, (uint)size))
		{

		}

		buf = null;

		_isOpened = true;			// Successfully opened.
		return true;
	}
	/// <summary>
	/// Empties the section list and clears _isOpened so that Open can load another file. Edits not
	/// yet saved are lost.
	/// </summary>
	public void Close()
    {
        for (int i = 0; i < _sects.Count(); i++)
        {
            s_SECTION p_sect = _sects[i];
            for (int j = 0; j < p_sect.Keys.Count(); j++)
                p_sect.Keys[j] = null;
            _sects[i] = null;
        }
        _sects.Clear();
        _isOpened = false;
    }

	// Save the buffered ini file into the disk file.
	public bool Save(string szFile)
	{
        // Truncate mode empties the existing file first. The StreamWriter below then appends to
        // the now-empty file.
        System.IO.FileStream fs = new System.IO.FileStream(szFile, System.IO.FileMode.Truncate, System.IO.FileAccess.Write, System.IO.FileShare.Write);
        if(fs == null) return false;
        fs.Close();
        // Latin1 maps each byte to one char and back, so code page 936 text is written unchanged.
        StreamWriter streamWriter = new StreamWriter(szFile, true, System.Text.Encoding.Latin1);
        int i, j;
        string strLine;
        Encoding encoding = Encoding.Latin1;
        for (i = 0; i < _sects.Count; i++)
        {
            s_SECTION pSection = _sects[i];
            
            // Comment entries hold the whole line, including its leading ';', so they are written
            // back unchanged.
            if (pSection.IsComment)
            {
                streamWriter.WriteLine(encoding.GetString(pSection.Name.AnsiStr));
            }
			else
            {
                strLine = "[" + encoding.GetString(pSection.Name.AnsiStr) + "]";
                streamWriter.WriteLine(strLine);
                for (j = 0; j < pSection.Keys.Count; j++)
                {
                    s_KEY key = pSection.Keys[j];
                    // Keys are written as "key = value". On reload, ParseLine trims around the '='
                    // and ParseValue skips the leading blanks, so the added spaces do not end up
                    // in names or values.
                    strLine = encoding.GetString(key.Key.AnsiStr) + " = " + encoding.GetString(key.Value.AnsiStr);
                    streamWriter.WriteLine(strLine);
                }
                // A blank line separates each section from the next.
                streamWriter.Write('\n');
			}
		}
        streamWriter.Close();
		return true;
	}

	/// <summary>
	/// Uses the same layout as Save(string), but builds each line as an AString and writes its raw
	/// bytes to an AFile the caller has already opened and will close.
	/// </summary>
	public bool Save(AFile pFile)
	{
		int i, j;
		AString strLine, newLine = new AString("\n", true);
		for (i = 0; i < _sects.Count; i++)
		{
			s_SECTION pSection = _sects[i];
			if (pSection.IsComment)
			{
				strLine = pSection.Name + "\n";
				pFile.Write(strLine.AnsiStr, 0, strLine.Length);
			}
			else
			{
				strLine = "[" + pSection.Name + "]\n";
				pFile.Write(strLine.AnsiStr, 0, strLine.Length);
				for (j = 0; j < pSection.Keys.Count; j++)
				{
					s_KEY pKey = pSection.Keys[j];
					strLine = pKey.Key + " = " + pKey.Value + "\n";
					pFile.Write(strLine.AnsiStr, 0, strLine.Length);
				}
				pFile.Write(newLine.AnsiStr, 0, newLine.Length);
			}
		}
		return true;
	}

	/// <summary>
	/// Only a missing key or an unopened file gives iDefault. A key that exists always returns
	/// whatever AString.ToInt makes of its text.
	/// </summary>
	public int GetValueAsInt(byte[] szSect, byte[] szKey, int iDefault)
    {
        if (!_isOpened)
        {
            return iDefault;
        }
        AString strTemp = SearchValue(szSect, szKey);
        if (strTemp != null)
            return strTemp.ToInt();
        else
            return iDefault;
    }

    /// <summary>
    /// On a hit, this returns the stored AString object itself, the same reference the section's
    /// key holds.
    /// </summary>
    public AString GetValueAsString(byte[] szSect, byte[] szKey, byte[] szDefault = null)
    {
        if (!_isOpened)
        {
            return new AString(szDefault);
        }
        AString strTemp = SearchValue(szSect, szKey);
        if (strTemp != null)
            return strTemp;
        else
            return new AString(szDefault);
    }

    public float GetValueAsFloat(byte[] szSect, byte[] szKey, float fDefault)
    {
        if (!_isOpened)
        {
            return fDefault;
        }
        AString strTemp = SearchValue(szSect, szKey);
        if (strTemp != null)
            return strTemp.ToFloat();
        else
            return fDefault;
    }

    /// <summary>
    /// GetKey creates the section and key when they are absent, so writes succeed whether or not a
    /// file was opened. The value reaches disk only through Save.
    /// </summary>
    public bool WriteIntValue(byte[] szSect, byte[] szKey, int iValue)
    {
        s_KEY pKey = GetKey(szSect, szKey);
        if (pKey == null)
            return false;
        pKey.Value = new AString(iValue.ToString(), true);
        return true;
    }

    public bool WriteStringValue(byte[] szSect, byte[] szKey, byte[] szValue)
    {
        s_KEY pKey = GetKey(szSect, szKey);
        if (pKey == null)
            return false;
        pKey.Value = AString.RefToBytes(szValue);
        return true;
    }

    public bool WriteFloatValue(byte[] szSect, byte[] szKey, float fValue)
    {
        s_KEY pKey = GetKey(szSect, szKey);
        if (pKey == null)
            return false;
        // InvariantCulture writes '.' as the decimal separator regardless of the current locale.
        pKey.Value = new AString(fValue.ToString(System.Globalization.CultureInfo.InvariantCulture), true);
        return true;
    }

    /// <summary>
    /// Splits the value on commas and on bytes at or below 32 (spaces, tabs, line ends) and
    /// converts one token per slot of pBuf. Example: "10, 20,30" with iNumInt 3 fills 10, 20, 30.
    /// With iNumInt 4, the fourth search reaches the end and false is returned, although the first
    /// three slots are already written. Tokens beyond iNumInt are ignored.
    /// </summary>
    public bool GetValueAsIntArray(byte[] szSect, byte[] szKey, int iNumInt, int[] pBuf)
    {
        int i;
        if (!_isOpened)
        {
            return false;
        }
        AString strTemp = SearchValue(szSect, szKey);
        if (strTemp == null)
            return false;
        int nCur = 0;
        int nEnd = nCur + strTemp.Length;
        for (i = 0; i < iNumInt; i++)
        {
            while (nCur < nEnd && (strTemp[nCur] <= 32 || strTemp[nCur] == ','))
                nCur++;
            if (nCur >= nEnd)
                return false;
            int pStart = nCur;
            while (nCur < nEnd && (strTemp[nCur] > 32 && (strTemp[nCur] != ',')))
                nCur++;
            AString strTemp1 = new AString(strTemp.AnsiStr, pStart, nCur - pStart);
            pBuf[i] = strTemp1.ToInt();

        }

        return true;
    }

    /// <summary>
    /// Uses the same tokenizing as GetValueAsIntArray, converting each token with AString.ToFloat.
    /// </summary>
    public bool GetValueAsFloatArray(byte[] szSect, byte[] szKey, int iNumFloat, float[] pBuf)
    {
        int i;

        if (!_isOpened)
        {
            return false;
        }
        AString strTemp = SearchValue(szSect, szKey);
        if (strTemp == null)
            return false;
        int nCur = 0;
        int nEnd = nCur + strTemp.Length;
        for (i = 0; i < iNumFloat; i++)
        {
            while (nCur < nEnd && (strTemp[nCur] <= 32 || strTemp[nCur] == ','))
                nCur++;
            if (nCur >= nEnd)
                return false;
            int pStart = nCur;
            while (nCur < nEnd && (strTemp[nCur] > 32 && (strTemp[nCur] != ',')))
                nCur++;
            AString strTemp1 = new AString(strTemp.AnsiStr, pStart, nCur - pStart);
            pBuf[i] = strTemp1.ToFloat();
        }

        return true;
    }

    /// <summary>
    /// ARectI is a struct, so it is passed by reference to be filled.
    /// </summary>
    public bool GetValueAsIntRect(byte[] szSect, byte[] szKey, ref ARectI pRect)
    {
        // Reads left, top, right and bottom in that order. If fewer than four numbers are found,
        // pRect is left unchanged.
        int[] buf = new int[4];

        if (!GetValueAsIntArray(szSect, szKey, 4, buf))
            return false;

        pRect.SetRect(buf[0], buf[1], buf[2], buf[3]);
        return true;
    }

    /// <summary>
    /// Any nonzero integer reads as true. A missing key yields bDefault, passed through as 1 or 0.
    /// </summary>
    public bool GetValueAsBoolean(byte[] szSect, byte[] szKey, bool bDefault)
    {
        return GetValueAsInt(szSect, szKey, bDefault ? 1 : 0) != 0;
    }

	/************************************************************************/
	/* Protected Methods														*/
	/************************************************************************/
	protected bool ParseFile(byte[] buf, uint length)
	{
        // Walks the buffer one line at a time. Each slice given to ParseLine includes its trailing
        // line feed, and the loop stops when GetLineLength returns 0 at the end of the buffer.
        byte[] pCur = buf;	// current pointer
		uint lineLength;
        uint nCurIndex = 0;
		while (true)
		{
            lineLength = GetLineLength(pCur, nCurIndex, length);
			if (lineLength == 0)
				break;

            ParseLine(pCur, nCurIndex, nCurIndex + lineLength);
            nCurIndex += lineLength;
		}
		return true;
	}

    /// <summary>
    /// Counts bytes from curIndex up to and including the next line feed, or up to endIndex if
    /// there is none. Example: for "a=1\nb" it returns 4 from index 0, 1 from index 4 and 0 from
    /// index 5.
    /// </summary>
    protected uint GetLineLength(byte[] pLine, uint curIndex, uint endIndex)
    {
        uint nLength = 0;
        while (curIndex < endIndex && pLine[curIndex] != 0x0A)
        {
            curIndex++;
            nLength++;
        }
        if (curIndex < endIndex && pLine[curIndex] == 0x0A)
            nLength++;
        return nLength;
    }

    /// <summary>
    /// Skips leading bytes at or below 32, then classifies the line by its first visible byte: ';'
    /// starts a comment, '[' a section header, and anything else is read as key=value for the
    /// current section.
    /// </summary>
    protected void ParseLine(byte[] pLine, uint startIndex, uint endIndex)
	{

        uint pCur = startIndex;	// current pointer
        uint pTemp = pCur;	// Temp pointer for token extract
		while( pCur < endIndex)
		{
			if( pLine[pCur] > 32)
				break;
            pCur++;
		}
        if (pCur >= endIndex)
            return;
		
		//
		//Comment Line?
		//
        if (pLine[pCur] == ';')
		{
			pTemp = pCur;
			while( pCur < endIndex && pLine[pCur] != 0x0A)		// parse comment to end of line
                pCur++;

            // The comment text starts at the ';' itself and runs up to the line feed.
            AString strName = new AString(pLine, (int)pTemp, (int)(pCur - pTemp));
            strName.TrimRight();
            AddSection(true, strName);
			return;
		}
		
        if (pLine[pCur] == '[')
		{
            // Header text stops at the first ']' and anything after it on the line is ignored. A
            // header without ']' is skipped entirely, leaving the previous section current.
            pCur = pTemp = pCur + 1;
            while (pCur < endIndex && pLine[pCur] != ']')
                pCur++;
			// Unmatched marker existing.
            if (pCur >= endIndex)
                return;

            AString strName = new AString(pLine, (int)pTemp, (int)(pCur - pTemp));
            strName.TrimRight();
			// Create new section
            _curSect = AddSection(false,strName);
			return;
		}

		// Key lines with no preceding header have no section to join and are discarded.
		if(_curSect == null)
			return;
		
		// Buffering the key.	
		pTemp = pCur;
		while( pCur < endIndex && pLine[pCur] != '=' )
			pCur++;
        // Lines without an '=' are ignored.
        if (pCur >= endIndex || pLine[pCur] != '=')
            return;
        // Leading blanks were skipped above and trailing ones are trimmed here, so only inner
        // spaces stay in the key name.
        AString strKey = new AString(pLine, (int)pTemp, (int)(pCur - pTemp));
        strKey.TrimRight();
        s_KEY pKey = CreateKey(strKey);
		pKey.Key = strKey;
		
        // A key whose value is empty after skipping blanks and commas is not stored, so lookups
        // for it return the caller's default.
        if (ParseValue(pKey, pLine, pCur + 1, endIndex))
        {
			_curSect.Keys.Add(pKey) ;
        }
		else
			pKey=null;

	}

    /// <summary>
    /// Skips leading bytes at or below 32 and commas (0x2c), then takes the rest of the line,
    /// including any ';' text, as the value and trims its right end. Example: for "k = ,5 ;x" the
    /// value starts at "5" and keeps " ;x".
    /// </summary>
    protected bool ParseValue(s_KEY pKey, byte[] pBuf, uint startIndex, uint endIndex)
    {
        uint pCur = startIndex;
        for (; pCur < endIndex; pCur++)
        {
            if (pBuf[pCur] > 32 && pBuf[pCur] != 0x2c)
                break;
        }
        if (pCur >= endIndex)
            return false;

        pKey.Value = new AString(pBuf, (int)pCur, (int)(endIndex - pCur));
        pKey.Value.TrimRight();
        return true;
    }

    /// <summary>
    /// Appends at the end of _sects, so sections added by GetKey after loading are saved after
    /// everything read from the file.
    /// </summary>
    protected s_SECTION AddSection(bool bComment, AString strName)
    {
		s_SECTION pSection = new s_SECTION();
		if(pSection == null)
			return null;
        pSection.IsComment = bComment;
        pSection.Name = strName;
		_sects.Add(pSection);
		return pSection;
	}
    protected s_KEY CreateKey(AString strKey)
    {
		s_KEY pKey = new s_KEY();
		if(pKey == null) return null;
        pKey.Key = strKey;
		return pKey;
	}
	/*	Find a key in .ini file */
	// Local Search meatods.
	protected AString SearchValue(byte[] szSect, byte[] szKey)
	{
		// Checks every non-comment section whose name matches, in order, and returns the first
		// matching key's value. Null means no such key exists in any of those sections.
		for(int i = 0; i < _sects.Count; i++)
		{
			s_SECTION pSection = _sects[i];
			if(pSection.IsComment) continue;
			if(pSection.Name.CompareNoCase(szSect) == 0)
			{
				for(int j = 0; j < pSection.Keys.Count; j++)
				{
					s_KEY pKey = pSection.Keys[j];
					if( pKey.Key.CompareNoCase(szKey) == 0)
					{
						return pKey.Value;
					}
				}
			}
		}
		return null;
	}
	protected s_SECTION SearchSection(byte[] szSect)
    {
		// Returns only the first matching non-comment section, which is where all writes go.
		for(int i = 0; i < _sects.Count; i++)
		{
			s_SECTION pSection = _sects[i];
			if(pSection.IsComment) continue;
			if(pSection.Name.CompareNoCase(szSect) == 0)
				return pSection;
		}
		return null;
	}
	private s_KEY SearchKey(s_SECTION pSection, byte[] szKey)
    {
        for (int j = 0; j < pSection.Keys.Count; j++)
        {
            s_KEY pKey = pSection.Keys[j];
            if (pKey.Key.CompareNoCase(szKey) == 0)
                return pKey;
        }
        return null;
    }
	/// <summary>
	/// Find-or-create: a missing section is appended, and a missing key is added with a null Value,
	/// which the Write methods fill at once.
	/// </summary>
	private s_KEY GetKey(byte[] szSect, byte[] szKey)
	{
		s_SECTION pSection = SearchSection(szSect);
		if(pSection == null)
		{
            AString strTemp;
            strTemp = new AString(szSect);
			pSection = AddSection(false, strTemp);
		}

		s_KEY pKey = SearchKey(pSection, szKey);
		if(pKey == null)
		{
			pKey = CreateKey(new AString(szKey));
			pSection.Keys.Add(pKey);
		}
		return pKey;
	}

	/*	Key & Section structure in .ini file
	*/
	public class s_KEY
	{
		public AString Key;
		public AString Value;
	}

	/// <summary>
	/// For comment entries, Name holds the full comment line and Keys stays empty.
	/// </summary>
	public class s_SECTION
	{
		public bool IsComment;
		public AString Name;
		public List<s_KEY> Keys = new List<s_KEY>();
	}
}

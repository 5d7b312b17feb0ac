using System;
using UnityEngine;
using System.IO;

public class AFile : AFileBase
{
	// Flags than can be set to \a dwFlags to opencall AFile::Open()
	public const uint AFILE_OPENEXIST = 0x00000001;			// Open a file, if it does not exist then fail
	public const uint AFILE_CREATENEW	= 0x00000002;			// Create a new file, if there has been a same-named file, then overwrite it.
	public const uint AFILE_OPENAPPEND	= 0x00000004;			// Open a file and append
   public const uint AFILE_BINARY		= 0x00000010;			// Open in source format

   public const uint AFILE_LINEMAXLEN = 2048;
   public const uint AMAX_PATH = 260;

   // 文件
   private FileStream m_File;
	protected string m_szFilePath;
	protected bool m_bHasOpened;
#region Construction/Destruction
	private AFile(){}
    #endregion
	// 文档的路径属性，只读勿写
	public string FilePath {
		get {
			return m_szFilePath;
		}
	}

	/// <summary>
	/// dwFlags must equal one constant exactly; combinations such as OPENEXIST|BINARY return false.
	/// An open file is closed first, and on failure the object is left closed.
	/// </summary>
	public bool Open( string strFullPath, uint dwFlags )
	{

	    if (m_bHasOpened) {
	        this.Close();
        }

        FileMode mode;


        if (dwFlags == AFILE_OPENEXIST)
	        mode = FileMode.Open;
	    else if (dwFlags == AFILE_CREATENEW)
	        mode = FileMode.Create;
	    else if (dwFlags == AFILE_OPENAPPEND)
	        mode = FileMode.Append;
	    else
	        return false;
        try
	    {
	        // Without an access argument, Append opens write-only and the other modes open
	        // read-write, so Read fails on an appended file.
	        m_File = File.Open(strFullPath, mode);//打开文件
	    }
	    catch
	    {
	        return false;
	    }

        m_szFilePath = String.Copy(strFullPath);
        m_bHasOpened = true;

		return m_bHasOpened;
	}


	/// <summary>
	/// Works when nothing is open and always returns true.
	/// </summary>
	public bool Close()
	{

	    if(m_File != null)
        {
            m_File.Close();
            m_File = null;
        }

		m_szFilePath = null;
		m_bHasOpened = false;

		return true;
	}

	//读文件
	public bool Read( byte[] pBuffer, int offset, int count, out int nReadLength)
	{
	    // May read fewer than count bytes, and 0 means end of file; the return value is always
	    // true, and stream exceptions propagate.
	    nReadLength = m_File.Read(pBuffer,offset, count);
		return true;
	}

	public bool ReadString(out AString str)
	{
	    // Expects a 4-byte little-endian length followed by that many bytes; ReadBytes returns
	    // fewer at end of file. The reader is not disposed because that would close m_File.
	    BinaryReader br = new BinaryReader(m_File);
	    int length = br.ReadInt32();
	    str = AString.RefToBytes(br.ReadBytes(length));
		return true;
	}

	//文件写
	public bool Write(byte[] pBuffer, int offset, int count)
	{
        m_File.Write(pBuffer, offset, count);
        return true;
	}


    public long GetPos()
    {
        return this.m_File.Position;
    }

    public bool Seek(long lOffset, SeekOrigin origin)
    {
        m_File.Seek(lOffset, origin);
        return true;
    }

   public bool ResetPointer()
	{
        this.Seek(0, SeekOrigin.Begin);
        return true;
	}

    public long GetFileLength()
    {
        return m_File.Length;
    }

    public bool Flush()
    {
        m_File.Flush();
        return true;
    }
}

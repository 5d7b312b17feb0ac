/*
 * Loads a whole file into a native buffer through the native file layer, then parses it with a
 * cursor (m_nCurPtr) that each read moves forward. Open fills m_FileImage and m_nFileLength, and
 * for binary files it skips a leading 4-byte marker when one is present. Close hands the buffer
 * back to the native side and resets the state, and the finalizer calls Close if the image is
 * still open. Typed reads check the bytes left before copying and leave the cursor in place when
 * too few remain. The array and reflection readers are built on ReadGeneric and ReadStructure, so
 * they share that cursor and its bounds.
 */
using System;
using System.IO;
using UnityEngine;

public class AFileImage : AFileBase
{
    [System.Runtime.InteropServices.DllImport("AngelicaMobile", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
    public static extern int AFilePackage_Uncompress(byte[] pCompressedBuffer, uint dwCompressedLength,
   byte[] pFileBuffer, out uint pdwFileLength);
	public AFileImage()
	{
	}

	public bool IsEOF()
	{
		// The end is reached once the cursor equals the length, so an empty file (length 0) is at
		// EOF right after Open.
		return (m_nCurPtr >= m_nFileLength);
	}

	public byte[] GetBuffer()
	{
		// Copies the whole image whatever the cursor is, and the managed copy stays usable after
		// Close releases the native buffer.
		byte[] newBuffer = new byte[m_nFileLength];
		System.Runtime.InteropServices.Marshal.Copy(m_FileImage, newBuffer, 0, m_nFileLength);
		return newBuffer;
	}

	public Stream GetStream()
	{
	   // Unlike GetBuffer, this passes the native pointer itself rather than a managed copy.
	   return new IntPtrStream(m_FileImage, m_nFileLength);
	}

	public AString GetFileName()
	{
		return m_strFileName;
	}

	private IntPtr GetCurPtr()
	{
		// Address of the next unread byte: the buffer start plus the cursor offset.
		return ABase.AddPtr(m_FileImage, m_nCurPtr);
	}

	~AFileImage()
	{
		// Only an image left open reaches this branch; the error log marks the missed Close before
		// the native buffer is released.
		if(m_bHasOpened)
		{
		   Debug.LogError(string.Format("AFileImage not close {0}",m_strFileName));
			Close();
		}
	}

	public bool Open(AString szRelativePath, bool bTextFile)
	{
		// An empty path fails before any native call; otherwise the path's ANSI bytes go to the
		// byte[] overload.
		if(szRelativePath.IsEmpty()) return false;
		return Open(szRelativePath.AnsiStr, bTextFile);
	}

	public bool Open(byte[] szRelativePath, bool bTextFile)
	{
		// Reopening releases the previous buffer first, so one instance can be reused for several
		// files.
		if(m_bHasOpened) Close();

		int len;
		bool ret = AFileWrapper.exp_af_ReadFileAllBytes(szRelativePath,szRelativePath.Length, out m_FileImage,out len);
		if (ret)
		{
			// The global counters grow only for successful loads.
			AFileWrapper.m_totalReadSize += (uint)len;
            AFileWrapper.m_totalReadCount++;
		}

		if(!ret) return false;

		m_nFileLength = len;
		m_bTextFile = bTextFile;

		int val;
		// For binary files of at least 4 bytes the first Int32 is read: if it equals the marker,
		// the cursor stays at 4 so the marker is skipped; otherwise it rewinds to 0 so the data is
		// read from its start. Text files and shorter files start at offset 0.
		if((m_nFileLength>=4) && (!bTextFile) && ReadInt32(out val) && val!=0x4255734F /*OsUB*/)
			ResetPointer();	// no OsUB

		m_strFileName = new AString(szRelativePath);
		m_bHasOpened = true;

        // Files above 4194304 bytes are still opened; they are only logged.
        if (m_nFileLength > 4194304)
        {
            string msg = string.Format("AFileImage too big, path={0}, size={1}", this.GetFileName(), m_nFileLength);
            Debug.Log(msg);
        }
		return true;
	}

	public e_OpenAbRet Open(AString szRelativePath, bool bTextFile, AString szSpecPath)
	{
		if(szRelativePath.IsEmpty()) return e_OpenAbRet.Fail;
		return Open(szRelativePath.AnsiStr, bTextFile,szSpecPath.AnsiStr);
	}

	public e_OpenAbRet Open(byte[] szRelativePath, bool bTextFile,byte[] szSpecPath)
	{
		if(m_bHasOpened) Close();

		int len;
		// The native call reports where the file came from. Only a Pack result counts as opened;
		// any other value leaves the image closed and is just passed back to the caller.
		e_OpenAbRet OpenAbRet = (e_OpenAbRet)AFileWrapper.exp_af_ReadAndWriteToDisk(szRelativePath,szRelativePath.Length, out m_FileImage,out len,szSpecPath,szSpecPath.Length);
		if (OpenAbRet == e_OpenAbRet.Pack)
		{
			AFileWrapper.m_totalReadSize += (uint)len;
            AFileWrapper.m_totalReadCount++;
            
			m_nFileLength = len;
			m_bTextFile = bTextFile;

			int val;
			// Same marker handling as in the bool Open overload.
			if((m_nFileLength>=4) && (!bTextFile) && ReadInt32(out val) && val!=0x4255734F /*OsUB*/)
				ResetPointer();	// no OsUB

			m_strFileName = new AString(szRelativePath);
			m_bHasOpened = true;

            
            if (m_nFileLength > 4194304)
            {
                string msg = string.Format("AFileImage too big, path={0}, size={1}", this.GetFileName(), m_nFileLength);
                Debug.Log(msg);
            }
		}

		return OpenAbRet;
	}

	public bool Close()
	{
		// The buffer belongs to the native side, so it goes back through exp_af_ReleaseFileBuffer
		// and is not freed here. Zeroing the pointer makes a second Close harmless.
		if(m_FileImage!=IntPtr.Zero)
		{
			AFileWrapper.exp_af_ReleaseFileBuffer(m_FileImage);
			m_FileImage = IntPtr.Zero;
		}

		m_nFileLength = 0;
		m_nCurPtr = 0;

		m_bHasOpened = false;
		m_strFileName.Empty();

		return true;
	}

	public bool Seek(long lOffset, System.IO.SeekOrigin origin)
	{
		// Offsets are cut to int, and any origin other than Begin or Current is taken as End. The
		// cursor is then clamped into 0..length. For example, with length 10, Seek(-3, End) gives
		// 7, and a further Seek(5, Current) gives 12, which becomes 10.
		if(origin == System.IO.SeekOrigin.Begin)
			m_nCurPtr = (int)lOffset;
		else if(origin == System.IO.SeekOrigin.Current)
			m_nCurPtr += (int)lOffset;
		else m_nCurPtr = m_nFileLength + (int)lOffset;

		if(m_nCurPtr < 0) m_nCurPtr = 0;
		else if(m_nCurPtr > m_nFileLength) m_nCurPtr = m_nFileLength;

		return true;
	}

	public bool ResetPointer()
	{
		return Seek(0, System.IO.SeekOrigin.Begin);
	}

	public long GetPos()
	{
		return m_nCurPtr;
	}

	public long GetFileLength()
	{
		return m_nFileLength;
	}

	private bool CheckReadSize(int count)
	{
		if(count<0) return false;
		// The end<0 test catches Int32 overflow: cursor 100 plus count Int32.MaxValue wraps
		// negative and is rejected.
		int end = m_nCurPtr + count;
		if(end<0 || end>m_nFileLength) return false;
		return true;
	}

	public bool Read(byte[] pBuffer, int offset, int count)
	{
		int nReadLength;
		return Read(pBuffer, offset, count, out nReadLength);
	}

	public bool Read(byte[] pBuffer, int offset, int count, out int nReadLength)
	{
		// At EOF the read fails. Otherwise count is cut to the bytes left, so a short read still
		// returns true and nReadLength tells how many bytes came. pBuffer must have room for count
		// bytes from offset.
		if(IsEOF())
		{
			nReadLength = 0;
			return false;
		}

		int left = m_nFileLength - m_nCurPtr;
		if(count>left) count = left;

		System.Runtime.InteropServices.Marshal.Copy(GetCurPtr(),pBuffer,offset ,count);
		m_nCurPtr += count;

		nReadLength = count;

		return true;
	}

	public bool Read(out IntPtr pBuffer, int count)
	{
		int nReadLength;
		return Read(out pBuffer, count, out nReadLength);
	}

	public bool Read(out IntPtr pBuffer, int count, out int nReadLength)
	{
		// The returned block comes from AllocHGlobal and belongs to the caller, who frees it with
		// Marshal.FreeHGlobal. pBuffer stays IntPtr.Zero on failure.
		pBuffer = IntPtr.Zero;

		if(IsEOF())
		{
			nReadLength = 0;
			return false;
		}

		int left = m_nFileLength - m_nCurPtr;
		if(count>left) count = left;

		pBuffer = System.Runtime.InteropServices.Marshal.AllocHGlobal(count);
		ABase.exp_a_memcpy(pBuffer, GetCurPtr(), count);
		m_nCurPtr += count;

		nReadLength = count;

		return true;
	}
	
	public bool ReadString(out AString str)
	{
		int count;
		// The format is an Int32 byte count followed by that many raw bytes. A negative or too
		// large count fails, but the 4 length bytes stay consumed.
		if(!ReadInt32(out count))
		{
			str = null;
			return false;
		}

		if(!CheckReadSize(count))
		{
			str = null;
			return false;
		}

		byte[] pBytes = new byte[count];
		System.Runtime.InteropServices.Marshal.Copy(GetCurPtr(),pBytes,0 ,count);
		m_nCurPtr += count;

		str = AString.RefToBytes(pBytes);
		return true;

	}
	//===== 写长度定长数组

	public bool szReadArray<T>(out T[] rtn)
	{		
		// Reads a uint count and then that many elements, but allocates count+1 slots, leaving a
		// trailing default(T); for example, count 3 yields a 4-element array. If an element read
		// fails, it returns false with rtn only partly filled.
		uint countAll;
		if(!ReadGeneric<uint>(out countAll))
		{
			rtn = null;
			return false;
		}
		rtn = new T[countAll+1];
		for (uint i = 0; i < countAll; ++i)
		{
			if( !ReadGeneric<T>(out rtn[i]) )
				return false;
		}
		return true;
	}

	public bool szReadArray<T>(out T[] rtn, uint countAll)
	{
		// Same layout, but the count is supplied by the caller instead of read from the data.
		rtn = new T[countAll+1];
		for (uint i = 0; i < countAll; ++i)
		{
			if( !ReadGeneric<T>(out rtn[i]) )
				return false;
		}
		return true;
	}

	//===== 读
	public bool ReadArray<T>(out T[] rtn)
	{
		uint countAll;
		if(!ReadGeneric<uint>(out countAll))
		{
			rtn = null;
			return false;
		}
		// Unlike szReadArray, exactly count elements are allocated, and a zero count yields null
		// with true.
		if(countAll!=0)
		{
			rtn = new T[countAll];
			for (uint i = 0; i < countAll; ++i)
			{
				if( !ReadGeneric<T>(out rtn[i]) )
					return false;
			}
		}
		else
			rtn = null;
		return true;
	}

	public bool ReadArray<T>(out T[] rtn, uint countAll)
	{
		// Caller-supplied count; zero again gives null.
		if(countAll!=0)
		{
			rtn = new T[countAll];
			for (uint i = 0; i < countAll; ++i)
			{
				if( !ReadGeneric<T>(out rtn[i]) )
					return false;
			}
		}
		else
			rtn = null;
		return true;
	}

	/// <summary>
	/// 泛形方式读取结构
	/// </summary>
	public bool ReadGeneric<T>(out T rtn)
	{
		object obj;
		// Goes straight through Marshal via ReadStructure, so T needs a fixed marshalled layout,
		// and the cursor moves by Marshal.SizeOf(T).
		bool b = ReadStructure(typeof(T), out obj);
		// A failed read gives default(T), as a null result can't be cast to a value-type T.
		rtn = obj == null ? default(T) : (T)obj;
		return b;
	}

	public bool ReadGenericReflection<T>(out T rtn)
	{
		object obj;
		// Uses the field-by-field reader instead, so class types with public fields can be read
		// too.
		bool b = ReadStructureReflection(typeof(T), out obj);
		rtn = obj == null ? default(T) : (T)obj;
		return b;
	}

	/// <summary>
	/// 反射语法，可读取结构体数组以在最后一项reset对象内容为准，
	/// 若无reset的对象，则默认为全长结构体
	/// </summary>
	public bool ReadStringTrimEndReflectionT<T>(out T[] rtn, int size)
	{
		object obj;
		bool b = ReadStringTrimEndReflection(typeof(T[]), out obj, size);
		// A null result from the trimming reader comes back as a null array.
		rtn = (T[])obj;
		return b;
	}

	public bool ReadStringTrimEndReflection(Type type, out object obj, int size)
	{
		// Reads all size elements unless one fails, so the cursor moves past the whole
		// fixed-length field, and then trims the result. The first element that compares equal,
		// through IComparable, to a freshly created default instance ends the result. For example,
		// size 8 holding 'a','b',0,... returns 2 elements; a first element of 0 gives null; with
		// no such element all 8 are kept.
		if (type.IsArray)
		{
			// The element type is found by dropping "[]" from the array's full name and looking
			// the result up by name.
			Type elementType = Type.GetType(type.FullName.Replace("[]", System.String.Empty));
			Array array = Array.CreateInstance(elementType, size);
			int resultLength = -1;
			object o = Activator.CreateInstance(elementType);
			for (int i = 0; i < array.Length; ++i)
			{
                object elementValue;
                if (!ReadStructureReflection(elementType, out elementValue))
                {
                    obj = null;
                    return false;
                }
				array.SetValue(elementValue, i);
				if (resultLength == -1 && (elementValue as IComparable).CompareTo(o) == 0)
				{
					resultLength = i;
				}
			}
			if (resultLength != -1)
			{
				if (resultLength == 0)
				{
					obj = null;
					return true;
				}
				Array rstArry = Array.CreateInstance(elementType, resultLength);
				for (int i = 0; i < rstArry.Length; ++i)
				{
					rstArry.SetValue(array.GetValue(i), i);
				}
				obj = rstArry;
			}
			else
			{
			    obj = array;
			}
			
			return true;
		}
		else
		{
			obj = null;
			return false;
		}
	}

	public bool ReadArrayReflection(Type type, out object obj, int size)
	{
		// Reads exactly size elements in turn; false is returned only for a non-array type.
		if (type.IsArray)
		{
			Type elementType = Type.GetType(type.FullName.Replace("[]", System.String.Empty));
			obj = Array.CreateInstance(elementType, size);
			Array array = obj as Array;
			for (int i = 0; i < array.Length; ++i)
			{
				object elementValue;
				ReadStructureReflection(elementType, out elementValue);
				array.SetValue(elementValue, i);				
			}
			return true;
		}
		else
		{
			obj = null;
			return false;
		}

	}

	//===== 写长度定长数组

	public bool szReadArrayReflection<T>(out T[] rtn)
	{		
		uint countAll;
		if (!ReadGenericReflection<uint>(out countAll))
		{
			rtn = null;
			return false;
		}
		// Reflection counterpart of szReadArray, with the same extra trailing default slot.
		rtn = new T[countAll+1];
		for (uint i = 0; i < countAll; ++i)
		{
			if (!ReadGenericReflection<T>(out rtn[i]))
				return false;
		}
		return true;
	}

	public bool szReadArrayReflection<T>(out T[] rtn, uint countAll)
	{
		rtn = new T[countAll+1];
		for (uint i = 0; i < countAll; ++i)
		{
			if (!ReadGenericReflection<T>(out rtn[i]))
				return false;
		}
		return true;
	}

	//===== 读
	public bool ReadArrayReflection<T>(out T[] rtn)
	{
		uint countAll;
		if (!ReadGenericReflection<uint>(out countAll))
		{
			rtn = null;
			return false;
		}
		// Reflection counterpart of ReadArray: a zero count gives null.
		if(countAll!=0)
		{
			rtn = new T[countAll];
			for (uint i = 0; i < countAll; ++i)
			{
				if (!ReadGenericReflection<T>(out rtn[i]))
					return false;
			}
		}
		else
			rtn = null;
		return true;
	}

	public bool ReadArrayReflection<T>(out T[] rtn, uint countAll)
	{
		if(countAll!=0)
		{
			rtn = new T[countAll];
			for (uint i = 0; i < countAll; ++i)
			{
				if (!ReadGenericReflection<T>(out rtn[i]))
					return false;
			}
		}
		else
			rtn = null;
		return true;
	}

	public bool ReadStructureReflection(Type type, out object obj)
	{
		if(IsEOF())
		{
			obj = null;
			return false;
		}


		// Dispatch by type. Enums are read as their underlying integer type, and value types and
		// strings go through Marshal. A bare array is rejected because its length is known only
		// from a field's MarshalAs attribute. Classes are built with their parameterless
		// constructor and filled field by field.
		if (type.IsEnum)
		{
			System.Type baseType = System.Enum.GetUnderlyingType(type);
			if (!ReadStructure(baseType, out obj))
				return false;
		}
		else if (type.IsValueType || type == typeof(string))
		{
			if (!ReadStructure(type, out obj))
				return false;
		}
		else if (type.IsArray)
		{
			obj = null;
			return false;
		}
		else if (type.IsClass)
		{
			obj = Activator.CreateInstance(type);

			// Only public instance fields declared on the type itself are read, in the order
			// reflection returns them. Inherited fields are skipped, and that order has to match
			// the data layout.
			System.Reflection.FieldInfo[] fs = type.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.DeclaredOnly);
			foreach (System.Reflection.FieldInfo f in fs)
			{
				object o;
				if (f.FieldType.IsArray)
				{
					// Array fields need a MarshalAs attribute whose SizeConst gives the element
					// count. ByValTStr arrays are trimmed at the first default element; other
					// arrays keep all SizeConst elements.
					object[] attributes = f.GetCustomAttributes(typeof(System.Runtime.InteropServices.MarshalAsAttribute), false);
					System.Runtime.InteropServices.MarshalAsAttribute attribute = (System.Runtime.InteropServices.MarshalAsAttribute)attributes[0];
					if (attribute.Value == System.Runtime.InteropServices.UnmanagedType.ByValTStr)
					{
						ReadStringTrimEndReflection(f.FieldType, out o, attribute.SizeConst);
					}
					else
					{
						ReadArrayReflection(f.FieldType, out o, attribute.SizeConst);
					}
					f.SetValue(obj, o);
				}
				else
				{
					// Nested fields recurse, and a failure in any of them aborts the whole object.
					if (!ReadStructureReflection(f.FieldType, out o))
						return false;
					f.SetValue(obj, o);
				}
			}
		}
		else
		{
			obj = null;
			return false;
		}

		return true;
	}

	public bool ReadStructure(Type struct_type, out object structure)
	{
		if(IsEOF())
		{
			structure = null;
			return false;
		}

		// Reads Marshal.SizeOf(type) bytes at the cursor; if fewer remain, the cursor is left
		// unchanged.
		int ilen = System.Runtime.InteropServices.Marshal.SizeOf(struct_type);
		int end = m_nCurPtr + ilen;

		if(end>m_nFileLength)
		{
			structure = null;
			return false;
		}

		structure = System.Runtime.InteropServices.Marshal.PtrToStructure(GetCurPtr(), struct_type);
		m_nCurPtr = end;

		return true;
	}

	public bool ReadStructure(Type struct_type, int nReadSize, out object structure)
	{
		if(IsEOF())
		{
			structure = null;
			return false;
		}

		// The cursor advances by nReadSize, not by the struct size. Only the smaller of the two is
		// copied into a temporary block, and any rest of the struct is zeroed. For example, a
		// 12-byte struct with nReadSize 8 copies 8 bytes, zeroes 4 and moves 8; with nReadSize 16
		// it copies 12 and moves 16.
		int end = m_nCurPtr + nReadSize;

		if(end>m_nFileLength)
		{
			structure = null;
			return false;
		}

		int ilen = System.Runtime.InteropServices.Marshal.SizeOf(struct_type);
		IntPtr pStruct = System.Runtime.InteropServices.Marshal.AllocHGlobal(ilen);

		int j = Math.Min(ilen, nReadSize);
		ABase.exp_a_memcpy(pStruct, GetCurPtr(), j);
		if(ilen>j)
			ABase.exp_a_memset(ABase.AddPtr(pStruct,j), 0, ilen - j);


		structure = System.Runtime.InteropServices.Marshal.PtrToStructure(pStruct, struct_type);
		m_nCurPtr = end;

		// PtrToStructure has already built the managed object, so the temporary block can be
		// freed.
		System.Runtime.InteropServices.Marshal.FreeHGlobal(pStruct);		

		return true;
	}

	public bool ReadStructure<T>(out T structure)
	{
		if(IsEOF())
		{
			structure = default(T);
			return false;
		}

		Type type = typeof(T);

		// Generic form of ReadStructure, with the cast done here instead of by the caller.
		int ilen = System.Runtime.InteropServices.Marshal.SizeOf(type);
		int end = m_nCurPtr + ilen;

		if(end>m_nFileLength)
		{
			structure = default(T);
			return false;
		}

		structure = (T)System.Runtime.InteropServices.Marshal.PtrToStructure(GetCurPtr(), type);
		m_nCurPtr = end;

		return true;
	}

	public bool ReadInt32(out Int32 n)
	{
		if(!CheckReadSize(4))
		{
			n = 0;
			return false;
		}

		// Marshal.ReadInt32 reads in the machine's native byte order.
		n = System.Runtime.InteropServices.Marshal.ReadInt32(GetCurPtr());
		m_nCurPtr += 4;

		return true;
	}

    public bool ReadFloat(out float f)
    {
        if (!CheckReadSize(4))
        {
            f = 0.0f;
            return false;
        }
        // The float bits pass through a managed array to BitConverter, which also uses the
        // machine's byte order.
        byte[] tBytes = new byte[4];
        System.Runtime.InteropServices.Marshal.Copy(GetCurPtr(), tBytes, 0, 4);
        f = System.BitConverter.ToSingle(tBytes, 0);
        m_nCurPtr += 4;
        
        return true;
    }

	public bool ReadUInt32(out UInt32 n)
	{
		if(!CheckReadSize(4))
		{
			n = 0;
			return false;
		}

		n = (UInt32)System.Runtime.InteropServices.Marshal.ReadInt32(GetCurPtr());
		m_nCurPtr += 4;

		return true;
	}

	public bool ReadInt32Array(Int32[] ar)
	{
		return ReadInt32Array(ar, 0, ar.Length);
	}

	public bool ReadInt32Array(Int32[] ar, int start, int count)
	{
		// Each Int32 is 4 bytes. The whole span is checked before copying, so a short file reads
		// nothing, and ar must hold start+count items.
		int byteCount = 4 * count;
		if(!CheckReadSize(byteCount))
			return false;

		System.Runtime.InteropServices.Marshal.Copy(GetCurPtr(),ar ,start, count);
		m_nCurPtr += byteCount;

		return true;
	}

	public bool ReadChar16Array(Char[] ar)
	{
		return ReadChar16Array(ar, 0, ar.Length);
	}

	public bool ReadChar16Array(Char[] ar, int start, int count)
	{
		// Each Char is taken as 2 bytes, matching the UTF-16 char of .NET.
		int byteCount = 2 * count;
		if(!CheckReadSize(byteCount))
			return false;

		System.Runtime.InteropServices.Marshal.Copy(GetCurPtr(),ar ,start, count);
		m_nCurPtr += byteCount;

		return true;
	}

	public bool ReadInt64(out Int64 n)
	{
		if(!CheckReadSize(8))
		{
			n = 0;
			return false;
		}

		n = System.Runtime.InteropServices.Marshal.ReadInt64(GetCurPtr());
		m_nCurPtr += 8;

		return true;
	}

	public bool ReadUInt64(out UInt64 n)
	{
		if(!CheckReadSize(8))
		{
			n = 0;
			return false;
		}

		n = (UInt64)System.Runtime.InteropServices.Marshal.ReadInt64(GetCurPtr());
		m_nCurPtr += 8;

		return true;
	}

	public bool ReadBool(out Boolean n)
	{
		if(!CheckReadSize(1))
		{
			n = false;
			return false;
		}

	    // Any nonzero byte counts as true.
	    n = (System.Runtime.InteropServices.Marshal.ReadByte(GetCurPtr()) == (byte)0) ? false : true;
        m_nCurPtr += 1;

		return true;
	}

	public bool ReadByte(out Byte n)
	{
		if(!CheckReadSize(1))
		{
			n = 0;
			return false;
		}

		n = System.Runtime.InteropServices.Marshal.ReadByte(GetCurPtr());
		m_nCurPtr ++;

		return true;
	}

	public bool ReadInt16(out Int16 n)
	{
		if(!CheckReadSize(2))
		{
			n = 0;
			return false;
		}

		n = System.Runtime.InteropServices.Marshal.ReadInt16(GetCurPtr());
		m_nCurPtr += 2;

		return true;
	}

	// '\n' 'x0a'
	public bool ReadLine(out AString str)
	{
		// Scans from the cursor for CR (13) or LF (10), and the break bytes are left out of the
		// string. Two different break bytes in a row (CR LF or LF CR) count as one break and are
		// skipped together, while CR CR or LF LF ends only the current line. For example, "ab" CR
		// LF "cd" returns "ab" and leaves the cursor at "cd". With no break, the rest of the file
		// is returned.
		if(IsEOF())
		{
			str = null;
			return false;
		}

		int p;
		int back = 0;

		for(p=m_nCurPtr; p<m_nFileLength; p++)
		{
			byte b = System.Runtime.InteropServices.Marshal.ReadByte(ABase.AddPtr(m_FileImage, p));
			if(b==13 || b==10) // '\r'
			{
				back = 1;	//'x0d'

				if(p==m_nFileLength-1)
					break;

				byte b2 = System.Runtime.InteropServices.Marshal.ReadByte(ABase.AddPtr(m_FileImage, p+1));
				if(b2==13 || b2==10)
				{
					if(b2 != b)	// '\r \n'
						back = 2;
				}
				
				break;
			}
		}

		int lengthresult = p - m_nCurPtr;
		byte[] lbytes = new byte[lengthresult];
		System.Runtime.InteropServices.Marshal.Copy(ABase.AddPtr(m_FileImage, m_nCurPtr),lbytes,0 , lbytes.Length);
		str = AString.RefToBytes(lbytes);

		m_nCurPtr = p + back;
		return true;
	}


	/// <summary>
	/// Native buffer from the file layer, held by this object until Close hands it back.
	/// </summary>
	protected IntPtr m_FileImage = System.IntPtr.Zero;
	protected int m_nFileLength;
	/// <summary>
	/// Read offset into m_FileImage, kept between 0 and m_nFileLength.
	/// </summary>
	protected int m_nCurPtr;

	protected AString m_strFileName = new AString();

    /// <summary>
    /// Decides whether the finalizer calls Close and whether Open closes a previous file first.
    /// </summary>
    protected bool m_bHasOpened = false;
    protected bool m_bTextFile = false;
}

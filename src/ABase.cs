/*
 * Static helpers for native memory work and reflection. They wrap the native memcpy and memset
 * exports, do pointer arithmetic and make field-by-field deep copies by reflection. They also read
 * values and arrays from a raw pointer, test whether an object's fields all hold default values,
 * and pin a byte array to get its address.
 */
using UnityEngine;
using System.Reflection;
using System.Runtime.InteropServices;
using System;

public static class ABase
{	
	 
   [DllImport("PrilemexMobile")]
    public static extern void exp_a_memcpy(IntPtr dest, IntPtr src, int count);
   [DllImport("PrilemexMobile")]
    public static extern void exp_a_memset(IntPtr dest, int c, int count);

	public static IntPtr AddPtr(IntPtr ptr, long offset)
	{
		// Adds the offset in 64-bit arithmetic before wrapping it back into an IntPtr.
		return new IntPtr (ptr.ToInt64 () + offset);
	}
	
	public static void Swap<T>(ref T p1,ref T p2) where T:class
	{
		T t = p1;
		p1 = p2;
		p2 = t;
	}
	
	/// <summary>
	/// Copies each non-null instance field of obj onto the existing toret, deep-copying it with
	/// Process. Fields are found on obj's runtime type, and a null source field leaves toret's
	/// field unchanged.
	/// </summary>
	public static void DeepCopy<T1,T2>(T1 toret, T2 obj)
	{
		if (obj == null)
			throw new System.ArgumentNullException("Object cannot be null");
		Type objType = obj.GetType();
		FieldInfo[] fieldInfo = objType.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
		foreach(FieldInfo fi in fieldInfo)
		{
			object fieldValue = fi.GetValue(obj);
			if (fieldValue == null)
				continue;
			fi.SetValue(toret, Process(fieldValue));
		}
	}
	
	public static T DeepCopy<T>(T obj)
	{
		if (obj == null)
			throw new System.ArgumentNullException("Object cannot be null");
		return (T)Process(obj);
	}
	
	static object Process(object obj)
	{		
		if (obj == null)
			return null;
		Type type = obj.GetType();
		// Value types and strings come back as the same object, so a struct's reference-type
		// fields are shared rather than cloned.
		if (type.IsValueType || type == typeof(string))
		{
			return obj;
		}
		else if (type.IsArray)
		{
			Type elementType = type.GetElementType();
			var array = obj as Array;
			// Makes a new array with the same element type and length, then deep-copies each
			// element into it by index.
			Array copied = Array.CreateInstance(elementType, array.Length);
			for(int i = 0; i < array.Length; i ++)
			{
				copied.SetValue(Process(array.GetValue(i)), i);
			}
			return Convert.ChangeType(copied, obj.GetType());
		}
		else if (type.IsClass)
		{
			// Activator.CreateInstance needs a parameterless constructor on the runtime type, so a
			// class without one makes the copy throw.
			object toret = Activator.CreateInstance(obj.GetType());			
			FieldInfo[] fieldInfo = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			foreach(FieldInfo fi in fieldInfo)
			{
				object fieldValue = fi.GetValue(obj);
				if (fieldValue == null)
					continue;
				fi.SetValue(toret, Process(fieldValue));
			}
			return toret;
		}
		else
			throw new ArgumentException("Unknown type");
	}
	
	/// <summary>
	/// Reads a value of the given type at ptr and moves ptr past it, so repeated calls walk packed
	/// data. For an array type it reads arrayLength elements back to back; an int[] with
	/// arrayLength 3 reads 12 bytes and moves ptr by 12. Other class types return null and leave
	/// ptr where it was.
	/// </summary>
	static object PtrToStructure(ref IntPtr ptr, Type type, int arrayLength = 0)
	{	
		object t = null;
		if (type.IsValueType || type == typeof(string))
		{
			int size = Marshal.SizeOf(type);
			t = Marshal.PtrToStructure(ptr, type);
			ptr = AddPtr(ptr, size);
			
			return t;
		}
		else if (type.IsArray)
		{
			Type elementType = type.GetElementType();
			Array copied = Array.CreateInstance(elementType, arrayLength);
			for(int i = 0; i < arrayLength; i ++)
			{
				copied.SetValue(PtrToStructure(ref ptr, elementType, 0), i);
			}
			return Convert.ChangeType(copied, type);
		}
		return t;
	}

	/// <summary>
	/// Returns true for null, or for a class whose instance fields, as declared on the static type
	/// T, are all null or equal to their type's default. For example, int x=0 with object o=null
	/// gives true, while x=3 gives false. A non-null struct value always returns false.
	/// </summary>
	public static bool isEmpty<T>(T t1)
	{
		if (t1 == null)
			return true;
		Type t = typeof(T);

		if (t.IsClass)
		{
			FieldInfo[] fields = t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
			foreach (FieldInfo f1 in fields)
			{
				object v1 = f1.GetValue(t1);

				IComparable c1 = v1 as IComparable;

				if (c1 != null)
				{
					// A comparable value-type field is compared with a fresh default instance, and
					// a comparable reference field is compared with null.
					if (c1.CompareTo(f1.FieldType.IsValueType ? Activator.CreateInstance(f1.FieldType) : null) != 0)
					{
						return false;
					}
				}
				else if (v1 != null)
				{
					return false;
				}
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Returns true for null, for a zero-length array, or when every element passes isEmpty.
	/// </summary>
	public static bool isArrayEmpty<T>(T[] t1)
	{
		if (t1 == null)
			return true;

		for (int i = 0; i < t1.Length; ++i)
		{
			if (!isEmpty(t1[i]))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Pins the array so the GC cannot move it while native code uses Ptr. The caller must Free the
	/// returned handle to unpin the array.
	/// </summary>
	public static GCHandle AllocByteArrayPtr(byte[] byteArray, out IntPtr Ptr)
	{
		var gch = GCHandle.Alloc(byteArray, GCHandleType.Pinned);
		Ptr = gch.AddrOfPinnedObject ();
		return gch;		 
	}
}

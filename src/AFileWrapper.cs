/*
 * Declares the entry points of the native file layer, all bound with the C calling convention to
 * one library, together with two running totals of successful loads. AFileImage reads through
 * exp_af_ReadFileAllBytes or exp_af_ReadAndWriteToDisk and returns each buffer through
 * exp_af_ReleaseFileBuffer.
 */
using UnityEngine;
using System;
using System.Text;
using System.Runtime.InteropServices;

public static class AFileWrapper
{
	/// <summary>
	/// Every import below names this same library.
	/// </summary>
	private const string IMPORT_NAME = "AngelicaMobile";

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern bool exp_af_Initialize();

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern bool exp_af_Finalize();

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern bool exp_af_SetBaseDir([MarshalAs(UnmanagedType.LPStr)]string str);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern bool exp_af_SetBackupBaseDir([MarshalAs(UnmanagedType.LPStr)]string str);

	/// <summary>
	/// The path goes as raw bytes plus an explicit length. On success pData points to a native
	/// buffer of nLength bytes, which AFileImage hands back through exp_af_ReleaseFileBuffer.
	/// </summary>
	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
	public static extern bool exp_af_ReadFileAllBytes([MarshalAs(UnmanagedType.LPArray)] byte[] szPath, int nPathLen, out IntPtr pData, out int nLength);

	/// <summary>
	/// The int result is what AFileImage casts to e_OpenAbRet, where only Pack counts as a
	/// successful load.
	/// </summary>
	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern int exp_af_ReadAndWriteToDisk([MarshalAs(UnmanagedType.LPArray)] byte[] szPath,int nPathLen, out IntPtr pData, out int nLength,[MarshalAs(UnmanagedType.LPArray)] byte[] szSpecPath,int nSpecPathLen);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern void exp_af_ReleaseFileBuffer(IntPtr pBuffer);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
	public static extern int exp_af_GetFileOffset([MarshalAs(UnmanagedType.LPStr)]string file, [MarshalAs(UnmanagedType.LPStr)]StringBuilder pck, int len, out int isInner);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern void exp_af_SetReadOnly(bool b);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern void exp_af_SetKeepFullPath(bool b);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern void exp_af_SetAlgorithmID(int id);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern void exp_af_SetUnity3dLZMA(bool value);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern bool exp_af_OpenFilePackage([MarshalAs(UnmanagedType.LPArray)] byte[] szPckFile, int nPckFileLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szFolder, int nFolderLen);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)]
    public static extern bool exp_af_OpenBackupFilePackage([MarshalAs(UnmanagedType.LPArray)] byte[] szPckFile, int nPckFileLen, [MarshalAs(UnmanagedType.LPArray)] byte[] szFolder, int nFolderLen);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern void exp_af_CloseAllFilePackages();

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern bool exp_af_IsFileExist([MarshalAs(UnmanagedType.LPStr)]string file);

	[DllImport(IMPORT_NAME, CallingConvention = CallingConvention.Cdecl)] 
	public static extern bool encrypt_Response([MarshalAs(UnmanagedType.LPArray)] byte[] byteSource,int SourceLen,[MarshalAs(UnmanagedType.LPArray)] byte[] byteDest, int outLen);

    /// <summary>
    /// Totals of bytes loaded and of loads, added to by AFileImage's Open overloads only when a
    /// load succeeds.
    /// </summary>
    public static uint m_totalReadSize = 0;
    public static uint m_totalReadCount = 0;
}

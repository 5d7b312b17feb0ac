/*
 * Connects the native library named by IMPORT_NAME to managed text encoding. Init first runs the
 * library's setup routine, then hands it two callbacks that convert between UTF-16 characters and
 * multibyte bytes for a given code page. Both callbacks follow a two-call protocol: with a null
 * output pointer they return the required length, otherwise they fill the buffer or return -1 if
 * it is too small.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


public static class ANativeRuntime
{
	private const string IMPORT_NAME = "AngelicaMobile";

	public delegate int Delegate_wcstombs_converter(int codePage, IntPtr inStr, int inLen, IntPtr outBuffer, int outSize);
	public delegate int Delegate_mbstowcs_converter(int codePage, IntPtr inStr, int inLen, IntPtr outBuffer, int outSize);

	static Delegate_wcstombs_converter wcToMbFunc = null;
	static Delegate_mbstowcs_converter mbToWcFunc = null;

	[DllImport(IMPORT_NAME)]
	static extern void setupAssetFILEWrapper();

	[DllImport(IMPORT_NAME)]
	public static extern void exp_init_encodingConverter(Delegate_wcstombs_converter wc2as, Delegate_mbstowcs_converter as2wc);

	public static void Init()
	{
		setupAssetFILEWrapper();
		InitEncodingConvertor();
	}

	private static void InitEncodingConvertor()
	{
		// The fields keep the delegates alive while the native library holds them.
		wcToMbFunc = WcsToMbsConverter;
		mbToWcFunc = MbsToWcsConverter;
		exp_init_encodingConverter(wcToMbFunc, mbToWcFunc);
	}

	/// <summary>
	/// The MonoPInvokeCallback attribute lets ahead-of-time builds generate a native entry point
	/// for this static method.
	/// </summary>
	[AOT.MonoPInvokeCallbackAttribute(typeof(Delegate_wcstombs_converter))]
	private static int WcsToMbsConverter(int codePage, IntPtr inStr, int inLen, IntPtr outBuffer, int outSize)
	{
		// inLen counts UTF-16 characters, not bytes.
		char[] str = new char[inLen];
		Marshal.Copy(inStr, str, 0, str.Length);

		Encoding enc;
		// Code page 936 is served by AOTEncoding936 instead of Encoding.GetEncoding.
		if (codePage == 936)
			enc = AOTEncoding936.GetEncoding();
		else
			enc = Encoding.GetEncoding(codePage);

		if (outBuffer == IntPtr.Zero)// return size only
			return enc.GetByteCount(str);

		byte[] encstr = enc.GetBytes(str);
		if (encstr.Length > outSize) // check capacity
			return -1;

		Marshal.Copy(encstr, 0, outBuffer, encstr.Length);
		return encstr.Length;
	}

	[AOT.MonoPInvokeCallbackAttribute(typeof(Delegate_mbstowcs_converter))]
	private static int MbsToWcsConverter(int codePage, IntPtr inStr, int inLen, IntPtr outBuffer, int outSize)
	{
		// Here inLen counts bytes, and the result and outSize are counted in chars.
		byte[] str = new byte[inLen];
		Marshal.Copy(inStr, str, 0, str.Length);

		Encoding enc;
		if (codePage == 936)
			enc = AOTEncoding936.GetEncoding();
		else
			enc = Encoding.GetEncoding(codePage);

		if (outBuffer == IntPtr.Zero)// return size only
			return enc.GetCharCount(str);

		char[] encstr = enc.GetChars(str);
		if (encstr.Length > outSize) // check capacity
			return -1;

		Marshal.Copy(encstr, 0, outBuffer, encstr.Length);
		return encstr.Length;
	}
}

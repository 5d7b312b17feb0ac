/*
 * Forwards log messages from the native AngelicaMobile library to the Unity console: SetCppLog
 * registers OutPutLog as the callback, which picks the console method by level.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;


internal class CppLog
{

	public const string IMPORT_NAME = "AngelicaMobile";

	private delegate void OutPutLogHandle(int logLevel, IntPtr pt, int len);

	[DllImport(IMPORT_NAME)]
	private static extern bool SetLogFunc (OutPutLogHandle cb);

	/// <summary>
	/// Kept in a static field so the delegate stays alive while native code holds its pointer.
	/// </summary>
	private static OutPutLogHandle logHandler;

	private static void OutPutLog(int logLevel, IntPtr pt, int len) {
		string s = Marshal.PtrToStringAnsi(pt, len);
		if (logLevel >= 3) {
			Debug.LogError(s);
		} else if (logLevel == 2) {
			Debug.LogWarning(s);
		} else {
			Debug.Log(s);
		}
	}

	public static void SetCppLog() {
		logHandler = OutPutLog;
		SetLogFunc (logHandler);
	}
}

/*
 * Starts BuglyAgent crash reporting with debug mode on and the exception handler enabled, and logs
 * that it started.
 */
using UnityEngine;

/// <summary>
/// Bugly sdk wrapper test. 
/// </summary>
public class BuglyTest
{
	private const string BuglyAppIDForiOS = "YOUR_BUGLY_APP_ID";
	private const string BuglyAppIDForAndroid = "YOUR_BUGLY_APP_ID";

	public static void InitBuglySDK()
	{
		BuglyAgent.ConfigDebugMode (true);
		//初始化
		BuglyAgent.InitWithAppId(BuglyAppIDForAndroid);
		//开启错误收集
		BuglyAgent.EnableExceptionHandler();

		BuglyAgent.PrintLog(LogSeverity.LogInfo, "Init the bugly sdk");

		Debug.Log ("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!this is bugly init");
	}
	/// <summary>
	/// Tags later crash reports with the given user id.
	/// </summary>
	public static void AddExtraInfo(string userid)
	{
		BuglyAgent.SetUserId (userid);
	}
}

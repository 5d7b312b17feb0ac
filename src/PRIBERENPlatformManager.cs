/*
 * Calls static Java methods on Unity's current Android activity, with or without one string
 * argument and with or without a string result. Each method re-creates the UnityPlayer class
 * wrapper if the cached one is null, and fetches currentActivity again on every call.
 * AndroidPushData sends ShowNotification four strings: two fixed texts followed by the caller's
 * text and time.
 */
using UnityEngine;

public class PRIBERENPlatformManager
{
	public static AndroidJavaClass clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");

	public static void CallStaticMethod(string strName)
	{
		Debug.Log("CallStatic :" + strName);
		if (clsUnityPlayer == null)
		{
			clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}

		AndroidJavaObject currentActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.CallStatic(strName);
	}

	public static void CallStaticMethodWithParam(string strName, string keyword)
	{
		Debug.Log("CallStaticWithParam :" + strName);
		if (clsUnityPlayer == null)
		{
			clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}

		AndroidJavaObject currentActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// The keyword is passed as the single element of the params array.
		currentActivity.CallStatic(strName, new object[] { keyword });
	}

	public static string CallStaticMethodWithReturnParam(string strName)
	{
		Debug.Log("CallStaticWithReturnParam :" + strName);
		if (clsUnityPlayer == null)
		{
			clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}

		AndroidJavaObject currentActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		return currentActivity.CallStatic<string>(strName);
	}

	public static string CallStaticMethodWithParamAndReturnParam(string strName, string keyword)
	{
		Debug.Log("CallStaticWithParamAndReturnParam :" + strName);
		if (clsUnityPlayer == null)
		{
			clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}

		AndroidJavaObject currentActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		return currentActivity.CallStatic<string>(strName, new object[] { keyword });
	}

	//android notification
	public static void AndroidPushData(string strText, string strTime)
	{
		if (clsUnityPlayer == null)
		{
			clsUnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		}

		AndroidJavaObject currentActivity = clsUnityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
		// The Java method receives the arguments in this order: the two fixed strings, then
		// strText, then strTime.
		currentActivity.CallStatic("ShowNotification", new object[] { "江南九月", "体力恢复", strText, strTime });
	}

}

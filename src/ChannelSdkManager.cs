/*
 * Forwards each account action to PRIBERENPlatformManager by passing the method's own name as a
 * string, so each name here must match a static method on the activity. Login and GetLoginResult
 * read back a string answer and turn it into PRIBERENPlatform.RESULT through ToResult, while
 * CallCustomizedFunc passes its argument along.
 */
using System;

/// <summary>
/// The channel's account SDK, reached through static methods of the Android activity named after
/// these methods.
/// </summary>
public class ChannelSdkManager
{
    public static void Init()
    {
        PRIBERENPlatformManager.CallStaticMethod("Init");
    }

    public static PRIBERENPlatform.RESULT Login()
    {
        return ToResult(PRIBERENPlatformManager.CallStaticMethodWithReturnParam("Login"));
    }

    public static void Logout()
    {
        PRIBERENPlatformManager.CallStaticMethod("Logout");
    }

    public static void SwitchAccount()
    {
        PRIBERENPlatformManager.CallStaticMethod("SwitchAccount");
    }

    public static PRIBERENPlatform.RESULT GetLoginResult()
    {
        return ToResult(PRIBERENPlatformManager.CallStaticMethodWithReturnParam("GetLoginResult"));
    }

    public static void ShowBBS()
    {
        PRIBERENPlatformManager.CallStaticMethod("ShowBBS");
    }

    public static void ShowUserCenter()
    {
        PRIBERENPlatformManager.CallStaticMethod("ShowUserCenter");
    }

    public static void ShowCustomerService()
    {
        PRIBERENPlatformManager.CallStaticMethod("ShowCustomerService");
    }

    public static void ExitGame()
    {
        PRIBERENPlatformManager.CallStaticMethod("ExitGame");
    }

    public static void CallCustomizedFunc(string func)
    {
        PRIBERENPlatformManager.CallStaticMethodWithParam("CallCustomizedFunc", func);
    }

    static PRIBERENPlatform.RESULT ToResult(string answer)
    {
        // An unknown answer, or none, leaves the default: NOT_LOGGED_IN.
        PRIBERENPlatform.RESULT result;
        // Enum.TryParse is case-sensitive here and also accepts a numeric string, so "1" yields
        // the value 1 whether or not a member has it; on failure result is set to its default.
        Enum.TryParse(answer, out result);
        return result;
    }
}

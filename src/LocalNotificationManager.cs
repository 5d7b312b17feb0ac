/*
 * Static helpers for scheduling local notifications and building times of day. The shared dt holds
 * a time of day; the date getters pair it with today's date and store the result back in dt.
 */
using System;


public class LocalNotificationManager
{
    public static LocalNotificationManager instance = new LocalNotificationManager();
    public static DateTime dt = new DateTime();

    public LocalNotificationManager()
    {

    }

    public static LocalNotificationManager Instance
    {
        get
        {
            return instance;
        }
    }

    public static void ClearLocalNotification()
    {
    }


    public static void AddLocalNotification(string strText, string strTime)
    {
        // Forwards text and time unchanged to the platform manager.
        PRIBERENPlatformManager.AndroidPushData(strText, strTime);
    }

    public static string GetStringDateTime()
    {
        dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, dt.Hour, dt.Minute, dt.Second);
        return dt.ToString("HH:mm:ss");
    }

    public static DateTime GetDateTime()
    {
        dt = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, dt.Hour, dt.Minute, dt.Second);
        return dt;
    }

    public static DateTime GetNowDateTime()
    {
        return DateTime.Now;
    }

    public static System.DateTime StringTimeConvertToDateTime(string strTime, System.DateTime dt)
    {
        DateTime t = new DateTime();

        // TryParse overwrites the dt argument, so its incoming value is never used. An unparsable
        // strTime falls back to midnight, and "18:30" gives today at 18:30:00.
        if (DateTime.TryParse(strTime, out dt))
        {
            t = dt;
        }

        return DateTime.Parse(t.ToString("HH:mm:ss"));
    }

    public static System.DateTime AddDays(double value)
    {
        return dt.AddDays(value);
    }
}

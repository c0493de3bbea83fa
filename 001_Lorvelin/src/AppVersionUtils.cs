/*
 * Defines string constants that name the Android and iOS app URL, app version and rate URL
 * entries, and compares dotted version strings numerically, part by part.
 */
using UnityEngine;

public class AppVersionUtils
{
    public const string ANDROID_APP_URL = "AndroidAppURL";      // 安卓app地址
    public const string ANDROID_APP_VERSION = "AndroidAppVersion";      // 安卓app版本
    public const string IOS_APP_URL = "IOSAppURL";              // IOSapp地址
    public const string IOS_APP_VERSION = "IOSAppVersion";      // IOSapp版本
    public const string ANDROID_RATE_URL = "AndroidRateURL";
    public const string IOS_RATE_URL = "IOSRateURL";

    //版本小于
    public static bool Lower(string version1, string version2)
    {
        // Returns true only when version1 is strictly lower than version2. A null or empty input,
        // equal versions, or any part that int.Parse rejects all give false.
        if (string.IsNullOrEmpty(version1) || string.IsNullOrEmpty(version2))
        {
            return false;
        }
        string[] array1 = version1.Split(new char[] { '.' });
        string[] array2 = version2.Split(new char[] { '.' });
        try
        {
            // Missing trailing parts count as 0, so "1.2" equals "1.2.0". For "1.2" against
            // "1.2.1" the first two parts match, then 0 < 1 returns true. The first differing part
            // decides, so "1.10" is higher than "1.9".
            for (int i = 0; i < Mathf.Max(array1.Length, array2.Length); ++i)
            {
                int v1 = i < array1.Length ? int.Parse(array1[i]) : 0;
                int v2 = i < array2.Length ? int.Parse(array2[i]) : 0;
                if (v1 != v2)
                {
                    return v1 < v2;
                }
            }
        }
        catch
        {
            return false;
        }
        return false;
    }
}

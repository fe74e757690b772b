/*
 * Gathers device and environment details as strings. They come either from Unity's Application,
 * SystemInfo and Screen APIs or through Unity's Java interop calls into
 * com.unity3d.player.UnityPlayer and com.common.utils.Util. GetDeviceInfo maps each PhoneTag to
 * one source. The other static methods each wrap a Java call: some return strings, and others
 * invoke actions such as opening a URL.
 */
using UnityEngine;

public class DeviceMgr
{
    /// <summary>
    /// Keys for GetDeviceInfo. GAME_VERSION and ROM have no case there, so they yield string.Empty.
    /// </summary>
    public enum PhoneTag
    {
        APK_VERSION,
        GAME_VERSION,
        GPU,
        CPU,
        CPU_ABI,
        OS,
        SDK,
        MODEL,
        MOBILEID,
        RESOLUTION,
        RAM,
        ROM,
        NET,
        UID,
        COUNTRY
    }

    public static string GetDeviceInfo(PhoneTag tag)
    {
        // This is the result for any tag the switch does not match.
        string info = string.Empty;
        switch (tag)
        {
            case PhoneTag.COUNTRY:
                info = GetCountry();
                break;
            case PhoneTag.APK_VERSION:
                info = Application.version;
                break;
            case PhoneTag.GPU:
                info = SystemInfo.graphicsDeviceName;
                break;
            case PhoneTag.CPU:
                info = SystemInfo.processorType;
                break;
            case PhoneTag.CPU_ABI:
                info = GetCpuArchitecture();
                break;
            case PhoneTag.OS:
                info = SystemInfo.operatingSystem;
                break;
            case PhoneTag.SDK:
                info = GetAndroidSDKVersion();
                break;
            case PhoneTag.MODEL:
                info = SystemInfo.deviceModel;
                break;
            case PhoneTag.MOBILEID:
                info = getDeviceBrand();
                break;
            case PhoneTag.RESOLUTION:
                // Takes only the first listed resolution, so a list starting with 1920x1080 gives
                // "1920x1080". With an empty list it falls back to the Java getDevicePixels call.
                Resolution[] resolutions = Screen.resolutions;
                if (resolutions.Length > 0)
                {
                    info = string.Format("{0}x{1}", resolutions[0].width, resolutions[0].height);
                }
                else
                {
                    info = GetDevicePixels();
                }
                break;
            case PhoneTag.RAM:
                // Unity reports systemMemorySize as an int in megabytes; here it is converted to
                // its decimal text.
                info = SystemInfo.systemMemorySize.ToString();
                break;
            case PhoneTag.NET:
                // Only carrier data and local area network are told apart. NotReachable and any
                // other value fall through to "unconnected".
                if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
                {
                    info = "2G/3G/4G";
                }
                else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
                {
                    info = "wifi";
                }
                else
                {
                    info = "unconnected";
                }
                break;
            case PhoneTag.UID:
                info = SystemInfo.deviceUniqueIdentifier;
                break;
        }
        return info;
    }

    public static string GetCpuArchitecture()
    {
        // Each wrapper builds a new AndroidJavaClass on every call, with no caching, and returns
        // whatever the named static Java method returns.
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.CallStatic<string>("getDeviceCpuArch");
    }

    public static string GetAndroidSDKVersion()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.CallStatic<string>("getAndroidSDKVersion");
    }

    public static string getDeviceBrand()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.CallStatic<string>("getDeviceBrand");
    }

    public static string GetSystemModel()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.CallStatic<string>("getSystemModel");
    }

    public static string GetDevicePixels()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return jc.CallStatic<string>("getDevicePixels");
    }

    public static void OpenApplication(string pkgName, string url)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.common.utils.Util");
        // Util calls first fetch an instance through the static method I, then invoke the named
        // instance method on it.
        AndroidJavaObject instance = jc.CallStatic<AndroidJavaObject>("I");
        instance.Call("OpenApplication", pkgName, url);
    }

    public static void OpenURL(string url)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.common.utils.Util");
        AndroidJavaObject instance = jc.CallStatic<AndroidJavaObject>("I");
        instance.Call("OpenUrl", url);
    }

    public static string GetCountry()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.common.utils.Util");
        AndroidJavaObject instance = jc.CallStatic<AndroidJavaObject>("I");
        return instance.Call<string>("GetCountry");
    }

    /// <summary>
    /// Invokes the same OpenUrl Java method as OpenURL, passing the given url.
    /// </summary>
    public static void MakeScore(string url)
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.common.utils.Util");
        AndroidJavaObject instance = jc.CallStatic<AndroidJavaObject>("I");
        instance.Call("OpenUrl", url);
    }

    public static void ExitGame()
    {
        AndroidJavaClass playerActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // The currentActivity static field of UnityPlayer is read and passed as the sole argument
        // to Util's ShowTip.
        AndroidJavaObject activity = playerActivity.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaClass jc = new AndroidJavaClass("com.common.utils.Util");
        AndroidJavaObject instance = jc.CallStatic<AndroidJavaObject>("I");
        instance.Call("ShowTip", activity);
    }
}

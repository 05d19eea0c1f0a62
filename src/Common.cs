using UnityEngine;

public static class Common
{
    /// <summary>
    /// Asks the device, through the game's Android tool plugin, whether the package is installed.
    /// </summary>
    public static bool IsAppInstalled(string packageName)
    {
        AndroidJavaClass tool = new AndroidJavaClass("com.ari.tool.UnityAndroidTool");
        return tool.CallStatic<bool>("isAppInstalled", packageName);
    }
}

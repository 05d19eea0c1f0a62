/// <summary>
/// Passes a headline, subject and text to the static "share" method of an Android Java plugin
/// class, created on first use and cached in a static field; any exception from the call is logged
/// as a warning and not rethrown.
/// </summary>
public class DRAVATROSharingManager {
    private static UnityEngine.AndroidJavaClass sharePluginClass;
    public DRAVATROSharingManager() { }
    public static void Share(string handline, string subject, string text) {
        if (sharePluginClass == null) {
            DRAVATROSharingManager.sharePluginClass = new UnityEngine.AndroidJavaClass("com.ari.tool.UnityAndroidTool");
        }
        if (sharePluginClass != null) {
            try {
                UnityEngine.Debug.Log("share call start");
                DRAVATROSharingManager.sharePluginClass.CallStatic("share", new object[] {
                    handline,
                    subject,
                    text});
                UnityEngine.Debug.Log("share call end");
            } catch(System.Exception e) {
                UnityEngine.Debug.LogWarning(e.Message);
            }
        }
    }
}

/*
 * Holds game-wide settings as public static fields grouped into nested classes: the XY app link
 * and id, menu placement and timing, free-cash bonus amounts and the multiplayer switch. They are
 * fields rather than constants, so any code can reassign them at run time.
 */
using UnityEngine;

/// <summary>
/// The game's fixed settings.
/// </summary>
public static class Config
{
    public static bool XYWidgetEnabled = true;
    public static string X_Y_APP_LINK = "market://details?id=com.dravatro.xy";
    public static string X_Y_APP_ID = "com.dravatro.xy";

    public static class Menu
    {
        public static Vector3 DownPos = new Vector3(0, -1000, 0);
        public static float MenuTransitionTime = 0.3f;
    }

    public static class FreeCash
    {
        public static int InviteFriendsBonus = 5000;
        public static int LikeFBPageBonus = 5000;
        public static int ConnectFBPageBonus = 10000;
        public static int XYInstallBonus = 20000;
        public static int WatchVideoBonus = 1000;
    }

    public static class Game
    {
        public static class Multiplayer
        {
            public static bool MultiplayerEnabled = true;
        }
    }
}

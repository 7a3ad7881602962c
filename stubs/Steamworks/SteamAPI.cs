// Stand-in for Steamworks.NET's SteamUserStats, SteamUtils and SteamFriends: they answer as when Steam is not running.
namespace Steamworks
{
    /// <summary>
    /// Every method in this file answers false, zero, AppId 0 or an empty string; Steamworks.NET's
    /// versions throw InvalidOperationException while the Steam API is uninitialised.
    /// </summary>
    public static class SteamUserStats
    {
        public static bool RequestCurrentStats()
        {
            return false;
        }

        public static bool SetAchievement(string name)
        {
            return false;
        }

        public static bool ClearAchievement(string name)
        {
            return false;
        }

        public static bool GetAchievement(string name, out bool achieved)
        {
            achieved = false;
            return false;
        }

        public static string GetAchievementDisplayAttribute(string name, string key)
        {
            return "";
        }

        public static bool SetStat(string name, int data)
        {
            return false;
        }

        public static bool SetStat(string name, float data)
        {
            return false;
        }

        public static bool GetStat(string name, out int data)
        {
            data = 0;
            return false;
        }

        public static bool GetStat(string name, out float data)
        {
            data = 0f;
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }
    }

    public static class SteamUtils
    {
        public static AppId_t GetAppID()
        {
            return new AppId_t(0);
        }
    }

    public static class SteamFriends
    {
        public static string GetPersonaName()
        {
            return "";
        }
    }
}

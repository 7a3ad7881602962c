// Stand-in for the Steamworks.NET SteamManager script: Steam is not running here, so it is never initialised.
public static class SteamManager
{
    /// <summary>
    /// Always false here, while the real script turns true once SteamAPI.Init succeeds.
    /// </summary>
    public static bool Initialized
    {
        get { return false; }
    }
}

// Stand-in for Steamworks.NET's ids, result codes, callback structs and Callback<T>; no callback is ever dispatched without Steam.
using System;

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1,
        k_EResultInvalidParam = 2
    }

    public struct AppId_t
    {
        internal readonly uint m_AppId;

        internal AppId_t(uint value)
        {
            m_AppId = value;
        }
    }

    public struct CGameID
    {
        private readonly ulong m_GameID;

        public CGameID(AppId_t appId)
        {
            m_GameID = appId.m_AppId;
        }

        public static explicit operator ulong(CGameID id)
        {
            return id.m_GameID;
        }

        public override string ToString()
        {
            return m_GameID.ToString();
        }
    }

    public struct CSteamID
    {
        private readonly ulong m_SteamID;

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public struct UserStatsReceived_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
        public CSteamID m_steamIDUser;
    }

    public struct UserStatsStored_t
    {
        public ulong m_nGameID;
        public EResult m_eResult;
    }

    public struct UserAchievementStored_t
    {
        public ulong m_nGameID;
        public string m_rgchAchievementName;
        public uint m_nCurProgress;
        public uint m_nMaxProgress;
    }

    public class Callback<T>
    {
        private Callback()
        {
        }

        /// <summary>
        /// The handler is dropped and nothing is registered, unlike Steamworks.NET, where Create
        /// registers the handler to run from SteamAPI.RunCallbacks.
        /// </summary>
        public static Callback<T> Create(Action<T> handler)
        {
            return new Callback<T>();
        }
    }
}

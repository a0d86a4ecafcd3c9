// Stand-in for Steamworks.NET (Steamworks): Steam is never running here. The client calls that need a running
// Steam throw, as the wrapper does when it is not initialised.
using System;

namespace Steamworks
{
    public static class SteamAPI
    {
        internal static void RequireRunning()
        {
            // Thrown on every call here. Steamworks.NET throws this only until SteamAPI.Init
            // succeeds.
            throw new InvalidOperationException("Steamworks is not initialized.");
        }
    }

    public struct CSteamID : IEquatable<CSteamID>
    {
        public static readonly CSteamID Nil = new CSteamID();

        public ulong m_SteamID;

        public bool Equals(CSteamID other)
        {
            return m_SteamID == other.m_SteamID;
        }

        public override bool Equals(object obj)
        {
            return obj is CSteamID other && Equals(other);
        }

        public override int GetHashCode()
        {
            return m_SteamID.GetHashCode();
        }

        public override string ToString()
        {
            return m_SteamID.ToString();
        }
    }

    public static class SteamUser
    {
        public static CSteamID GetSteamID()
        {
            SteamAPI.RequireRunning();
            return CSteamID.Nil;
        }
    }

    public static class SteamFriends
    {
        public static int GetLargeFriendAvatar(CSteamID steamIDFriend)
        {
            SteamAPI.RequireRunning();
            return 0;
        }
    }

    public static class SteamUtils
    {
        public static bool GetImageSize(int iImage, out uint pnWidth, out uint pnHeight)
        {
            SteamAPI.RequireRunning();
            pnWidth = 0;
            pnHeight = 0;
            return false;
        }

        public static bool GetImageRGBA(int iImage, byte[] pubDest, int nDestBufferSize)
        {
            SteamAPI.RequireRunning();
            return false;
        }
    }
}

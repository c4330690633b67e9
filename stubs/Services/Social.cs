// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms: nobody is signed in; Authenticate and ReportScore answer false, the UIs show nothing.
using System;

namespace UnityEngine.SocialPlatforms
{
    public interface IUserProfile
    {
        string userName { get; }
        string id { get; }
        bool isFriend { get; }
    }

    public interface ILocalUser : IUserProfile
    {
        void Authenticate(Action<bool> callback);
        void Authenticate(Action<bool, string> callback);
        bool authenticated { get; }
        bool underage { get; }
    }

    internal class SignedOutUser : ILocalUser
    {
        public string userName { get { return string.Empty; } }
        public string id { get { return "0"; } }
        public bool isFriend { get { return false; } }
        public bool authenticated { get { return false; } }
        public bool underage { get { return false; } }

        public void Authenticate(Action<bool> callback) { if (callback != null) callback(false); }
        public void Authenticate(Action<bool, string> callback) { if (callback != null) callback(false, "No social platform is available."); }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static readonly SocialPlatforms.ILocalUser user = new SocialPlatforms.SignedOutUser();

        public static SocialPlatforms.ILocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { if (callback != null) callback(false); }
        public static void ShowLeaderboardUI() { }
        public static void ShowAchievementsUI() { }
    }
}

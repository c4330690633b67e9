// Stand-in for UnityEngine.Social and UnityEngine.SocialPlatforms (backed by Google Play Games): authenticating signs in one local player (id "local-player", name "Player"); a leaderboard keeps each reported score that beats the player's best, as a file under the save folder's playgames/.
using System;
using System.IO;
using GooglePlayGames;

namespace UnityEngine.SocialPlatforms
{
    public class LocalUser
    {
        public string id { get { return "local-player"; } }
        public string userName { get { return "Player"; } }
        public bool authenticated { get; private set; }

        public void Authenticate(Action<bool> callback)
        {
            if (!authenticated) System.Console.Out.WriteLine("Play Games: signed in as " + userName + " (" + id + ")");
            authenticated = true;
            callback(true);
        }

        internal void SignOut() { authenticated = false; }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        static SocialPlatforms.LocalUser user = new SocialPlatforms.LocalUser();

        static Social()
        {
            EngineLoop.onReset += delegate { user = new SocialPlatforms.LocalUser(); };
        }

        public static SocialPlatforms.LocalUser localUser { get { return user; } }

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            string file = PlayGamesPlatform.PathOf(board);
            if (!File.Exists(file) || long.Parse(File.ReadAllText(file)) < score) File.WriteAllText(file, score.ToString());
            callback(true);
        }
    }
}

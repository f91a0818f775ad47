// Stand-in for the Google Play Games plugin (an outside SDK, not in this repo): PlayGamesPlatform,
// the Social platform. Sign-in succeeds for a local user; the leaderboard and achievements
// screens and score and progress reports are printed as `[GooglePlay] ...`.
using UnityEngine;
using UnityEngine.SocialPlatforms;
using GooglePlayGames.BasicApi;

namespace GooglePlayGames
{
    public class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform s_instance;
        PlayGamesLocalUser m_localUser = new PlayGamesLocalUser();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance
        {
            get
            {
                if (s_instance == null)
                    s_instance = new PlayGamesPlatform();
                return s_instance;
            }
        }

        public static void InitializeInstance(PlayGamesClientConfiguration configuration)
        {
        }

        /// <summary>Makes this platform Social.Active.</summary>
        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser { get { return m_localUser; } }

        public void ReportScore(long score, string board, System.Action<bool> callback)
        {
            System.Console.Out.WriteLine("[GooglePlay] score " + score + " reported to leaderboard " + board);
            if (callback != null)
                callback(true);
        }

        public void ReportProgress(string achievementID, double progress, System.Action<bool> callback)
        {
            System.Console.Out.WriteLine("[GooglePlay] achievement " + achievementID + " progress " + progress);
            if (callback != null)
                callback(true);
        }

        public void ShowAchievementsUI()
        {
            System.Console.Out.WriteLine("[GooglePlay] achievements screen shown");
        }

        public void ShowLeaderboardUI()
        {
            System.Console.Out.WriteLine("[GooglePlay] leaderboard screen shown");
        }
    }

    /// <summary>The signed-in player of this device.</summary>
    public class PlayGamesLocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }

        public void Authenticate(System.Action<bool> callback)
        {
            authenticated = true;
            System.Console.Out.WriteLine("[GooglePlay] signed in");
            if (callback != null)
                callback(true);
        }
    }
}

// Stand-in for Google Play Games (a sign-in service, not rebuilt): one local player, who signs in
// at once; what the game reports or opens is printed.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames.BasicApi {
    public struct PlayGamesClientConfiguration {
        public class Builder {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames {
    public class PlayGamesPlatform : ISocialPlatform, ILocalUser {
        public static PlayGamesPlatform Instance { get; private set; }
        bool authenticated;

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration config) { Instance = new PlayGamesPlatform(); }

        /// <summary>Routes Social to Play Games.</summary>
        public static PlayGamesPlatform Activate() => (PlayGamesPlatform)(Social.Active = Instance);

        public ILocalUser localUser => this;
        public bool IsAuthenticated() => authenticated;

        public void Authenticate(Action<bool> callback) {
            authenticated = true;
            Console.WriteLine("play games: signed in");
            callback(true);
        }

        public void ShowLeaderboardUI(string leaderboardId) { Console.WriteLine("play games: leaderboard " + leaderboardId); }
        public void ShowAchievementsUI() { Console.WriteLine("play games: achievements"); }

        /// <summary>
        /// Like ReportProgress, this sends nothing and always calls back true. The real Play Games
        /// client submits to its servers and can call back false.
        /// </summary>
        public void ReportScore(long score, string board, Action<bool> callback) {
            Console.WriteLine("play games: score " + score + " to " + board);
            callback(true);
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback) {
            Console.WriteLine("play games: " + achievementID + " " + progress + "%");
            callback(true);
        }
    }
}

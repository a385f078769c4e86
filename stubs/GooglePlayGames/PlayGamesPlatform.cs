// Stand-in for Google Play Games sign-in: signs in the account GAME_ACCOUNT="id:name" (read at each call), fails when it is unset.
using System;
using GooglePlayGames.BasicApi;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
    public sealed class PlayGamesPlatform : ISocialPlatform
    {
        static PlayGamesPlatform instance;
        readonly PlayGamesLocalUser user;

        PlayGamesPlatform() { user = new PlayGamesLocalUser(this); }

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        /// <summary>
        /// The configuration is ignored. Play Games applies it to the client it creates.
        /// </summary>
        public static void InitializeInstance(PlayGamesClientConfiguration configuration) { instance ??= new PlayGamesPlatform(); }

        public static PlayGamesPlatform Activate()
        {
            Social.Active = Instance;
            return Instance;
        }

        public ILocalUser localUser => user;

        // Answers at once: true with GAME_ACCOUNT's account signed in, else false with nobody signed in.
        public void Authenticate(Action<bool> callback, bool silent)
        {
            string account = Environment.GetEnvironmentVariable("GAME_ACCOUNT");
            if (string.IsNullOrEmpty(account))
            {
                user.Set(false, "", "");
            }
            else
            {
                int colon = account.IndexOf(':');
                string id = colon < 0 ? account : account.Substring(0, colon);
                string name = colon < 0 ? account : account.Substring(colon + 1);
                user.Set(id.Length > 0, id, name);
            }
            callback?.Invoke(user.authenticated);
        }

        public void SignOut() => user.Set(false, "", "");

        public void ShowLeaderboardUI()
        {
            if (user.authenticated) Debug.Log("Play Games: the leaderboard is shown for " + user.userName);
            else Debug.LogWarning("Play Games: ShowLeaderboardUI can only be called after authentication");
        }

        sealed class PlayGamesLocalUser : ILocalUser
        {
            readonly PlayGamesPlatform platform;

            public PlayGamesLocalUser(PlayGamesPlatform platform) { this.platform = platform; }

            public string id { get; private set; } = "";
            public string userName { get; private set; } = "";
            public bool authenticated { get; private set; }

            public void Set(bool signedIn, string newId, string newName)
            {
                authenticated = signedIn;
                id = signedIn ? newId : "";
                userName = signedIn ? newName : "";
            }

            public void Authenticate(Action<bool> callback) => platform.Authenticate(callback, false);
        }
    }
}

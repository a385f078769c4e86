// Stand-in for Unity's Social API: hands on to the active social platform (by default one that never signs in).
using System;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    /// <summary>
    /// Forwards Social calls to Active, by default a lazily made platform whose user never
    /// authenticates and has empty id and name.
    /// </summary>
    public static class Social
    {
        static ISocialPlatform active;

        public static ISocialPlatform Active
        {
            get => active ??= new NoPlatform();
            set => active = value;
        }

        public static ILocalUser localUser => Active.localUser;

        public static void ShowLeaderboardUI() => Active.ShowLeaderboardUI();

        sealed class NoPlatform : ISocialPlatform, ILocalUser
        {
            public ILocalUser localUser => this;
            public string id => "";
            public string userName => "";
            public bool authenticated => false;
            public void Authenticate(Action<bool> callback) => callback?.Invoke(false);
            public void ShowLeaderboardUI() => Debug.Log("Social: no platform is active, no leaderboard to show");
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ISocialPlatform
    {
        ILocalUser localUser { get; }
        void ShowLeaderboardUI();
    }

    public interface ILocalUser
    {
        string id { get; }
        string userName { get; }
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}

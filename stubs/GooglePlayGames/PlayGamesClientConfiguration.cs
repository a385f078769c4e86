// Stand-in for the Play Games client configuration: an empty configuration from its Builder.
namespace GooglePlayGames.BasicApi
{
    public sealed class PlayGamesClientConfiguration
    {
        PlayGamesClientConfiguration() { }

        public sealed class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

// Stand-in for the Google Play Games plugin (an outside SDK, not in this repo): the client
// configuration and its builder (no options are used by the scripts).
namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build()
            {
                return new PlayGamesClientConfiguration();
            }
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    // A namespace only reaches other assemblies through a type in it.
    class NamespaceMarker { }
}

// A plain stand-in of the Play Games sign-in plugin, not the plugin itself: it keeps the
// configuration it was given and whether it is active, and talks to no server.
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public class PlayGamesClientConfiguration
    {
        public class Builder
        {
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration();
        }
    }
}

namespace GooglePlayGames
{
    public class PlayGamesPlatform
    {
        public static bool DebugLogEnabled;
        public static BasicApi.PlayGamesClientConfiguration configuration;
        public static bool active;

        public static void InitializeInstance(BasicApi.PlayGamesClientConfiguration config) => configuration = config;

        public static void Activate()
        {
            active = true;
            if (DebugLogEnabled)
            {
                Debug.Log("PlayGamesPlatform: activated");
            }
        }
    }
}

using UnityEngine;
using GooglePlayGames;

public class GPServices : MonoBehaviour
{
	private void Start()
	{
		// Default client configuration; InitializeInstance must come before Activate.
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();

		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		GooglePlayGames.PlayGamesPlatform.Activate();
	}
}

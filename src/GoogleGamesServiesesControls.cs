using UnityEngine;

public class GoogleGamesServiesesControls : MonoBehaviour {

	// Use this for initialization
	void Start () {
		GooglePlayGames.BasicApi.PlayGamesClientConfiguration config = new 
			GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().Build();

		// The platform must be initialized before Activate.
		GooglePlayGames.PlayGamesPlatform.InitializeInstance(config);
		
		// recommended for debugging:
		GooglePlayGames.PlayGamesPlatform.DebugLogEnabled = true;
		
		// Activate the Google Play Games platform
		GooglePlayGames.PlayGamesPlatform.Activate();
	}
	
	// Update is called once per frame
	void Update () {
	
		// Escape is the Android back button here, so back opens the leaderboard.
		if (Input.GetKeyUp(KeyCode.Escape))
			Social.ShowLeaderboardUI();
	}
}

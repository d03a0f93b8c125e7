// Stand-in for Google Play Games (GooglePlayGames, GooglePlayGames.BasicApi) and UnityEngine.Social: sign-in always answers not signed in; leaderboards and scores are written out.
using System;

namespace GooglePlayGames.BasicApi {
	public class PlayGamesClientConfiguration {
		public class Builder {
			public PlayGamesClientConfiguration Build () => new PlayGamesClientConfiguration ();
		}
	}
}

namespace GooglePlayGames {
	public class PlayGamesPlatform {
		public static bool DebugLogEnabled;
		public static PlayGamesPlatform Instance { get; } = new PlayGamesPlatform ();
		public static void InitializeInstance (BasicApi.PlayGamesClientConfiguration configuration) { }
		public static void Activate () { }
		public void ShowLeaderboardUI (string leaderboardId) => Console.WriteLine ("Leaderboard: " + leaderboardId);
	}
}

namespace UnityEngine {
	public class LocalUser {
		/// <summary>
		/// Always calls back false, while Unity's local user reports whether sign-in worked.
		/// </summary>
		public void Authenticate (Action<bool> callback) => callback (false);
	}

	public static class Social {
		public static LocalUser localUser { get; } = new LocalUser ();
		public static void ShowLeaderboardUI () => Console.WriteLine ("Leaderboard");

		public static void ReportScore (long score, string board, Action<bool> callback) {
			Console.WriteLine ("Score reported: " + score + " to " + board);
			callback (false);
		}
	}
}

// Stand-in for Unity Ads (UnityEngine.Advertisements): an ad is always ready; showing one is written out.
using System;

namespace UnityEngine.Advertisements {
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions {
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement {
		// What the next rewarded ad reports; only a test sets another result.
		public static ShowResult result = ShowResult.Finished;

		public static bool IsReady (string zone = null) => true;
		public static void Show () => Console.WriteLine ("Ad shown");

		public static void Show (string zone, ShowOptions options) {
			Console.WriteLine ("Ad shown: " + zone);
			options.resultCallback (result);
		}
	}
}

// Stand-in for the Game Center leaderboard binding (a service, not rebuilt): it logs each report and
// keeps the last score on each board.
using System.Collections.Generic;

public static class GameCenterBinding
{
	public static Dictionary<string, long> lastScores = new Dictionary<string, long> ();

	public static void reportScore (long score, string leaderboardId)
	{
		UnityEngine.Debug.Log ("reported " + score + " to " + leaderboardId);
		lastScores [leaderboardId] = score;
	}
}

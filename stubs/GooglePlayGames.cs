// Stand-in for Google Play Games: Activate makes it the social platform, Authenticate signs a local user in,
// and it keeps the best score of each leaderboard in memory.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform, ILocalUser
	{
		public static readonly PlayGamesPlatform Instance = new PlayGamesPlatform ();
		readonly Dictionary<string, long> best = new Dictionary<string, long> ();

		public bool authenticated { get; private set; }

		public ILocalUser localUser { get { return this; } }

		public static PlayGamesPlatform Activate ()
		{
			Social.Active = Instance;
			return Instance;
		}

		public void Authenticate (Action<bool> callback)
		{
			authenticated = true;
			callback (true);
		}

		public void ReportScore (long score, string board, Action<bool> callback)
		{
			long old;
			Debug.Log ("Play Games: score " + score + " reported to " + board);
			if (authenticated && (!best.TryGetValue (board, out old) || score > old))
				best [board] = score;
			callback (authenticated);
		}

		public void ShowLeaderboardUI (string board)
		{
			long score;
			Debug.Log ("Leaderboard " + board + ": " + (best.TryGetValue (board, out score) ? "best " + score : "no score yet"));
		}
	}
}

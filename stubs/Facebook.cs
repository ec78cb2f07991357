// Stand-in for the Facebook SDK: init answers at once, login signs a local user in, and a feed post is
// logged (link and text) and answered with no error.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook
{
	public class FBResult
	{
		public string Text;
		public string Error;
	}

	public static class FbDebug
	{
		public static void Log (string message)
		{
			Debug.Log (message);
		}
	}

	public static class FB
	{
		public static string UserId { get; private set; }

		public static void Init (Action onInitComplete, Action<bool> onHideUnity, string authResponse)
		{
			onInitComplete ();
		}

		public static void Login (string scope, Action<FBResult> callback)
		{
			UserId = "local-user";
			callback (new FBResult { Text = "logged in as " + UserId + " for " + scope });
		}

		public static void Feed (string toId, string link, string linkName, string linkCaption, string linkDescription, string picture, string mediaSource, string actionName, string actionLink, string reference, Dictionary<string, string[]> properties, Action<FBResult> callback)
		{
			Debug.Log ("Facebook feed: " + link + " " + linkName);
			callback (new FBResult { Text = "posted" });
		}
	}
}

/*
 * Drives the store and the race scene frame by frame through Example and Engine, then checks
 * labels, saved PlayerPrefs and console output. Most tests start from Race, which launches with a
 * fresh PlayerPrefs file, sets Shared.Instance.mode and runs past Countdown before anything is
 * touched. Restart reloads level 1 but keeps PlayerPrefs and Shared.Instance, so settings and
 * purchases carry into the next race. Log swaps Console.Out so that prints for ads, leaderboards
 * and sharing can be checked. OpenIAB.pays and OpenIAB.owned are static, so tests that change them
 * put them back in finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using OnePF;
using UnityEngine;
using Xunit;

// The store and the race, on the example's levels as the game loads them.
public class GameTests
{
	// Frames from the race's first frame until Begin has run: 3, 2, 1 and GO take 3.5 s.
	const int Countdown = 211;

	// A fresh phone in this mode, the race loaded and its countdown over.
	static InGameNotifier Race (int mode)
	{
		// A new temp file per call gives empty PlayerPrefs, so no saved car, coins or settings
		// come in from another test.
		Example.Launch (Path.GetTempFileName ());
		// The mode is set before the level loads, because the race reads it on load to pick its
		// traffic, timer and leaderboard.
		Shared.Instance.mode = mode;
		return Restart ();
	}

	// The race loaded again and its countdown over.
	static InGameNotifier Restart ()
	{
		// Nothing is relaunched here. Example.Notifier is read after the frames, so it belongs to
		// the newly loaded level, not to the old one.
		Engine.LoadLevel (1);
		Frames (Countdown);
		return Example.Notifier;
	}

	/// <summary>
	/// A count of zero or less runs no frame.
	/// </summary>
	static void Frames (int count)
	{
		for (; count > 0; count--)
			Example.Frame ();
	}

	// What the game and the stand-ins log while act runs.
	static string Log (Action act)
	{
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter ();
		Console.SetOut (log);
		try {
			act ();
		} finally {
			// Restoring in finally keeps later output on the real console even when act throws.
			Console.SetOut (console);
		}
		return log.ToString ();
	}

	static string Sku (string name)
	{
		// GetRawConstantValue only works on const fields, and GetField returns null for a wrong
		// name, which makes this line throw.
		return (string)typeof (InApp).GetField (name, BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue ();
	}

	// The player at the right of lane 2 and the lane-3 car dz from it; an overtake counts up to 5 behind.
	static void OverTake (InGameNotifier game, float dz)
	{
		Transform car = Example.PlayerCar ().transform;
		// Only x is changed and z is kept, so the lane-3 car's offset is measured from wherever
		// the player has got to.
		car.position = new Vector3 (-0.3f, 0, car.position.z);
		game.AICars [2].transform.position = new Vector3 (1.107f, 0, car.position.z + dz);
		// OverTakes is called directly instead of waiting a frame. For example, dz -2 counts, but
		// -6 is more than 5 behind and does not.
		game.OverTakes ();
	}

	[Fact]
	public void StoreGivesOnlyWhatIsPaidOrOwned ()
	{
		Example.Launch (Path.GetTempFileName ());
		InApp store = Example.Store;
		float coins = Shared.Instance.currency;
		// With pays false, products 1 and 5 stay unpaid, so coins, the coin label and RemoveAds
		// must not change.
		store.purchaseProd (1);
		store.purchaseProd (5);
		Assert.Equal (coins, Shared.Instance.currency);
		Assert.Equal (coins.ToString (), store.l1.text);
		Assert.Equal (0, PlayerPrefs.GetInt ("RemoveAds", 0));

		OpenIAB.pays = true;
		try {
			store.purchaseProd (1);
			// Product 1 adds 25000 coins, saves them under Currency and writes the new total into
			// all three labels.
			Assert.Equal (coins + 25000, PlayerPrefs.GetFloat ("Currency", 0));
			Assert.Equal (new[] { store.l1, store.l2, store.l3 }.Select (l => l.text), Enumerable.Repeat ((coins + 25000).ToString (), 3));
			store.purchaseProd (7);
			Assert.True (Shared.Instance.isMultiplier ());
			Assert.False (store.multiplierBt.enabled);
			store.purchaseProd (4);
			Assert.Equal (1, PlayerPrefs.GetInt ("UnlockCar07", 0));
			Assert.Equal (1, PlayerPrefs.GetInt ("UnlockDone", 0));
			Assert.Equal (1, PlayerPrefs.GetInt ("RemoveAds", 0));
			// One frame after product 4, Example.Store is a different object, so that purchase
			// reloads the scene. From here on the test reads Example.Store instead of store.
			Example.Frame ();
			Assert.NotSame (store, Example.Store);

			// RemoveAds is cleared by hand so that product 5 has something to set on the reloaded
			// store.
			PlayerPrefs.SetInt ("RemoveAds", 0);
			Example.Store.purchaseProd (5);
			Assert.Equal (1, PlayerPrefs.GetInt ("RemoveAds", 0));
			Assert.False (Example.Store.AdsBt.enabled);

			OpenIAB.pays = false;
			// A fresh launch drops the unlocks from the paid purchases above. With pays false,
			// only the owned SKUs can grant anything.
			Example.Launch (Path.GetTempFileName ());
			store = Example.Store;
			OpenIAB.owned.Add (Sku ("SKU4"));
			OpenIAB.owned.Add (Sku ("SKU5"));
			// Product 6 goes unpaid, but with SKU4 and SKU5 owned it still unlocks car 01, removes
			// ads and reloads like product 4.
			store.purchaseProd (6);
			Assert.Equal (1, PlayerPrefs.GetInt ("UnlockCar01", 0));
			Assert.Equal (1, PlayerPrefs.GetInt ("RemoveAds", 0));
			Assert.False (store.AdsBt.enabled);
			Example.Frame ();
			Assert.NotSame (store, Example.Store);
		} finally {
			// The flags are reset here so that later tests start unpaid with nothing owned.
			OpenIAB.pays = false;
			OpenIAB.owned.Clear ();
		}
	}

	[Fact]
	public void RaceStartsAfterTheCountdownWithTheCarsStatsAndTheModesTraffic ()
	{
		Example.Launch (Path.GetTempFileName ());
		PlayerPrefs.SetString ("SelectedCar", "03");
		// MaxSpeed takes this saved value for car 03, as the stats check below shows.
		PlayerPrefs.SetString ("CarVelocity03", "0.9");
		Shared.Instance.mode = 2;
		Engine.LoadLevel (1);
		InGameNotifier game = Example.Notifier;
		TransformCarController car = Example.PlayerCar ();
		// Sixty frames in, the first count label is fully shown, the car is still at z 0 and the
		// oncoming traffic is still hidden.
		Frames (60);
		Assert.Equal (1, game.count3.alpha);
		Assert.Equal (0, car.transform.position.z);
		Assert.DoesNotContain (game.AICars2WayOp, ai => ai.gameObject.activeSelf);
		Frames (Countdown - 60);
		Assert.Equal (0, game.count3.alpha);
		// MaxSpeed comes from CarVelocity03, and the other three are the values this race gives
		// car 03.
		Assert.Equal (new[] { 0.9f, 0.06f, 0.012f, 0.15f }, new[] { car.MaxSpeed, car.MaxSteer, car.brakeValue, car.MinSpeed });
		// In mode 2 the one-way AICars stay hidden and every two-way car is shown.
		Assert.DoesNotContain (game.AICars, ai => ai.gameObject.activeSelf);
		Assert.All (game.AICars2Way, ai => Assert.True (ai.gameObject.activeSelf));
		Assert.All (game.AICars2WayOp, ai => Assert.True (ai.gameObject.activeSelf));
		Frames (1);
		// The car only moves on the first frame after Countdown.
		Assert.True (car.transform.position.z > 0);
	}

	[Fact]
	public void HudFollowsTheCarAndTheTraffic ()
	{
		InGameNotifier game = Race (1);
		TransformCarController car = Example.PlayerCar ();
		// Speed and top-speed time are the values mode 1 shows 227 frames after the countdown.
		Frames (227);
		Assert.Equal ("104", game.speed.text);
		Assert.Equal ("01.0s", game.topSpeedLabel.text);
		Assert.Equal (((int)(car.distanceCovered / 10)).ToString (), game.score.text);
		// For example, distanceCovered 1234.5 gives score "123" and a distance of 1234 / 100 +
		// 0.01 = 12.35, compared to six digits.
		Assert.Equal ((int)car.distanceCovered / 100f + 0.01, double.Parse (game.distance.text), 6);

		// A single hit lowers the shown health over several frames: 90 after 10 frames, 75 after
		// 30.
		car.gameObject.SendMessage ("OnCollisionEnter");
		Frames (10);
		Assert.Equal ("90", game.health.text);
		Frames (20);
		Assert.Equal ("75", game.health.text);

		OverTake (game, -2);
		OverTake (game, -6);
		// Only the -2 overtake counts.
		Assert.Equal ("1", game.overtakeLabel.text);

		// Mode 2: when the shown car of an oncoming pair has passed, the other takes its place ahead.
		Shared.Instance.mode = 2;
		game = Restart ();
		float z = Example.PlayerCar ().transform.position.z;
		// An x of -3.02 puts the car in the oncoming lane, and a z one unit behind the player
		// means it has been passed.
		game.AICars2WayOp [0].transform.position = new Vector3 (-3.02f, 0, z - 1);
		Frames (1);
		Assert.Equal (new[] { false, true }, game.AICars2WayOp.Take (2).Select (ai => ai.gameObject.activeSelf));
		game.AICars2WayOp [1].transform.position = new Vector3 (-3.02f, 0, z - 1);
		Frames (1);
		Assert.Equal (new[] { true, false }, game.AICars2WayOp.Take (2).Select (ai => ai.gameObject.activeSelf));
		// The first car comes back more than 70 units ahead of the player.
		Assert.True (game.AICars2WayOp [0].transform.position.z > z + 70);
	}

	[Fact]
	public void TimedRunEndsWhenTheMinuteIsOverNotOnHits ()
	{
		InGameNotifier game = Race (3);
		// Mode 3 hides the health panel and shows the timer instead.
		Assert.Equal (0, game.healthPanel.alpha);
		Assert.Equal (1, game.timer.alpha);
		Example.PlayerCar ().gameObject.SendMessage ("OnCollisionEnter");
		// After 59 s of frames the timer reads 0.9s, and the hit above has left health at 100.
		Frames (60 * 59);
		Assert.Equal ("0.9s", game.timerLabel.text);
		Assert.Equal (100, Example.PlayerCar ().health);
		Assert.Equal (0, game.GameOverScreen.alpha);
		// 120 more frames run the timer out, and only then does the game-over screen show.
		Frames (120);
		Assert.Equal ("0.0s", game.timerLabel.text);
		Assert.Equal (1, game.GameOverScreen.alpha);
		// Flat out from about 2.8 s to the end: the stretch still open is paid.
		Assert.Equal ("57.2 S", game.totalSpeed.text);
	}

	// Top speed for 3 s, a brake, one overtake, then four hits end the run.
	static string Crash (InGameNotifier game)
	{
		TransformCarController car = Example.PlayerCar ();
		// Crash depends on the race already being past Countdown.
		Frames (347);
		Engine.Hold ("Brake");
		Frames (2);
		Engine.Release ("Brake");
		OverTake (game, -2);
		// All four hits arrive before the next frame, which ends the run. Log captures whatever
		// game over prints.
		return Log (() => {
			for (int i = 0; i < 4; i++)
				car.gameObject.SendMessage ("OnCollisionEnter");
			Frames (1);
		});
	}

	[Fact]
	public void GameOverPaysSavesShowsAnAdAndReportsTheScore ()
	{
		InGameNotifier game = Race (1);
		float coins = Shared.Instance.currency;
		string log = Crash (game);
		Assert.Equal (1, game.GameOverScreen.alpha);
		// One overtake pays 20, and distance money is the shown distance times ten, rounded.
		Assert.Equal ("03.0 S", game.totalSpeed.text);
		Assert.Equal ("20", game.overtakeMoney.text);
		Assert.Equal ((int)Math.Round (double.Parse (game.distance.text) * 10), int.Parse (game.GameOverDistanceMoney.text));
		// The total is distance money plus 20 plus 30, and it is added to the coins saved under
		// Currency.
		int money = int.Parse (game.GameOverDistanceMoney.text) + 20 + 30;
		Assert.Equal (money.ToString (), game.totalMoney.text);
		Assert.Equal (coins + money, PlayerPrefs.GetFloat ("Currency", 0));
		Assert.Contains ("interstitial shown", log);
		Assert.Contains ("score " + money + " reported to LEADERBOARD_ID_MODE_1", log);

		// With the multiplier on and ads removed, the next payout is doubled and no interstitial
		// is shown.
		Shared.Instance.setMultiplier (true);
		Shared.Instance.removeAdsDone (1);
		game.OnGameOverScreenRaceClick ();
		// The race button reloads the level one frame later, so the notifier is fetched again
		// after the countdown.
		Frames (1);
		Assert.NotSame (game, Example.Notifier);
		Frames (Countdown);
		game = Example.Notifier;
		log = Crash (game);
		Assert.Equal (((int.Parse (game.GameOverDistanceMoney.text) + 50) * 2).ToString (), game.totalMoney.text);
		Assert.DoesNotContain ("interstitial", log);
		Assert.Contains ("score " + game.totalMoney.text + " reported", log);
		// Quit loads the Menu level on the next frame.
		game.OnGameOverScreenQuitClick ();
		Frames (1);
		Assert.Equal ("Menu", Application.loadedLevelName);
	}

	[Fact]
	public void CameraButtonStepsToTheNextCameraAndWraps ()
	{
		InGameNotifier game = Race (1);
		// One click from the starting camera shows the third of three cameras, and the next click
		// wraps round to the first.
		game.OnChangeCameraClick ();
		Assert.Equal (new[] { false, false, true }, Example.Cameras.Select (c => c.activeSelf));
		game.OnChangeCameraClick ();
		Assert.Equal (new[] { true, false, false }, Example.Cameras.Select (c => c.activeSelf));
	}

	[Fact]
	public void PauseStopsTheRaceAndItsButtonsResumeReloadOrQuit ()
	{
		InGameNotifier game = Race (1);
		Transform car = Example.PlayerCar ().transform;
		game.OnPauseClick ();
		float z = car.position.z;
		// While paused, ten frames leave the car where it was.
		Frames (10);
		Assert.Equal (z, car.position.z);
		Assert.Equal (1, game.PauseScreen.alpha);
		game.OnPauseScreenRaceClick ();
		Frames (1);
		Assert.True (car.position.z > z);
		Assert.Equal (0, game.PauseScreen.alpha);

		game.OnPauseClick ();
		// Quit opens the confirm popup over the pause screen and disables the pause button. No
		// brings both back.
		game.OnPauseScreenQuitClick ();
		Assert.Equal (new[] { 1f, 0f }, new[] { game.popup.alpha, game.PauseScreen.alpha });
		Assert.False (game.pause.enabled);
		game.PopupNoClick ();
		Assert.Equal (new[] { 0f, 1f }, new[] { game.popup.alpha, game.PauseScreen.alpha });
		Assert.True (game.pause.enabled);

		// After the reload the second control object is shown and Steeringmode is 2.
		game.OnPauseControl01Click ();
		game.OnPauseScreenRaceClick ();
		Frames (1);
		Assert.NotSame (game, Example.Notifier);
		Frames (Countdown);
		Assert.Equal (new[] { false, true }, Example.Ctrls.Select (c => c.activeSelf));
		Assert.Equal (2, Shared.Instance.Steeringmode);

		game = Example.Notifier;
		game.OnPauseClick ();
		game.OnPauseScreenQuitClick ();
		// Yes confirms the quit, and Menu loads on the next frame.
		game.PopupYesClick ();
		Frames (1);
		Assert.Equal ("Menu", Application.loadedLevelName);
		Shared.Instance.mode = 1;
		// A race loaded after quitting from pause runs again, so the pause does not carry over.
		Restart ();
		Frames (1);
		Assert.True (Example.PlayerCar ().transform.position.z > 0);
	}

	[Fact]
	public void TogglesSaveSoundMusicAndControlsForTheNextRace ()
	{
		InGameNotifier game = Race (1);
		game.OnPauseClick ();
		game.OnPauseSoundClick ();
		game.OnPauseMusicClick ();
		game.OnPauseControl02Click ();
		// Each toggle is saved at once as a PlayerPrefs string.
		Assert.Equal (new[] { "OFF", "OFF", "isAnalog" }, new[] { "Sound", "Music", "Controller" }.Select (key => PlayerPrefs.GetString (key, null)));
		Assert.Equal (0, AudioListener.volume);
		Assert.Equal (0, game.audio [0].volume);
		// Here x scale 0 is the off state for sound, music and control01, and 1 is the state of
		// the chosen control02.
		Assert.Equal (new[] { 0f, 0f, 0f, 1f }, new UIRect[] { game.sound, game.music, game.control01, game.control02 }.Select (t => t.transform.localScale.x));

		game.OnPauseSoundClick ();
		game.OnPauseControl01Click ();
		Assert.Equal (new[] { "ON", "isTilt" }, new[] { "Sound", "Controller" }.Select (key => PlayerPrefs.GetString (key, null)));
		Assert.Equal (1, AudioListener.volume);
		Assert.Equal (new[] { 1f, 0f }, new UIRect[] { game.control01, game.control02 }.Select (t => t.transform.localScale.x));

		// A reload reads the saved settings back: music stays muted, and the sound and music marks
		// come back as 1 and 0.
		Engine.LoadLevel (1);
		game = Example.Notifier;
		Assert.Equal (0, game.audio [0].volume);
		Assert.Equal (new[] { 1f, 0f }, new UIRect[] { game.sound, game.music }.Select (t => t.transform.localScale.x));
	}

	[Fact]
	public void HornMovesTheNearestCarAheadInTheLaneWithinTwenty ()
	{
		InGameNotifier game = Race (1);
		float z = Example.PlayerCar ().transform.position.z;
		TransformCarControllerAI behind = game.AICars [1], ahead = game.AICars [0];
		// This car is in the horn lane but behind the player, so it is never moved.
		behind.transform.position = new Vector3 (-1.107f, 0, z - 3);
		ahead.lane = 2;
		ahead.transform.position = new Vector3 (-1.107f, 0, z + 25);
		// At 25 ahead the car is past the 20 limit, so neither lane changes. At 10 ahead it moves
		// to lane 3.
		game.OnHornPress ();
		Assert.Equal (new[] { 2, 2 }, new[] { ahead.lane, behind.lane });
		ahead.transform.position = new Vector3 (-1.107f, 0, z + 10);
		game.OnHornPress ();
		Assert.Equal (new[] { 3, 2 }, new[] { ahead.lane, behind.lane });
	}

	[Fact]
	public void LeaderboardOpensTheModesBoardOnceSignedIn ()
	{
		Example.Launch (Path.GetTempFileName ());
		Shared.Instance.mode = 2;
		Engine.LoadLevel (1);
		InGameNotifier game = Example.Notifier;
		// Before the first frame nothing is logged. After one frame the board for mode 2 opens.
		Assert.Equal ("", Log (game.onLeaderBoard));
		Frames (1);
		Assert.Contains ("Leaderboard LEADERBOARD_ID_MODE_2", Log (game.onLeaderBoard));
	}

	[Fact]
	public void FacebookShareSignsInFirstThenPostsThePayout ()
	{
		InGameNotifier game = Race (1);
		Shared.Instance.isFBLogIn = false;
		game.totalMoney.text = "157";
		// A logged-out share logs the login call first, then posts totalMoney and marks the player
		// as logged in. The second share skips the login.
		string log = Log (game.FBShares);
		Assert.Contains ("call login", log);
		Assert.Contains ("I just scored 157 in", log);
		Assert.True (Shared.Instance.isFBLogIn);
		log = Log (game.FBShares);
		Assert.DoesNotContain ("call login", log);
		Assert.Contains ("I just scored 157 in", log);
	}

	[Fact]
	public void RemoveAdsFromTheRaceBuysOnlyWhenChosenAndPaid ()
	{
		InGameNotifier game = Race (1);
		try {
			OpenIAB.pays = true;
			// This Yes, coming before any buy click, removes nothing even with pays true. No then
			// hides the popup.
			game.onAdsPurchaseYes ();
			game.popupAds.alpha = 1;
			game.onAdsPurchaseNo ();
			Assert.Equal (0, game.popupAds.alpha);
			Assert.Equal (0, Shared.Instance.isRemoveAdsDone ());
			OpenIAB.pays = false;
			// The click with pays false buys nothing, and the later Yes with pays true completes
			// the purchase.
			game.onAdsPurchaseClick ();
			Assert.Equal (0, Shared.Instance.isRemoveAdsDone ());
			OpenIAB.pays = true;
			game.onAdsPurchaseYes ();
		} finally {
			OpenIAB.pays = false;
		}
		Assert.Equal (1, Shared.Instance.isRemoveAdsDone ());
		Assert.False (game.adsBt.enabled);
		// The reloaded race reads the saved flag and keeps its ads button disabled.
		Assert.False (Restart ().adsBt.enabled);
	}
}

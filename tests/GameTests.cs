/*
 * Loads scene 1 through the host, drives it with the same commands a player would type, and checks
 * the printed screen, console output, saved prefs and object state. The constructor wipes
 * PlayerPrefs and resets the ad result before each test, because both are static and outlive any
 * single test. Load then rebuilds the scene and Find caches the menu and car. Those cached objects
 * die when the scene is rebuilt, so the tests call Find again after Restart and Apply.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Object = UnityEngine.Object;

// One class, so that the tests, which share the engine's static state, never run at once.
public class GameTests {
	Menu menu;
	VehiclePhysics car;

	public GameTests () {
		PlayerPrefs.DeleteAll ();
		Advertisement.result = ShowResult.Finished;
	}

	/// <summary>
	/// Builds a fresh scene through the host, with optional starting money, and caches its menu and
	/// car.
	/// </summary>
	string Load (int? money = null) {
		string screen = Program.Start (money);
		Find ();
		return screen;
	}

	void Find () {
		menu = Object.FindObjectOfType<Menu> ();
		car = Object.FindObjectOfType<VehiclePhysics> ();
	}

	/// <summary>
	/// Captures everything written to the console while action runs and returns it ahead of the
	/// screen that action returns, so printed sounds and ads come before "Panels:". Console.Out is
	/// restored even if action throws.
	/// </summary>
	static string Said (Func<string> action) {
		TextWriter console = Console.Out;
		var said = new StringWriter ();
		Console.SetOut (said);
		try {
			string screen = action ();
			return said + screen;
		}
		finally {
			Console.SetOut (console);
		}
	}

	/// <summary>
	/// Instantiates the named spawner's first prefab at x 0 and the given z at once, without
	/// waiting for its timer. First throws if no live spawner has that name.
	/// </summary>
	GameObject Put (string spawner, float z) {
		GameObject prefab = Object.FindObjectsOfType<SpawnManager> ().First (s => s.gameObject.name == spawner).prefabs[0];
		return Object.Instantiate (prefab, new Vector3 (0, 0, z), Quaternion.identity);
	}

	/// <summary>
	/// Puts the car at z and an obstacle on top of it, then runs one frame so their radius-1
	/// colliders touch and the crash is handled.
	/// </summary>
	string Crash (float z) {
		car.transform.position = new Vector3 (0, 0, z);
		Put ("ObstacleSpawner", z);
		return Said (() => Program.Run ("wait 1"));
	}

	[Fact]
	public void StartSpawnsSavedMapAndCarWithDrivingOff () {
		PlayerPrefs.SetInt ("Map", 2);
		PlayerPrefs.SetInt ("Car", 1);
		PlayerPrefs.SetInt ("Money", 70);
		PlayerPrefs.SetInt ("Record", 33);
		// Saved Map 2 and Car 1 pick the third map and the second car. The alpha range checks that
		// the fade has begun but not finished after one frame.
		Assert.StartsWith ("Panels: MenuPanel\nMoney: $70", Load ());
		Assert.Equal ("Snow", menu.map.name);
		Assert.Same (menu.cam, menu.map.transform.parent);
		Assert.Equal ("Pickup", car.gameObject.name);
		Assert.Equal (33, menu.record);
		// Before Play, the car, its sounds and every spawner are expected to be disabled.
		Assert.False (car.enabled || Object.FindObjectOfType<VehicleSounds> ().enabled || menu.sm.Any (s => s.enabled));
		Assert.InRange (FadeInOut.img.color.a, 0.5f, 0.99f);
	}

	[Fact]
	public void PlayShowsHudAndStartsDriving () {
		Load ();
		Assert.StartsWith ("Panels: HudPanel", Program.Run ("Play"));
		Assert.True (car.enabled && menu.sm.Length == 3 && menu.sm.All (s => s.enabled));
		// A command with no matching method is reported rather than ignored.
		Assert.StartsWith ("Unknown command", Program.Run ("Fly"));
	}

	[Fact]
	public void HoldingDrivesAndTheSceneFollows () {
		Load ();
		Program.Run ("Play");
		Program.Run ("hold 100");
		// 100 held steps at 0.02 s give speed 100 × 5 × 0.02 = 10, fuel 10 − 100 × 0.02 = 8, and
		// pitch 1 + 10 × 0.05 = 1.5.
		Assert.Equal (10, car.rigid.velocity.z, 2);
		Assert.Equal (8, car.fuel, 2);
		Assert.Equal (1.5f, Object.FindObjectOfType<VehicleSounds> ().engineSource.pitch, 2);
		Program.Run ("wait 20");
		float z = car.transform.position.z;
		// Twenty released steps take off 20 × 0.1 = 2, leaving a speed of 8.
		Assert.Equal (8, car.rigid.velocity.z, 2);
		Assert.InRange (menu.cam.position.z, z - 1, z + 2);
		// The camera is expected to stay near the car, and the map texture to scroll by a tenth of
		// the distance.
		Assert.Equal (z * 0.1f, menu.map.GetComponent<MeshRenderer> ().material.mainTextureOffset.x, 3);
		Shadow shadow = Object.FindObjectOfType<Shadow> ();
		Assert.Equal (z, shadow.transform.position.z, 3);
		// Lifting the car by 0.9 is expected to halve the shadow's alpha, while the shadow keeps
		// the car's z.
		car.transform.position += Vector3.up * 0.9f;
		Program.Run ("wait 1");
		Assert.Equal (0.5f, shadow.GetComponent<SpriteRenderer> ().color.a, 2);
	}

	[Fact]
	public void HudShowsFuelDistanceRecordAndCoins () {
		PlayerPrefs.SetInt ("Record", 12);
		Load ();
		Program.Run ("Play");
		// Fuel of 2.5 out of 10 is a quarter, printed as 25 %. z 42.4 prints as a whole 42 m
		// beside the saved record.
		car.fuel = 2.5f;
		car.transform.position = new Vector3 (0, 0, 42.4f);
		menu.AddMoney (30);
		string screen = Program.Run ("wait 1");
		Assert.Contains ("Distance: 42 m  Record: 12 m\nRunCoins: $30", screen);
		Assert.EndsWith ("Fuel bar: 25 %", screen);
	}

	[Fact]
	public void SpawnersPlaceAheadAndDestroyEnterRemovesWhatIsBehind () {
		Load ();
		Program.Run ("Play");
		// 152 frames pass the obstacle spawner's 3 s (150 frames) with a little margin. With the
		// car standing at z 0, each spawn lands at 0 + 40.
		Program.Run ("wait 152");
		Assert.All (new[] { typeof (Obstacle), typeof (Fuel), typeof (Zombie) }, type =>
			Assert.Contains (Object.FindObjectsOfType<MonoBehaviour> (), b => b.GetType () == type && b.transform.position.z == 40));
		// z −13 is where the trigger under the camera sits, so the can is destroyed on the next
		// frame.
		GameObject behind = Put ("FuelSpawner", -13);
		Program.Run ("wait 1");
		Assert.False (behind);
	}

	[Fact]
	public void FuelCanAddsOneUpToMaxAndGoes () {
		Load ();
		// Each can adds 1 but never goes above maxFuel: 5 becomes 6, and 9.5 becomes 10.
		car.fuel = 5;
		GameObject can = Put ("FuelSpawner", 0);
		Program.Run ("wait 1");
		Assert.Equal (6, car.fuel);
		Assert.False (can);
		car.fuel = 9.5f;
		Put ("FuelSpawner", 0);
		Program.Run ("wait 1");
		Assert.Equal (10, car.fuel);
	}

	[Fact]
	public void ZombiePaysItsCoinsAndGoes () {
		Load ();
		// The zombie is dropped on the car before Play, so Play's own frame already registers the
		// contact and the hud shows its 10 coins.
		GameObject zombie = Put ("ZombieSpawner", 0);
		Assert.Contains ("RunCoins: $10", Program.Run ("Play"));
		Assert.False (zombie);
	}

	[Fact]
	public void ObstacleCrashPlaysMetalAndEndsTheRun () {
		Load ();
		Program.Run ("Play");
		string said = Crash (5);
		// The hit sound is printed during the frame, so it comes before the screen. A crash is
		// expected to slow time to 0.001 and remove the obstacle.
		Assert.StartsWith ("Sound: Metal\nPanels: GameOverPanel", said);
		Assert.Equal (0.001f, Time.timeScale);
		Assert.Empty (Object.FindObjectsOfType<Obstacle> ());
	}

	[Fact]
	public void RunningOutOfFuelEndsTheRunOnce () {
		Load ();
		Program.Run ("Play");
		// 0.01 is less than one held step's burn of 0.02, so the first held frame empties the tank
		// at z 5.
		car.fuel = 0.01f;
		car.transform.position = new Vector3 (0, 0, 5);
		Assert.StartsWith ("Panels: GameOverPanel", Program.Run ("hold 5"));
		car.transform.position = new Vector3 (0, 0, 9);
		Program.Run ("hold 1");
		// A second GameOver would have taken 9 as the record.
		Assert.Equal (5, menu.record);
	}

	[Fact]
	public void GameOverShowsResultsStopsSpawningAndClearsZombies () {
		PlayerPrefs.SetInt ("Money", 5);
		Load ();
		Program.Run ("Play");
		menu.AddMoney (20);
		GameObject zombie = Put ("ZombieSpawner", 30);
		string screen = Crash (42);
		// Score and record are both 42 because no record was saved, and the coins show 20 earned
		// and 5 + 20 = 25 held. GameOver is also expected to remove the zombie at z 30.
		Assert.Contains ("Score: Score: 42 m  Record: 42 m\nCoins: Get: $20 Have: $25", screen);
		Assert.False (zombie);
		// With time back to normal, 200 frames (4 s) would cover every spawner's delay, so an
		// empty result shows that spawning stopped.
		Time.timeScale = 1;
		Program.Run ("wait 200");
		Assert.Empty (Object.FindObjectsOfType<Zombie> ().Concat<MonoBehaviour> (Object.FindObjectsOfType<Obstacle> ()));
	}

	[Fact]
	public void PauseAndUnpause () {
		Load ();
		Program.Run ("Play");
		Assert.StartsWith ("Panels: PausePanel", Program.Run ("Pause"));
		// Pause is expected to set timeScale to 0.0001, and Unpause to put it back to 1.
		Assert.Equal (0.0001f, Time.timeScale);
		Assert.StartsWith ("Panels: HudPanel", Program.Run ("Unpause"));
		Assert.Equal (1, Time.timeScale);
	}

	[Fact]
	public void ContinueRefuelsLiftsAndResumesSpawningOnce () {
		Load ();
		Program.Run ("Play");
		car.fuel = 2;
		Crash (5);
		// A failed ad must give nothing. A finished one adds 5 fuel (2 → 7), lifts the car to y
		// 0.5 and disables the continue button so it works only once.
		Advertisement.result = ShowResult.Failed;
		Program.Run ("ShowRewardedAds rewardedVideo");
		Assert.Equal (2, car.fuel);
		Advertisement.result = ShowResult.Finished;
		Assert.StartsWith ("Panels: HudPanel", Program.Run ("ShowRewardedAds rewardedVideo"));
		Assert.Equal (7, car.fuel);
		Assert.Equal (0.5f, car.transform.position.y);
		Assert.False (menu.rewardedAds.interactable);
		// No obstacle is expected in the next 190 frames, but exactly one by 210 frames.
		Program.Run ("wait 190");
		Assert.Empty (Object.FindObjectsOfType<Obstacle> ());
		Program.Run ("wait 20");
		Assert.Single (Object.FindObjectsOfType<Obstacle> ());
	}

	[Fact]
	public void RestartBanksCoinsSavesRecordAndCountsIt () {
		PlayerPrefs.SetInt ("Money", 5);
		PlayerPrefs.SetInt ("Record", 10);
		Load ();
		Program.Run ("Play");
		menu.AddMoney (20);
		Crash (12);
		// Restart banks the run's coins (5 + 20 = 25), keeps the better record of 12 over 10,
		// reports it, and counts one restart in adsCount.
		Assert.Contains ("Score reported: 12", Said (() => Program.Run ("Restart")));
		Find ();
		Assert.Equal ((25, 12, 1), (menu.money, menu.record, menu.adsCount));
	}

	[Fact]
	public void FifthRestartShowsAnInterstitial () {
		PlayerPrefs.SetInt ("AdsCount", 4);
		Load ();
		// With AdsCount already at 4, this Restart shows the plain ad and resets the count to 0.
		Assert.Contains ("Ad shown\n", Said (() => Program.Run ("Restart")));
		Assert.Equal (0, PlayerPrefs.GetInt ("AdsCount"));
	}

	[Fact]
	public void ShopWrapsBuysWhatItCanAffordAndApplies () {
		PlayerPrefs.SetInt ("Money", 250);
		Load ();
		// Index moves wrap both ways: −1 from the first car gives the last, and +1 from there
		// gives the first again.
		Assert.Contains ("CarImage: [Buggy]", Program.Run ("ChangeCar -1"));
		Assert.Contains ("CarImage: [Jeep]", Program.Run ("ChangeCar 1"));
		Assert.Contains ("MapImage: [Snow]", Program.Run ("ChangeMap -1"));
		Assert.Contains ("MapImage: [Road]", Program.Run ("ChangeMap 1"));
		string screen = Program.Run ("ChangeCar 1");
		Assert.Contains ("CarPrice: $200", screen);
		Assert.Contains ("CarLock: [lock]", screen);
		// With $250, the $200 Pickup is bought and loses its lock, leaving $50, which can't buy
		// the $300 Desert. Apply then uses the Pickup and, since the Desert is still locked, the
		// Road.
		Assert.DoesNotContain ("CarLock", Program.Run ("BuyCar"));
		Program.Run ("ChangeMap 1");
		Assert.Contains ("Money: $50\nMapPrice: $300", Program.Run ("BuyMap"));
		Assert.Equal ((1, 0), (PlayerPrefs.GetInt ("CarsUnlocked1"), PlayerPrefs.GetInt ("MapsUnlocked1")));
		Program.Run ("Apply");
		Find ();
		Assert.Equal (("Pickup", "Road", 50), (car.gameObject.name, menu.map.name, menu.money));
	}

	[Fact]
	public void TogglesAreSavedAndSwitchIconsAndSources () {
		Load ();
		AudioSource effects = menu.effectSources.Single ();
		Assert.Contains ("SoundToggle: [soundOff]", Program.Run ("ToggleSound"));
		Assert.Contains ("MusicToggle: [musicOff]", Program.Run ("ToggleMusic"));
		Assert.False (effects.enabled || menu.musicSources.Single ().enabled);
		// A saved 1 means switched off.
		Assert.Equal ((1, 1), (PlayerPrefs.GetInt ("Sounds"), PlayerPrefs.GetInt ("Music")));
		Program.Run ("ToggleSound");
		// Turning both back on re-enables the sources and restores the on icons.
		Assert.Contains ("SoundToggle: [soundOn]", Program.Run ("ToggleMusic"));
		Assert.True (effects.enabled && menu.musicSources.Single ().enabled);
	}

	[Fact]
	public void SavedTogglesComeBackAfterRestart () {
		Load ();
		Program.Run ("ToggleMusic");
		// Toggle states are read back from prefs when Restart rebuilds the scene.
		Assert.Contains ("MusicToggle: [musicOff]", Program.Run ("Restart"));
		Find ();
		Assert.False (menu.musicSources.Single ().enabled);
		Program.Run ("ToggleSound");
		Assert.Contains ("SoundToggle: [soundOff]", Program.Run ("Restart"));
		Find ();
		Assert.False (menu.effectSources.Single ().enabled || menu.musicSources.Single ().enabled);
	}

	[Fact]
	public void ExitSavesAndReportsABeatenRecordThenQuits () {
		PlayerPrefs.SetInt ("Record", 10);
		Load ();
		Program.Run ("Play");
		Crash (20);
		// Beating the saved 10 with 20 reports and saves the new record before quitting. The quit
		// flag set here also stops Main's loop.
		Assert.Contains ("Score reported: 20 to YOUR_LEADERBOARD_ID\nApplication quit", Said (() => Program.Run ("Exit")));
		Assert.Equal (20, PlayerPrefs.GetInt ("Record"));
		Assert.True (Application.quit);
	}

	[Fact]
	public void MoneyArgumentWipesSavesAndStartsWithIt () {
		PlayerPrefs.SetInt ("Record", 50);
		PlayerPrefs.SetInt ("CarsUnlocked2", 1);
		// The money argument wipes earlier saves, such as the record and unlocked cars, and then
		// starts with $500.
		Assert.Contains ("Money: $500", Load (500));
		Assert.False (PlayerPrefs.HasKey ("Record") || PlayerPrefs.HasKey ("CarsUnlocked2"));
	}
}

// The start: builds scene 1 as the editor's scene would hold it and plays the host's part: frames, touch, the back key, button clicks and a printout of the screen.
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Everything here is static and works on the engine's shared scene, so Start must run before Run
/// or Screen: Screen reads the live Menu and fails with a null reference when there is none.
/// </summary>
public static class Program {
	// The money a RefreshPlayerPrefs put into the next scene built starts with, when one is due.
	static int? refreshMoney;

	/// <summary>
	/// Prints the first screen, then treats each input line as one command and prints the screen it
	/// leads to, until input ends or Application.Quit sets Application.quit. A first argument, if
	/// given, must be an integer (int.Parse throws otherwise) and becomes the money handed to
	/// RefreshPlayerPrefs.
	/// </summary>
	static void Main (string[] args) {
		System.Console.WriteLine (Start (args.Length > 0 ? int.Parse (args[0]) : null));
		string line;
		while (!Application.quit && (line = System.Console.ReadLine ()) != null) {
			System.Console.WriteLine (Run (line));
		}
	}

	/// <summary>
	/// Registers and loads scene 1, runs its first frame and returns the screen.
	/// </summary>
	public static string Start (int? money = null) {
		// Resets what an earlier run can leave behind: a paused or ended run leaves timeScale near
		// zero, and Exit leaves quit set. The builder is registered before LoadScene because
		// LoadScene calls scenes[1] directly, and a missing key would throw.
		refreshMoney = money;
		Time.timeScale = 1;
		Application.quit = false;
		SceneManager.scenes[1] = BuildScene;
		SceneManager.LoadScene (1);
		// This first frame runs Awake and Start for every new scene component, plus one fixed
		// step, so the returned screen already shows their setup.
		Engine.Frame ();
		return Screen ();
	}

	/// <summary>
	/// Carries out one command line and returns the screen after it.
	/// </summary>
	public static string Run (string line) {
		// Splits into at most two parts, the command and the rest of the line. For example,
		// "ChangeCar -1" gives ["ChangeCar", "-1"] and "Play" gives ["Play"].
		string[] words = line.Trim ().Split (' ', 2);
		// hold N and wait N run N frames with the touch held or released. held is set before each
		// frame because Frame clears input at its end. A count of zero or less runs no frame, and
		// a count that isn't an integer falls through to Click.
		if ((words[0] == "hold" || words[0] == "wait") && words.Length == 2 && int.TryParse (words[1], out int frames)) {
			for (int i = 0; i < frames; i++) {
				Input.held = words[0] == "hold";
				Engine.Frame ();
			}
		}
		else if (line.Trim () == "back") {
			// Only the exact word back triggers this, and the key counts as released for this one
			// frame.
			Input.back = true;
			Engine.Frame ();
		}
		else if (!Click (words)) {
			return "Unknown command: " + line;
		}
		return Screen ();
	}

	/// <summary>
	/// Tries each live MonoBehaviour in turn and calls the first public method declared on its own
	/// class whose name is the command and whose parameter count equals the words after it, so only
	/// zero- or one-parameter methods can match. The argument string is converted to the parameter
	/// type with the invariant culture: "ChangeMap 1" passes an int, and "ShowRewardedAds
	/// rewardedVideo" passes a string. One frame then runs so the screen shows what the call set
	/// off.
	/// </summary>
	static bool Click (string[] words) {
		foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ()) {
			// DeclaredOnly keeps inherited members such as Invoke or GetComponent from being
			// called as commands.
			MethodInfo method = b.GetType ().GetMethod (words[0], BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);
			ParameterInfo[] parameters = method?.GetParameters ();
			// A null parameter list means this behaviour has no such method.
			if (parameters == null || parameters.Length != words.Length - 1) {
				continue;
			}
			object[] args;
			try {
				args = parameters.Select (p => System.Convert.ChangeType (words[1], p.ParameterType, CultureInfo.InvariantCulture)).ToArray ();
			}
			catch (System.FormatException) {
				return false;
			}
			method.Invoke (b, args);
			Engine.Frame ();
			return true;
		}
		return false;
	}

	/// <summary>
	/// The active panels, each visible Text and Image, and the fuel bar's fill.
	/// </summary>
	public static string Screen () {
		// Lists panels in the fixed order menu, pause, hud, game over, each only if it is active
		// in the hierarchy. It then adds one line per live Text and one per visible Image.
		Menu menu = Object.FindObjectOfType<Menu> ();
		var screen = new StringBuilder ("Panels:");
		foreach (GameObject panel in new[] { menu.menu, menu.pause, menu.hud, menu.gameOver }.Where (p => p.activeInHierarchy)) {
			screen.Append (" " + panel.name);
		}
		foreach (Text text in Object.FindObjectsOfType<Text> ()) {
			// Newlines in a Text become spaces, so each element stays on one output line.
			screen.Append ("\n" + text.gameObject.name + ": " + text.text.Replace ("\n", " "));
		}
		// An Image with zero alpha is left out, so the Fade overlay drops from the printout once
		// it has faded fully. A missing sprite prints as empty brackets.
		foreach (Image image in Object.FindObjectsOfType<Image> ().Where (i => i.color.a > 0)) {
			screen.Append ("\n" + image.gameObject.name + ": [" + (image.sprite ? image.sprite.name : "") + "]");
		}
		// GameUI sits on the hud panel, and FindObjectOfType sees only objects active in the
		// hierarchy, so the fuel line appears only while the hud is shown. P0 with the invariant
		// culture prints a fill of 0.25 as "25 %".
		GameUI ui = Object.FindObjectOfType<GameUI> ();
		if (ui) {
			screen.Append ("\nFuel bar: " + ui.fuelCount.fillAmount.ToString ("P0", CultureInfo.InvariantCulture));
		}
		return screen.ToString ();
	}

	/// <summary>
	/// The child is a prefab part exactly when its parent is, so parts of a prefab stay out of the
	/// scene until the prefab is instantiated. Setting the parent keeps the child's world position
	/// at the origin, so its local position starts as minus the parent's position.
	/// </summary>
	static GameObject Child (GameObject parent, string name) {
		var child = new GameObject (name, !parent.inScene);
		child.transform.parent = parent.transform;
		return child;
	}

	/// <summary>
	/// Creates a named child holding one new component of type T and returns that component.
	/// </summary>
	static T Part<T> (GameObject parent, string name) where T : Component, new() {
		return Child (parent, name).AddComponent<T> ();
	}

	/// <summary>
	/// The sprite's name is what Screen prints between brackets.
	/// </summary>
	static Image Icon (GameObject parent, string name, string sprite) {
		Image image = Part<Image> (parent, name);
		image.sprite = new Sprite { name = sprite };
		return image;
	}

	/// <summary>
	/// Makes a template that is never in the scene, so nothing on it runs until Instantiate copies
	/// it. Two colliders touch when their centres are closer than the sum of their radii. A trigger
	/// on either side sends OnTriggerEnter; otherwise both get OnCollisionEnter.
	/// </summary>
	static GameObject Prefab (string name, float radius, bool trigger) {
		var prefab = new GameObject (name, true);
		Collider collider = prefab.AddComponent<Collider> ();
		collider.radius = radius;
		collider.isTrigger = trigger;
		return prefab;
	}

	/// <summary>
	/// Builds three map prefabs, each with its own Material named after the map. The menu and the
	/// shop share this same array.
	/// </summary>
	static GameObject[] Maps () {
		return new[] { "Road", "Desert", "Snow" }.Select (name => {
			var map = new GameObject (name, true);
			map.AddComponent<MeshRenderer> ().material = new Material { name = name };
			map.AddComponent<MoveBackground> ();
			return map;
		}).ToArray ();
	}

	/// <summary>
	/// Builds four car prefabs, Jeep to Buggy at indices 0 to 3. Each is a solid collider of radius
	/// 1 tagged Player, the tag Zombie checks for.
	/// </summary>
	static GameObject[] Cars () {
		return new[] { "Jeep", "Pickup", "Truck", "Buggy" }.Select (name => {
			GameObject car = Prefab (name, 1, false);
			car.tag = "Player";
			car.AddComponent<Rigidbody> ();
			car.AddComponent<VehiclePhysics> ();
			VehicleSounds sounds = car.AddComponent<VehicleSounds> ();
			sounds.engineSource = car.AddComponent<AudioSource> ();
			GameObject effects = Child (car, "Effects");
			effects.tag = "EffectSource";
			sounds.effectSource = effects.AddComponent<AudioSource> ();
			// Metal is the only hit clip, so a PlayHit with any other name plays nothing.
			sounds.hits = new[] { new AudioClip { name = "Metal" } };
			GameObject shadow = Child (car, "Shadow");
			shadow.AddComponent<SpriteRenderer> ();
			shadow.AddComponent<Shadow> ();
			return car;
		}).ToArray ();
	}

	/// <summary>
	/// Creates a scene object, not a prefab, placed at the given x so spawned items share that
	/// lane. delay is the number of seconds between spawns.
	/// </summary>
	static void Spawner (string name, float x, float delay, GameObject prefab) {
		var spawner = new GameObject (name);
		spawner.transform.position = new Vector3 (x, 0, 0);
		SpawnManager sm = spawner.AddComponent<SpawnManager> ();
		sm.prefabs = new[] { prefab };
		sm.delay = delay;
	}

	/// <summary>
	/// Rebuilds the scene from scratch on every load of scene 1, after LoadScene has cleared the
	/// engine.
	/// </summary>
	static void BuildScene () {
		// Added first, so its Awake runs before any other component's in the first frame.
		// refreshMoney is cleared so a later reload of scene 1 doesn't add it again.
		if (refreshMoney != null) {
			new GameObject ("RefreshPlayerPrefs").AddComponent<RefreshPlayerPrefs> ().myMoney = refreshMoney.Value;
			refreshMoney = null;
		}

		GameObject fade = new GameObject ("Fade");
		// The fade overlay starts fully opaque black.
		fade.AddComponent<Image> ().color = new Color (0, 0, 0, 1);
		fade.AddComponent<FadeInOut> ();

		var cam = new GameObject ("Camera");
		cam.AddComponent<CameraFollow2D> ().offset = new Vector3 (-10, 2, 2);
		cam.transform.position = new Vector3 (-10, 2, 2);
		GameObject behind = Child (cam, "DestroyEnter");
		// World position is the camera's plus this offset: (-10, 2, 2) + (10, -2, -15) = (0, 0,
		// -13). That places a radius-2 trigger just behind a car at z 0.
		behind.transform.localPosition = new Vector3 (10, -2, -15);
		Collider bounds = behind.AddComponent<Collider> ();
		bounds.radius = 2;
		bounds.isTrigger = true;
		behind.AddComponent<DestroyEnter> ();

		GameObject obstacle = Prefab ("Obstacle", 1, false);
		obstacle.AddComponent<Obstacle> ();
		GameObject fuel = Prefab ("FuelCan", 1, true);
		fuel.AddComponent<Fuel> ();
		GameObject zombie = Prefab ("Zombie", 1, true);
		zombie.AddComponent<Zombie> ();
		// Delays of 3, 2 and 1.5 seconds are 150, 100 and 75 frames at timeScale 1. All three
		// spawners sit at x 0.
		Spawner ("ObstacleSpawner", 0, 3, obstacle);
		Spawner ("FuelSpawner", 0, 2, fuel);
		Spawner ("ZombieSpawner", 0, 1.5f, zombie);

		var music = new GameObject ("Music") { tag = "MusicSource" };
		music.AddComponent<AudioSource> ();

		var canvas = new GameObject ("Canvas");
		var menuObject = new GameObject ("Menu");
		Menu menu = menuObject.AddComponent<Menu> ();
		menu.cam = cam.transform;
		menu.maps = Maps ();
		menu.cars = Cars ();
		menu.menu = Child (canvas, "MenuPanel");
		menu.pause = Child (canvas, "PausePanel");
		menu.hud = Child (canvas, "HudPanel");
		menu.gameOver = Child (canvas, "GameOverPanel");
		// Only the menu panel starts active.
		menu.pause.SetActive (false);
		menu.hud.SetActive (false);
		menu.gameOver.SetActive (false);
		menu.rewardedAds = Part<Button> (menu.gameOver, "ContinueButton");
		menu.soundImage = Icon (menu.menu, "SoundToggle", "soundOn");
		menu.musicImage = Icon (menu.menu, "MusicToggle", "musicOn");
		menu.soundOn = menu.soundImage.sprite;
		menu.musicOn = menu.musicImage.sprite;
		menu.soundOff = new Sprite { name = "soundOff" };
		menu.musicOff = new Sprite { name = "musicOff" };
		menu.winText = Part<Text> (menu.gameOver, "Score");
		menu.secondWinText = Part<Text> (menu.gameOver, "Coins");
		// Left empty here; after loading, the tests find one source in each array and three
		// spawners in sm.
		menu.musicSources = new AudioSource[0];
		menu.effectSources = new AudioSource[0];
		menu.sm = new SpawnManager[0];

		// Placed on the hud panel, so GameUI runs only while the hud is active.
		GameUI ui = menu.hud.AddComponent<GameUI> ();
		ui.fuelCount = Icon (menu.hud, "FuelBar", "fuel");
		ui.distance = Part<Text> (menu.hud, "Distance");
		ui.coinCount = Part<Text> (menu.hud, "RunCoins");

		GameObject shopPanel = Child (menu.menu, "Shop");
		Shop shop = shopPanel.AddComponent<Shop> ();
		shop.cam = cam.transform;
		shop.maps = menu.maps;
		shop.cars = menu.cars;
		// Prices line up by index with maps and cars, and the first of each costs 0.
		shop.mapsCosts = new[] { 0, 300, 600 };
		shop.carsCosts = new[] { 0, 200, 400, 800 };
		shop.mapsUnlocked = new bool[3];
		shop.carsUnlocked = new bool[4];
		// Shop pictures carry the map and car names, which the shop's images print.
		shop.mapsSprites = shop.maps.Select (m => new Sprite { name = m.name }).ToArray ();
		shop.carsSprites = shop.cars.Select (c => new Sprite { name = c.name }).ToArray ();
		shop.money = Part<Text> (shopPanel, "Money");
		shop.mapImage = Part<Image> (shopPanel, "MapImage");
		shop.carImage = Part<Image> (shopPanel, "CarImage");
		shop.byMap = Part<Text> (shopPanel, "MapPrice");
		shop.buyCar = Part<Text> (shopPanel, "CarPrice");
		shop.lockImgMap = Icon (shopPanel, "MapLock", "lock").gameObject;
		shop.lockImgCar = Icon (shopPanel, "CarLock", "lock").gameObject;

		new GameObject ("GooglePlayGames").AddComponent<GoogleGamesServiesesControls> ();
	}
}

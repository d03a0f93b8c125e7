/*
 * Runs the game's session flow. On load it spawns the saved map and car, restores money, record,
 * ad counter and audio settings, signs in to Google Play Games, and keeps the vehicle and spawners
 * disabled until Play enables them. Pause, Unpause, GameOver and Rew switch which of the four
 * panels is active and set the time scale. Coins earned in a run collect in tempMoney and are
 * added to money when Restart saves it, together with the record and ad count, and reloads the
 * scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using GooglePlayGames;
using GooglePlayGames.BasicApi;

public class Menu : MonoBehaviour {
	public int score;
	public int record;
	public int adsCount;
	public int money;
	public int tempMoney;
	public GameObject[] maps;
	public GameObject[] cars;
	public GameObject map;
	public GameObject car;
	public Transform cam;
	int currentCar;
	int currentMap;

	public GameObject menu;
	public GameObject pause;
	public GameObject hud;
	public GameObject gameOver;

	public Button rewardedAds;

	public Image soundImage;
	public Image musicImage;
	public Sprite soundOn;
	public Sprite soundOff;
	public Sprite musicOn;
	public Sprite musicOff;

	public AudioSource[] musicSources;
	public AudioSource[] effectSources;

	public Text winText;
	public Text secondWinText;

	private VehiclePhysics physics;
	private VehicleSounds sounds;
	bool isRewarded;
	bool musicEnabled = true;
	bool soundsEnabled = true;

	public SpawnManager[] sm;

	void Awake (){

		// Missing keys read as 0, so a first launch uses the first map and car.
		currentMap = PlayerPrefs.GetInt ("Map");
		currentCar = PlayerPrefs.GetInt ("Car");

		if (map) {
			Destroy (map);
		}

		// The map is parented to the camera at zero local position, so it moves with the camera.
		map = Instantiate (maps [currentMap], transform.position, Quaternion.Euler (0, -90, 0));
		map.transform.parent = cam;
		map.transform.localPosition = Vector3.zero;

		if (car) {
			Destroy (car);
		}
		
		car = Instantiate (cars [currentCar], Vector3.zero, Quaternion.identity);
		car.transform.eulerAngles = Vector3.zero;

		physics = car.GetComponent<VehiclePhysics> ();

		money = PlayerPrefs.GetInt ("Money");
		record = PlayerPrefs.GetInt ("Record");
		adsCount = PlayerPrefs.GetInt ("AdsCount");

		// After five counted restarts an interstitial is attempted; ShowAds resets the counter
		// only when an ad is ready.
		if (adsCount >= 5) {
			ShowAds ();
		}

		// An empty inspector list falls back to every SpawnManager in the scene; all stay disabled
		// until Play.
		if (sm.Length <= 0) {
			sm = FindObjectsOfType<SpawnManager> ();
		}

		foreach (SpawnManager s in sm) {
			s.enabled = false;
		}
		PlayGamesClientConfiguration config = new 
			PlayGamesClientConfiguration.Builder().Build();
		
		PlayGamesPlatform.InitializeInstance(config);
		// recommended for debugging:
		PlayGamesPlatform.DebugLogEnabled = true;

		PlayGamesPlatform.Activate();

		Social.localUser.Authenticate((bool success) => {
			if (success) {
				// Sign in successful
				FadeInOut.FadeIn (FadeInOut.img.color, 0.5f);
			} else {
				// Sign in unsuccessful
				FadeInOut.FadeIn (FadeInOut.img.color, 0.5f);
			}
		});

		// This lookup replaces the component taken from the spawned car above; physics and sounds
		// stay off until Play turns them on.
		physics = FindObjectOfType<VehiclePhysics> ();
		sounds = FindObjectOfType<VehicleSounds> ();

		physics.enabled = false;
		sounds.enabled = false;

		// Stored 0 means enabled and 1 disabled; without a key the flag keeps its default of true.
		if (PlayerPrefs.HasKey ("Music")) {
			if (PlayerPrefs.GetInt ("Music") == 0) {
				musicEnabled = true;
			}
			else {
				musicEnabled = false;
			}
		}
		
		if (PlayerPrefs.HasKey ("Sounds")) {
			if (PlayerPrefs.GetInt ("Sounds") == 0) {
				soundsEnabled = true;
			}
			else {
				soundsEnabled = false;
			}
		}
		
		// Empty audio lists are filled from objects tagged MusicSource or EffectSource; Update
		// retries this while none are found.
		if (musicSources.Length < 1) {
			GameObject[] allMusicSources = GameObject.FindGameObjectsWithTag ("MusicSource");
			musicSources = new AudioSource[allMusicSources.Length];
			
			for (int x = 0; x < allMusicSources.Length; x++) {
				musicSources [x] = allMusicSources [x].GetComponent<AudioSource> ();
			}
		}
		
		if (effectSources.Length < 1) {
			GameObject[] allEffectsSources = GameObject.FindGameObjectsWithTag ("EffectSource");
			effectSources = new AudioSource[allEffectsSources.Length];
			
			for (int x = 0; x < allEffectsSources.Length; x++) {
				effectSources [x] = allEffectsSources [x].GetComponent<AudioSource> ();
			}
		}
		SetupSFX ();
	}

	public void OpenGameInStore (string url){
		Application.OpenURL (url);
	}

	public void AddMoney (int mon){
		tempMoney += mon;
	}

	public void GameOver (float distance){

		// The cast truncates while F0 below rounds, so a distance of 123.9 saves score 123 yet
		// displays 124 m.
		score = (int)distance;
		if (score >= record) {
			record = score;
			PlayerPrefs.SetInt ("Record", record);

		}
		winText.text = "Score: " + distance.ToString ("F0") + " m" + " \nRecord: " + record.ToString ("F0") + " m";
		secondWinText.text = "Get: $"+tempMoney+"\nHave: $"+(money+tempMoney);

		// Cancelling the pending invokes stops spawning; Rew schedules Spawn again after a
		// continue.
		foreach (SpawnManager s in sm) {
			s.CancelInvoke();
		}
		Zombie[] zombies = FindObjectsOfType<Zombie>();
		foreach (Zombie zombie in zombies) {
			Destroy (zombie.gameObject);
		}

		menu.SetActive (false);
		pause.SetActive (false);
		hud.SetActive (false);
		gameOver.SetActive (true);
	}

	public void Pause (){
		menu.SetActive (false);
		pause.SetActive (true);
		hud.SetActive (false);
		gameOver.SetActive (false);
		// At a scale of 0.0001, one real second advances game time by only 0.0001 s, nearly
		// freezing scaled motion and timers.
		Time.timeScale = 0.0001f;
	}

	public void Unpause (){
		gameOver.SetActive (false);
		menu.SetActive (false);
		pause.SetActive (false);
		hud.SetActive (true);
		Time.timeScale = 1;
	}

	public void Restart (){
		// The run's coins join the bank and are saved before the scene reload.
		money += tempMoney;
		PlayerPrefs.SetInt ("Money", money);
		if (score >= record) {
			record = score;
			PlayerPrefs.SetInt ("Record", record);
			
			Social.ReportScore (score, "YOUR_LEADERBOARD_ID", (bool success) => {
			});
		}
		
		adsCount++;
		PlayerPrefs.SetInt ("AdsCount", adsCount);
		// Time scale is global, so it is reset here; otherwise a pause or game-over slowdown would
		// carry into the reloaded scene.
		SceneManager.LoadScene (1);
		Time.timeScale = 1;
	}

	public void Play (){
		physics.enabled = true;
		sounds.enabled = true;

		menu.SetActive (false);
		hud.SetActive (true);
		pause.SetActive (false);
		gameOver.SetActive (false);
		foreach (SpawnManager s in sm) {
			s.enabled = true;
		}
		Time.timeScale = 1;

	}

	public void ShowAds (){
		// When no ad is ready nothing is shown and the counter is kept, so the next Awake tries
		// again.
		if (Advertisement.IsReady ()) {
			Advertisement.Show ();
			adsCount = 0;
			PlayerPrefs.SetInt ("AdsCount", adsCount);
		}
	}

	public void ShowRewardedAds (string zone) {
		ShowOptions options = new ShowOptions();
		options.resultCallback = AdCallbackHandler;
		
		if (Advertisement.IsReady(zone)) {
			Advertisement.Show(zone, options);
		}
	}

	/// <summary>
	/// Continues a run after a rewarded ad by adding half the maximum fuel, capped: with maxFuel
	/// 10, fuel 2 becomes 7 and fuel 8 becomes 10. It reopens the HUD, restarts spawning after 4 s,
	/// lifts the car 0.5 and restores normal time.
	/// </summary>
	void Rew (){
		physics.fuel = physics.fuel + physics.maxFuel/2;

		if (physics.fuel > physics.maxFuel) {
			physics.fuel = physics.maxFuel;
		}
		gameOver.SetActive (false);
		menu.SetActive (false);
		pause.SetActive (false);
		hud.SetActive (true);
		// Update reads this flag to disable the rewarded button, so this Menu instance offers only
		// one continue.
		isRewarded = true;
		foreach (SpawnManager s in sm) {
			s.Invoke ("Spawn", 4);
		}
		physics.transform.position += Vector3.up * 0.5f;
		Time.timeScale = 1;
	}

	void AdCallbackHandler(ShowResult result) {
		switch (result)
		{
		// Finished and Skipped both continue the run; only Failed leaves the game-over panel up.
		case ShowResult.Finished:
			Debug.Log("Ad Finished. Rewarding player...");
			Rew ();
			break;
		case ShowResult.Skipped:
			Debug.Log("Ad Skipped");
			Rew ();
			break;
		case ShowResult.Failed:
			Debug.Log("Ad failed");
			break;
		}
	}

	public void Scoreboard (){
		PlayGamesPlatform.Instance.ShowLeaderboardUI ("YOUR_LEADERBOARD_ID");
	}

	public void Exit (){

		// GameOver already saved a new best as the record, so an equal score is reported too.
		if (score >= record) {
			record = score;
			PlayerPrefs.SetInt ("Record", record);
			
			Social.ReportScore (score, "YOUR_LEADERBOARD_ID", (bool success) => {
			});
		}
		Application.Quit ();
		Time.timeScale = 1;
	}

	public void ToggleSound () {
		soundsEnabled = !soundsEnabled;
		
		// Stores 0 for on and 1 for off, matching what Awake reads back.
		if (soundsEnabled) {
			PlayerPrefs.SetInt ("Sounds", 0);
		}
		else {
			PlayerPrefs.SetInt ("Sounds", 1);
		}
		
		SetupSFX();
	}
	
	public void ToggleMusic () {
		musicEnabled = !musicEnabled;
		
		if (musicEnabled) {
			PlayerPrefs.SetInt ("Music", 0);
		}
		else {
			PlayerPrefs.SetInt ("Music", 1);
		}
		SetupSFX();
	}

	/// <summary>
	/// Applies both flags to the toggle icons and to every cached audio source; when a source list
	/// is empty, only the icon changes.
	/// </summary>
	void SetupSFX () {
		if (soundsEnabled) {
			soundImage.sprite = soundOn;
			if (effectSources.Length > 0) {
				foreach (AudioSource s in effectSources) {
					s.enabled = true;
				}
			}
		}
		else {
			soundImage.sprite = soundOff;
			if (effectSources.Length > 0) {
				foreach (AudioSource s in effectSources) {
					s.enabled = false;
				}
			}
		}

		if (musicEnabled) {
			musicImage.sprite = musicOn;
			if (musicSources.Length > 0) {
				foreach (AudioSource s in musicSources) {
					s.enabled = true;
				}
			}
		}
		else {
			musicImage.sprite = musicOff;
			if (musicSources.Length > 0) {
				foreach (AudioSource s in musicSources) {
					s.enabled = false;
				}
			}
		}
	}

	void Update () {
		if (isRewarded) {
			rewardedAds.interactable = false;
		}
		else {
			rewardedAds.interactable = true;
		}
		// Empty lists are looked up again each frame until objects with the tags exist; only the
		// effect branch calls SetupSFX again.
		if (musicSources.Length < 1) {
			GameObject[] allMusicSources = GameObject.FindGameObjectsWithTag ("MusicSource");
			musicSources = new AudioSource[allMusicSources.Length];
			
			for (int x = 0; x < allMusicSources.Length; x++) {
				musicSources [x] = allMusicSources [x].GetComponent<AudioSource> ();
			}
		}
		
		if (effectSources.Length < 1) {
			GameObject[] allEffectsSources = GameObject.FindGameObjectsWithTag ("EffectSource");
			effectSources = new AudioSource[allEffectsSources.Length];
			
			for (int x = 0; x < allEffectsSources.Length; x++) {
				effectSources [x] = allEffectsSources [x].GetComponent<AudioSource> ();
			}
			SetupSFX ();
		}
	}
}

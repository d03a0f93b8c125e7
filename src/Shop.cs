/*
 * Shop screen that pages through maps and cars and shows the price and a lock icon for locked
 * ones. It buys them with the Menu's money, saves unlock flags and then applies the selection.
 * Apply stores the chosen indices as the Map and Car preferences and calls Menu.Restart, which
 * reloads the scene, where Menu.Awake spawns them.
 */
using UnityEngine;
using UnityEngine.UI;

public class Shop : MonoBehaviour {
	public Text money;
	int moneyCount;
	public Image carImage;
	public Image mapImage;
	public Text buyCar;
	public Text byMap;
	public GameObject lockImgMap;
	public GameObject lockImgCar;

	public Sprite[] mapsSprites;
	public Sprite[] carsSprites;

	public int[] mapsCosts;
	public int[] carsCosts;

	public bool[] mapsUnlocked;
	public bool[] carsUnlocked;

	public GameObject[] maps;
	public GameObject[] cars;
	public GameObject map;
	public GameObject car;
	public Transform cam;
	int currentCar;
	int currentMap;
	Menu menu;
	// Use this for initialization
	void Awake () {
		// Flags come from keys MapsUnlocked1 to 2 and CarsUnlocked1 to 3, where any nonzero value
		// means bought, so the arrays need at least 3 and 4 entries; index 0 of each is always
		// free.
		for (int x = 1; x < 3; x++) {
			if (PlayerPrefs.GetInt ("MapsUnlocked" + x) == 0){
				mapsUnlocked [x] = false;
			}
			else {
				mapsUnlocked [x] = true;
			}
		}
		for (int x = 1; x < 4; x++) {
			if (PlayerPrefs.GetInt ("CarsUnlocked" + x) == 0){
				carsUnlocked [x] = false;
			}
			else {
				carsUnlocked [x] = true;
			}
		}
		mapsUnlocked [0] = true;
		carsUnlocked [0] = true;

		menu = FindObjectOfType<Menu>();
		car = menu.car;
		map = menu.map;
		currentMap = PlayerPrefs.GetInt ("Map");
		currentCar = PlayerPrefs.GetInt ("Car");
		money.text = "$" + menu.money;
		mapImage.sprite = mapsSprites [currentMap];
		carImage.sprite = carsSprites [currentCar];


	}
	
	// Update is called once per frame
	void Update () {
		money.text ="$"+ menu.money;

		if (mapsUnlocked [currentMap]) {
			byMap.gameObject.SetActive(false);
			lockImgMap.SetActive (false);
		}
		else {
			byMap.gameObject.SetActive(true);
			byMap.text = "$"+mapsCosts[currentMap].ToString();
			lockImgMap.SetActive (true);
		}

		if (carsUnlocked [currentCar]) {
			buyCar.gameObject.SetActive(false);
			lockImgCar.SetActive (false);
		}
		else {
			buyCar.gameObject.SetActive(true);
			buyCar.text = "$"+carsCosts[currentCar].ToString();
			lockImgCar.SetActive (true);
		}
	}

	public void ChangeMap (int i) {
		currentMap += i;
		// Wraps at both ends: with 3 maps, +1 from 2 goes to 0 and -1 from 0 goes to 2.
		if (currentMap > maps.Length - 1) {
			currentMap = 0;
		}
		if (currentMap < 0) {
			currentMap = maps.Length - 1;
		}
		mapImage.sprite = mapsSprites [currentMap];
	}

	public void ChangeCar (int i) {
		currentCar += i;
		if (currentCar > cars.Length - 1) {
			currentCar = 0;
		}
		if (currentCar < 0) {
			currentCar = cars.Length - 1;
		}
		carImage.sprite = carsSprites [currentCar];
	}

	public void Apply (){
		// Locked selections are skipped, so only unlocked choices are saved; Restart runs either
		// way.
		if (carsUnlocked [currentCar]) {
			PlayerPrefs.SetInt ("Car", currentCar);
			if (car) {
				Destroy (car);
			}
			car = Instantiate (cars [currentCar], Vector3.zero, transform.rotation);
		}
		if (mapsUnlocked [currentMap]) {
			PlayerPrefs.SetInt ("Map", currentMap);
			if (map) {
				Destroy (map);
			}
			map = Instantiate (maps [currentMap], transform.position, transform.rotation);
			map.transform.parent = cam;
			map.transform.localPosition = Vector3.zero;
		}
		menu.Restart ();
	}

	public void BuyCar () {
		// The cost is taken from menu.money, which Menu.Restart writes to PlayerPrefs, while the
		// unlock flag is saved at once.
		if (menu.money >= carsCosts [currentCar]) {
			menu.money -= carsCosts [currentCar];
			carsUnlocked [currentCar] = true;
			PlayerPrefs.SetInt ("CarsUnlocked" + currentCar, 1);
		}
	}

	public void BuyMap () {
		if (menu.money >= mapsCosts [currentMap]) {
			menu.money -= mapsCosts [currentMap];
			mapsUnlocked [currentMap] = true;
			PlayerPrefs.SetInt ("MapsUnlocked" + currentMap, 1);
		}
	}
}

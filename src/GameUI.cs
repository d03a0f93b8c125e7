/*
 * Refreshes HUD elements every frame from the vehicle and the Menu: the fuel bar fill, the
 * distance beside the saved record, and the run's coin total.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {
	public Image fuelCount;
	public VehiclePhysics vehicle;
	public Text coinCount;
	public Text distance;
	Menu menu;

	// Use this for initialization
	void Start () {
		if (!vehicle) {
			vehicle = FindObjectOfType<VehiclePhysics>();
		}
		menu = FindObjectOfType<Menu>();
	}
	
	// Update is called once per frame
	void Update () {
		if (!vehicle) {
			vehicle = FindObjectOfType<VehiclePhysics>();
		}
		if (fuelCount && vehicle) {
			// Fill is the fuel fraction, so 3 of 6 gives a half-full bar.
			fuelCount.fillAmount = (vehicle.fuel / vehicle.maxFuel);
		}
		if (distance && vehicle) {
			distance.text = "Distance: " + vehicle.transform.position.z.ToString ("F0")+ " m \nRecord: "+ menu.record.ToString("F0")+ " m";
		}

		if (coinCount) {
			coinCount.text = "$" + menu.tempMoney;
		}
	}
}

/*
 * Moves the car along z on each fixed step. Holding with fuel left accelerates toward maxSpeed and
 * burns fuel; otherwise the car coasts down to zero. An empty tank calls the menu's GameOver with
 * the distance.
 */
using UnityEngine;

public class VehiclePhysics : MonoBehaviour {
	public float maxFuel = 10;
	public float fuel;
	public float fuelPerSecond = 1;
	public float acceleration = 5;
	public float maxSpeed = 20;
	public bool accelerating;
	public Rigidbody rigid;
	bool outOfFuel;
	Menu menu;

	void Awake () {
		rigid = GetComponent<Rigidbody> ();
		fuel = maxFuel;
	}

	void Start () {
		menu = FindObjectOfType<Menu>();
	}

	void FixedUpdate () {
		accelerating = Input.GetMouseButton (0) && fuel > 0;
		Vector3 velocity = rigid.velocity;
		if (accelerating) {
			// At 0.02 s a step, 100 held steps give a speed of 10 and leave fuel at 8.
			velocity.z = Mathf.Min (velocity.z + acceleration * Time.deltaTime, maxSpeed);
			fuel = Mathf.Max (fuel - fuelPerSecond * Time.deltaTime, 0);
		}
		else {
			velocity.z = Mathf.Max (velocity.z - acceleration * Time.deltaTime, 0);
		}
		rigid.velocity = velocity;

		// The run ends once when the fuel runs out; a refuel lets it end again later.
		if (fuel <= 0 && !outOfFuel) {
			menu.GameOver (transform.position.z);
		}
		outOfFuel = fuel <= 0;
	}
}

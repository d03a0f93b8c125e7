/*
 * Fuel pickup that drifts back as the vehicle travels; a Player-tagged touch adds one fuel, capped
 * at the maximum, and removes the pickup.
 */
using UnityEngine;

public class Fuel : MonoBehaviour {
	public float speed = 1;
	VehiclePhysics vehicle;
	// Use this for initialization
	void Start () {
		vehicle = FindObjectOfType<VehiclePhysics>();
	}

	void FixedUpdate () {
		if (!vehicle) {
			vehicle = FindObjectOfType<VehiclePhysics>();
		}
		if (vehicle) {
			Vector3 pos = transform.position;
			// Repeat keeps the fractional part of z: at z 12.3 and speed 1 this moves the pickup
			// back 0.03.
			pos.z -= Mathf.Repeat (vehicle.transform.position.z, 1) * speed * 0.1f;
			transform.position = pos;
		}
	}

	void OnTriggerEnter (Collider other){
		if (other.tag == "Player") {
			vehicle.fuel++;
			if (vehicle.fuel>vehicle.maxFuel){
				vehicle.fuel = vehicle.maxFuel;
			}
			Destroy (gameObject);
		}
	}
}

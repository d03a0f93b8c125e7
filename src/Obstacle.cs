/*
 * Obstacle that drifts back while the vehicle moves and ends the run when the Player-tagged object
 * hits it.
 */
using UnityEngine;

public class Obstacle : MonoBehaviour {

	public float speed = 1;
	VehiclePhysics vehicle;
	VehicleSounds sound;
	Menu menu;

	// Use this for initialization
	void Start () {
		vehicle = FindObjectOfType<VehiclePhysics>();
		menu = FindObjectOfType<Menu>();
		sound = FindObjectOfType<VehicleSounds>();
	}

	void FixedUpdate () {

		if (vehicle.rigid) {
			// Below a speed of 0.1 the obstacle holds still.
			if (vehicle.rigid.velocity.magnitude > 0.1f) {
				Vector3 pos = transform.position;
				pos.z -= Mathf.Repeat (vehicle.transform.position.z, 1) * speed * 0.1f;
				transform.position = pos;
			}
		}
	}

	void OnCollisionEnter (Collision other) {
		if (other.collider.tag == "Player") {
			sound.PlayHit ("Metal");
			menu.GameOver (vehicle.transform.position.z);
			// GameOver has recorded the z distance; time now stays at 0.001 until Restart or Rew
			// sets it back to 1.
			Time.timeScale = 0.001f;
			Destroy (gameObject);
		}
	}
}

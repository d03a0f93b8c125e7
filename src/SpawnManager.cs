/*
 * Spawns a random prefab from its list every delay seconds, at the spawner's x and y and distance
 * units ahead of the car along z. Each Spawn schedules the next.
 */
using UnityEngine;

public class SpawnManager : MonoBehaviour {
	public GameObject[] prefabs;
	public float delay = 2;
	public float distance = 40;
	VehiclePhysics vehicle;

	// Start waits until Play enables the spawner.
	void Start () {
		Invoke ("Spawn", delay);
	}

	void Spawn () {
		if (!vehicle) {
			vehicle = FindObjectOfType<VehiclePhysics>();
		}
		Vector3 pos = transform.position;
		pos.z = vehicle.transform.position.z + distance;
		Instantiate (prefabs [Random.Range (0, prefabs.Length)], pos, Quaternion.identity);
		Invoke ("Spawn", delay);
	}
}

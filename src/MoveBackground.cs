/*
 * Scrolls this mesh's texture horizontally in step with how far the vehicle has moved forward.
 */
using UnityEngine;

public class MoveBackground : MonoBehaviour {
	public float speed = 1;
	Vector2 offset;
	float accel;

	VehiclePhysics vehicle;

	void LateUpdate () {
		
		if (!vehicle) {
			vehicle = FindObjectOfType<VehiclePhysics>();
		}
		if (vehicle) {
			if (vehicle.accelerating){
				accel = Mathf.Lerp (accel, 1.0f, Time.deltaTime * 3);
			}
			else{
				accel = Mathf.Lerp (accel, 0.7f, Time.deltaTime * 3);
			}
			// At z 50 and speed 1 the offset is 5; when no vehicle is found, the last offset is
			// reused.
			offset = new Vector2 ((vehicle.transform.position.z * speed * 0.1f), 0);
			
		}
		
		gameObject.GetComponent<MeshRenderer> ().material.SetTextureOffset ("_MainTex", offset);
	}
}

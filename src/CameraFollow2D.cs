/*
 * Eases the camera toward the vehicle's ground position each physics step, finding a vehicle when
 * none is assigned.
 */
using UnityEngine;

public class CameraFollow2D : MonoBehaviour {
	public float speed = 10;
	public Transform target;
	public Vector3 offset;

	Transform myTransform;

	// Use this for initialization
	void Start () {

		if (!target) {
			target = FindObjectOfType<VehiclePhysics>().transform;
		}
		myTransform = gameObject.transform;
		
	}

	void FixedUpdate () {

		if (!target) {
			target = FindObjectOfType<VehiclePhysics>().transform;
		}
		Vector3 targetPos = target.position;
		targetPos.y = 0;
		targetPos = targetPos + offset;
		// With speed 10 and a 0.02 s step, each step covers 20% of the remaining gap.
		myTransform.position = Vector3.Lerp (myTransform.position, targetPos, Time.deltaTime * speed);
	}
}

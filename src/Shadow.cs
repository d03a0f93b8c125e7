/*
 * Keeps a shadow sprite under the target at height 0.4 and fades it as the target rises.
 */
using UnityEngine;

public class Shadow : MonoBehaviour {
	SpriteRenderer sprite;

	public Transform myTransform;
	public Transform target;

	void Awake () {
		sprite = gameObject.GetComponent<SpriteRenderer> ();

		if (!target) {
			target = FindObjectOfType<VehiclePhysics>().transform;
		}
		myTransform = transform;
	}
	
	// Update is called once per frame
	void Update () {
		Vector3 pos = myTransform.position;
		pos.z = target.position.z;
		pos.y = 0.4f;
		myTransform.position = pos;
		float distance = target.position.y - myTransform.position.y;
		// Alpha is 1 minus the height above 0.4, so a target at 0.9 gives 0.5.
		sprite.color = new Color (sprite.color.r, sprite.color.g, sprite.color.b, 1 - distance);
	}
}

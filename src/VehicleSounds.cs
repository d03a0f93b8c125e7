/*
 * Raises the engine's pitch with the car's speed, so speed 10 gives 1 + 10 × 0.05 = 1.5. PlayHit
 * plays each hit clip whose name matches its argument on the effects source.
 */
using UnityEngine;

public class VehicleSounds : MonoBehaviour {
	public AudioSource engineSource;
	public AudioSource effectSource;
	public AudioClip[] hits;
	public float minPitch = 1;
	public float pitchPerSpeed = 0.05f;
	VehiclePhysics vehicle;

	void Awake () {
		vehicle = GetComponent<VehiclePhysics> ();
	}

	void Update () {
		engineSource.pitch = minPitch + vehicle.rigid.velocity.magnitude * pitchPerSpeed;
	}

	public void PlayHit (string name) {
		foreach (AudioClip clip in hits) {
			if (clip.name == name) {
				effectSource.PlayOneShot (clip);
			}
		}
	}
}

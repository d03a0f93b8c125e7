/*
 * Whatever enters this trigger has its whole hierarchy destroyed, found by walking parent links up
 * to the root object.
 */
using UnityEngine;

public class DestroyEnter : MonoBehaviour {

	void OnTriggerEnter (Collider other){
		if (other) {
			Transform targetParent = FindParent (other.transform);
			Destroy (targetParent.gameObject);
		}
		
	}

	Transform FindParent (Transform tr){
		if (tr.parent) {
			return FindParent (tr.parent);
		}
		else {
			return tr;
		}
	}
}

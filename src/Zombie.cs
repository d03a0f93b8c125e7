/*
 * Pays its coins into the menu and removes itself when a Player-tagged object enters it.
 */
using UnityEngine;

public class Zombie : MonoBehaviour {
	public int coins = 10;
	Menu menu;

	void Start () {
		menu = FindObjectOfType<Menu>();
	}

	void OnTriggerEnter (Collider other){
		if (other.tag == "Player") {
			menu.AddMoney (coins);
			Destroy (gameObject);
		}
	}
}

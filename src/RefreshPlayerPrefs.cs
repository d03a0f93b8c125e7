using UnityEngine;

public class RefreshPlayerPrefs : MonoBehaviour {
	
	// Use this for initialization
	void Awake () {
		// Wipes every saved key, including record and unlocks, then seeds Money from myMoney.
		PlayerPrefs.DeleteAll();
		PlayerPrefs.SetInt("Money", myMoney);

	}

	public int myMoney;
}

/*
 * Fades an image from a given colour to transparent. FadeIn can be called only after Awake has
 * stored the image in the shared static; it resets the timer, and each Update then lowers alpha
 * linearly.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeInOut : MonoBehaviour {
	public static Image img;
	static Color from;
	static float duration;
	static float elapsed;

	void Awake () {
		img = GetComponent<Image> ();
	}

	/// <summary>
	/// Fades the image from color to transparent over seconds.
	/// </summary>
	public static void FadeIn (Color color, float seconds) {
		from = color;
		duration = seconds;
		elapsed = 0;
		img.color = color;
	}

	void Update () {
		if (elapsed < duration) {
			elapsed += Time.deltaTime;
			img.color = new Color (from.r, from.g, from.b, Mathf.Lerp (from.a, 0, elapsed / duration));
		}
	}
}

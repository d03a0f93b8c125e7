// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement): objects, the frame loop, contacts, saved prefs and the UI parts that the game's scripts use.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;
		internal virtual bool Dead => destroyed;

		public static implicit operator bool (Object o) => (object)o != null && !o.Dead;

		public static GameObject Instantiate (GameObject original, Vector3 position, Quaternion rotation) {
			var map = new Dictionary<object, object> ();
			GameObject g = Clone (original, null, map);
			g.transform.position = position;
			g.transform.rotation = rotation;
			// References inside the copied hierarchy point at the copy, as in Unity.
			foreach (Component c in map.Values.OfType<Component> ())
				foreach (FieldInfo f in c.GetType ().GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.GetValue (c) is object v && map.TryGetValue (v, out object copy))
						f.SetValue (c, copy);
			return g;
		}

		static GameObject Clone (GameObject src, Transform parent, Dictionary<object, object> map) {
			var g = new GameObject (src.name) { tag = src.tag, active = src.active };
			map[src] = g;
			map[src.transform] = g.transform;
			g.transform.parent = parent;
			g.transform.localPosition = src.transform.localPosition;
			foreach (Component c in src.components) {
				var copy = (Component)c.MemberwiseClone ();
				map[c] = copy;
				g.Add (copy);
			}
			foreach (Transform child in src.transform.children)
				Clone (child.gameObject, g.transform, map);
			return g;
		}

		public static void Destroy (Object o) => Engine.doomed.Add (o);
		public static T FindObjectOfType<T> () where T : Object => FindObjectsOfType<T> ().FirstOrDefault ();
		public static T[] FindObjectsOfType<T> () where T : Object => Engine.Live ().SelectMany (g => g.components).OfType<T> ().ToArray ();
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal bool active = true;
		internal readonly bool inScene;
		internal List<Component> components = new List<Component> ();

		/// <summary>
		/// The prefab flag has no Unity counterpart: a prefab object is never registered, so
		/// nothing on it runs or is found until Instantiate copies it.
		/// </summary>
		public GameObject (string name, bool prefab = false) {
			this.name = name;
			transform = new Transform { gameObject = this };
			inScene = !prefab;
			if (inScene)
				Engine.objects.Add (this);
		}

		internal override bool Dead => destroyed || transform.parent != null && transform.parent.gameObject.Dead;
		public bool activeInHierarchy => active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
		/// <summary>
		/// Only sets the flag; Unity also sends OnEnable and OnDisable at once.
		/// </summary>
		public void SetActive (bool value) => active = value;
		public T GetComponent<T> () => components.OfType<T> ().FirstOrDefault ();
		/// <summary>
		/// Unity calls Awake inside AddComponent on an active object; here the component waits in
		/// pending for the next Frame.
		/// </summary>
		public T AddComponent<T> () where T : Component, new() => (T)Add (new T ());

		internal Component Add (Component c) {
			c.gameObject = this;
			components.Add (c);
			if (inScene)
				Engine.pending.Add (c);
			return c;
		}

		/// <summary>
		/// An undefined tag just matches nothing here, while Unity throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) => Engine.Live ().Where (g => g.tag == tag).ToArray ();
	}

	public class Component : Object {
		public GameObject gameObject;
		internal bool awoken, started;
		internal override bool Dead => destroyed || gameObject.Dead;
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public T GetComponent<T> () => gameObject.GetComponent<T> ();
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		public void Invoke (string methodName, float time) => Engine.invokes.Add ((this, methodName, Engine.time + time));
		public void CancelInvoke () => Engine.invokes.RemoveAll (i => i.target == this);
	}

	public class Transform : Component {
		Transform parentTransform;
		internal List<Transform> children = new List<Transform> ();
		public Vector3 localPosition;
		public Quaternion rotation = Quaternion.identity;

		public Transform parent {
			get => parentTransform;
			set {
				Vector3 world = position;
				parentTransform?.children.Remove (this);
				parentTransform = value;
				value?.children.Add (this);
				position = world;
			}
		}

		public Vector3 position {
			// Positions add up with no rotation or scale, unlike Unity, where a parent's rotation
			// and scale also move its children.
			get => parentTransform == null ? localPosition : parentTransform.position + localPosition;
			set => localPosition = parentTransform == null ? value : value - parentTransform.position;
		}

		public Vector3 eulerAngles {
			set => rotation = Quaternion.Euler (value.x, value.y, value.z);
		}
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3 (float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3 (0, 0, 0);
		public static Vector3 up => new Vector3 (0, 1, 0);
		public float magnitude => MathF.Sqrt (x * x + y * y + z * z);
		public static Vector3 operator + (Vector3 a, Vector3 b) => new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator - (Vector3 a, Vector3 b) => new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator * (Vector3 a, float d) => new Vector3 (a.x * d, a.y * d, a.z * d);
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
	}

	public struct Vector2 {
		public float x, y;
		public Vector2 (float x, float y) { this.x = x; this.y = y; }
	}

	public struct Quaternion {
		internal Vector3 euler;
		public static Quaternion identity => new Quaternion ();
		public static Quaternion Euler (float x, float y, float z) => new Quaternion { euler = new Vector3 (x, y, z) };
	}

	public struct Color {
		public float r, g, b, a;
		public Color (float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
	}

	public static class Mathf {
		public static float Repeat (float t, float length) => t - MathF.Floor (t / length) * length;
		public static float Lerp (float a, float b, float t) => a + (b - a) * Math.Clamp (t, 0, 1);
		public static float Min (float a, float b) => Math.Min (a, b);
		public static float Max (float a, float b) => Math.Max (a, b);
	}

	public static class Random {
		static readonly System.Random random = new System.Random ();
		public static int Range (int min, int max) => random.Next (min, max);
	}

	public static class Time {
		public static float timeScale = 1;
		/// <summary>
		/// Every callback gets a fixed 0.02 s per step, while Unity's deltaTime in Update is the
		/// measured frame time.
		/// </summary>
		public static float deltaTime => 0.02f * timeScale;
	}

	public enum KeyCode { Escape }

	public static class Input {
		// Set by the host for one frame.
		public static bool held, back;
		/// <summary>
		/// The button argument is ignored, as is the key in GetKeyUp.
		/// </summary>
		public static bool GetMouseButton (int button) => held;
		public static bool GetKeyUp (KeyCode key) => back;
	}

	public static class Application {
		public static bool quit;
		public static void OpenURL (string url) => Console.WriteLine ("Open URL: " + url);
		public static void Quit () { quit = true; Console.WriteLine ("Application quit"); }
	}

	public static class Debug {
		public static void Log (object message) => Console.WriteLine (message);
	}

	public static class PlayerPrefs {
		/// <summary>
		/// Prefs are kept only in memory, unlike Unity, which saves them to disk.
		/// </summary>
		static readonly Dictionary<string, int> prefs = new Dictionary<string, int> ();
		public static int GetInt (string key) => prefs.GetValueOrDefault (key);
		public static void SetInt (string key, int value) => prefs[key] = value;
		public static bool HasKey (string key) => prefs.ContainsKey (key);
		public static void DeleteAll () => prefs.Clear ();
	}

	public class Rigidbody : Component {
		public Vector3 velocity;
	}

	public class Collider : Component {
		public bool isTrigger;
		public float radius = 0.5f;
	}

	public class Collision {
		public Collider collider;
	}

	public class Material : Object {
		public Vector2 mainTextureOffset;
		public void SetTextureOffset (string property, Vector2 offset) => mainTextureOffset = offset;
	}

	public class MeshRenderer : Component {
		public Material material;
	}

	public class Sprite : Object { }
	public class AudioClip : Object { }

	public class SpriteRenderer : Component {
		public Color color = new Color (1, 1, 1, 1);
	}

	public class AudioSource : Behaviour {
		public float pitch = 1;
		public void PlayOneShot (AudioClip clip) {
			if (enabled)
				Console.WriteLine ("Sound: " + clip.name);
		}
	}

	// The frame loop that the host drives; not part of Unity's surface.
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject> ();
		internal static List<Component> pending = new List<Component> ();
		internal static List<Object> doomed = new List<Object> ();
		internal static List<(MonoBehaviour target, string method, float at)> invokes = new List<(MonoBehaviour, string, float)> ();
		internal static HashSet<(Collider, Collider)> contacts = new HashSet<(Collider, Collider)> ();
		internal static float time;

		internal static IEnumerable<GameObject> Live () => objects.Where (g => !g.Dead && g.activeInHierarchy);

		internal static void Clear () {
			objects.ForEach (g => g.destroyed = true);
			objects.Clear ();
			pending.Clear ();
			doomed.Clear ();
			invokes.Clear ();
			contacts.Clear ();
		}

		static void Call (Component c, string message, params object[] args) {
			if (c is MonoBehaviour b && b)
				b.GetType ().GetMethod (message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke (b, args);
		}

		static void Send (string message) {
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ())
				if (b.enabled && b.awoken)
					Call (b, message);
		}

		static void SendTo (GameObject g, string message, object arg) {
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour> ().Where (b => b.enabled).ToArray ())
				Call (b, message, arg);
		}

		public static void Frame () {
			for (int i = 0; i < pending.Count; i++) {
				Component c = pending[i];
				if (!c || c.gameObject.activeInHierarchy) {
					pending.RemoveAt (i--);
					c.awoken = true;
					Call (c, "Awake");
				}
			}
			foreach (MonoBehaviour b in Object.FindObjectsOfType<MonoBehaviour> ())
				if (b.enabled && b.awoken && !b.started) {
					b.started = true;
					Call (b, "Start");
				}
			Send ("FixedUpdate");
			foreach (Rigidbody r in Object.FindObjectsOfType<Rigidbody> ())
				r.transform.position += r.velocity * Time.deltaTime;
			Collider[] colliders = Object.FindObjectsOfType<Collider> ();
			foreach (Collider a in colliders)
				foreach (Collider b in colliders)
					if (a.gameObject != b.gameObject && (a.transform.position - b.transform.position).magnitude < a.radius + b.radius && !contacts.Contains ((b, a)) && contacts.Add ((a, b))) {
						if (a.isTrigger || b.isTrigger) {
							SendTo (a.gameObject, "OnTriggerEnter", b);
							SendTo (b.gameObject, "OnTriggerEnter", a);
						}
						else {
							SendTo (a.gameObject, "OnCollisionEnter", new Collision { collider = b });
							SendTo (b.gameObject, "OnCollisionEnter", new Collision { collider = a });
						}
					}
			Send ("Update");
			Send ("LateUpdate");
			time += Time.deltaTime;
			foreach (var due in invokes.Where (i => i.at <= time).ToList ()) {
				invokes.Remove (due);
				Call (due.target, due.method);
			}
			doomed.ForEach (o => o.destroyed = true);
			doomed.Clear ();
			objects.RemoveAll (g => g.Dead);
			Input.held = Input.back = false;
		}
	}
}

namespace UnityEngine.UI {
	public class Image : Behaviour {
		public Sprite sprite;
		public float fillAmount = 1;
		public Color color = new Color (1, 1, 1, 1);
	}

	public class Text : Behaviour {
		public string text = "";
	}

	public class Button : Behaviour {
		public bool interactable = true;
	}
}

namespace UnityEngine.SceneManagement {
	public static class SceneManager {
		// The host registers each scene's builder under its index.
		public static Dictionary<int, Action> scenes = new Dictionary<int, Action> ();

		/// <summary>
		/// Unity finishes loading in the next frame; here the old scene is destroyed and the new
		/// one built at once.
		/// </summary>
		public static void LoadScene (int sceneBuildIndex) {
			Engine.Clear ();
			scenes[sceneBuildIndex] ();
		}
	}
}

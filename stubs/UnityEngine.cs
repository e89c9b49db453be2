// Stand-in for the Unity engine (UnityEngine): only the members that the scripts and the host in example/ call.
// Nothing is rendered; objects live in one scene list, and the host runs their frames through SendMessage.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Reflection;

namespace UnityEngine
{
	public class Object {
		public string name;

		// Clones a GameObject with its components and children; references to parts of the original point to the cloned parts.
		public static T Instantiate<T> (T original) where T : Object {
			Dictionary<Object, Object> clones = new Dictionary<Object, Object> ();
			GameObject root = original as GameObject ?? (original as Component).gameObject;
			Collect (root, clones);
			foreach (Object clone in clones.Values) {
				for (Type type = clone.GetType (); type != null; type = type.BaseType) {
					foreach (FieldInfo field in type.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						object value = field.GetValue (clone);
						if (value is Object part && clones.ContainsKey (part)) {
							field.SetValue (clone, clones [part]);
						} else if (value is IList parts) {
							IList copy = (IList)Activator.CreateInstance (parts.GetType ());
							foreach (Object item in parts) {
								copy.Add (clones [item]);
							}
							field.SetValue (clone, copy);
						}
					}
				}
			}
			((GameObject)clones [root]).transform.SetParent (null);
			return (T)clones [original];
		}

		static void Collect (GameObject gameObject, Dictionary<Object, Object> clones) {
			GameObject clone = (GameObject)gameObject.MemberwiseClone ();
			GameObject.scene.Add (clone);
			clones [gameObject] = clone;
			foreach (Component component in gameObject.components) {
				// Components are copied without running Awake, unlike Unity, which runs Awake on
				// the clone's active scripts. The clone also keeps the original's name, where
				// Unity appends "(Clone)".
				clones [component] = (Object)component.MemberwiseClone ();
			}
			foreach (Transform child in gameObject.transform.children) {
				Collect (child.gameObject, clones);
			}
		}

		// The active objects of the scene, as Unity finds them.
		public static T[] FindObjectsOfType<T> () where T : Object {
			return GameObject.scene.Where (g => g.activeInHierarchy).SelectMany (g => g.components.Prepend<Object> (g)).OfType<T> ().ToArray ();
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> scene = new List<GameObject> ();
		internal List<Component> components = new List<Component> ();
		internal static bool constructing;
		bool active = true;

		public Transform transform { get; private set; }

		public bool activeSelf { get { return active; } }

		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject (string name) {
			this.name = name;
			scene.Add (this);
			transform = AddComponent<Transform> ();
		}

		public void SetActive (bool value) {
			// Only sets the flag, unlike Unity, which also runs OnEnable or OnDisable on the
			// object's scripts.
			active = value;
		}

		// Unity refuses parts of its API while a component is being constructed, and runs Awake as soon as the component is added.
		public T AddComponent<T> () where T : Component {
			constructing = true;
			T component = (T)Activator.CreateInstance (typeof(T), true);
			constructing = false;
			component.gameObject = this;
			components.Add (component);
			Call (component, "Awake");
			return component;
		}

		public T GetComponent<T> () {
			return components.OfType<T> ().FirstOrDefault ();
		}

		// Calls the method of that name on each script of the object, as Unity does for Start, Update and button taps.
		public void SendMessage (string methodName) {
			foreach (Component component in components.ToArray ()) {
				Call (component, methodName);
			}
		}

		static void Call (Component component, string methodName) {
			MethodInfo method = component.GetType ().GetMethod (methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
			// A message that no script receives is skipped in silence, unlike Unity, which by
			// default logs an error that the message has no receiver.
			if (method != null) {
				method.Invoke (component, null);
			}
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }

		public Transform transform { get { return gameObject.transform; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T> ();
		}
	}

	public class Behaviour : Component {
	}

	public class MonoBehaviour : Behaviour {
	}

	public class Transform : Component {
		public Vector3 position;
		public Vector3 localScale = new Vector3 (1, 1, 1);
		public Vector3 eulerAngles;
		internal List<Transform> children = new List<Transform> ();

		public Transform parent { get; private set; }

		public int childCount { get { return children.Count; } }

		public void SetParent (Transform newParent) {
			parent?.children.Remove (this);
			parent = newParent;
			parent?.children.Add (this);
		}

		public void SetAsLastSibling () {
			SetParent (parent);
		}

		public int GetSiblingIndex () {
			return parent == null ? 0 : parent.children.IndexOf (this);
		}

		public Transform GetChild (int index) {
			return children [index];
		}

		public Transform FindChild (string childName) {
			return children.Find (c => c.gameObject.name == childName);
		}
	}

	public struct Vector2 {
		public float x;
		public float y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}
	}

	public struct Vector3 {
		public float x;
		public float y;
		public float z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}
	}

	public struct Color {
		public float r;
		public float g;
		public float b;
		public float a;

		public Color (float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color (1, 1, 1, 1); } }
		public static Color green { get { return new Color (0, 1, 0, 1); } }
		public static Color red { get { return new Color (1, 0, 0, 1); } }
	}

	public class Material : Object {
	}

	// Screen units equal world units.
	public class Camera {
		public static Camera main = new Camera ();

		public Vector3 WorldToScreenPoint (Vector3 position) {
			return position;
		}

		public Vector3 ScreenToWorldPoint (Vector3 position) {
			return position;
		}
	}

	public static class Screen {
		/// <summary>
		/// Fixed at 320, unlike Unity, which gives the window's width in pixels.
		/// </summary>
		public static int width { get { return 320; } }
	}

	public static class Mathf {
		public static int Abs (int value) {
			return Math.Abs (value);
		}

		public static float Min (float a, float b) {
			return Math.Min (a, b);
		}

		public static float Max (float a, float b) {
			return Math.Max (a, b);
		}

		public static int Max (int a, int b) {
			return Math.Max (a, b);
		}
	}

	public static class Debug {
		public static void LogWarning (object message) {
			Console.Error.WriteLine (message);
		}
	}

	public enum SystemLanguage {
		Chinese, ChineseSimplified, ChineseTraditional, Danish, Dutch, English, Finnish, French, German,
		Italian, Japanese, Korean, Norwegian, Portuguese, Russian, Spanish, Swedish, Unknown
	}

	public static class Application {
		static Dictionary<string, SystemLanguage> languages = new Dictionary<string, SystemLanguage> {
			{ "zh-Hans", SystemLanguage.ChineseSimplified }, { "zh-Hant", SystemLanguage.ChineseTraditional }, { "zh", SystemLanguage.Chinese },
			{ "da", SystemLanguage.Danish }, { "nl", SystemLanguage.Dutch }, { "en", SystemLanguage.English }, { "fi", SystemLanguage.Finnish },
			{ "fr", SystemLanguage.French }, { "de", SystemLanguage.German }, { "it", SystemLanguage.Italian }, { "ja", SystemLanguage.Japanese },
			{ "ko", SystemLanguage.Korean }, { "nb", SystemLanguage.Norwegian }, { "no", SystemLanguage.Norwegian }, { "pt", SystemLanguage.Portuguese },
			{ "ru", SystemLanguage.Russian }, { "es", SystemLanguage.Spanish }, { "sv", SystemLanguage.Swedish }
		};

		public static string dataPath {
			get {
				if (GameObject.constructing) {
					throw new InvalidOperationException ("dataPath can't be read in a component's constructor; read it in Awake or Start");
				}
				// Gives the working directory, where Unity gives the project's Assets folder in
				// the editor or the game's data folder in a player.
				return Environment.CurrentDirectory;
			}
		}

		// The language of the current UI culture or of the nearest culture it descends from.
		public static SystemLanguage systemLanguage {
			get {
				for (CultureInfo culture = CultureInfo.CurrentUICulture; culture.Name != ""; culture = culture.Parent) {
					if (languages.TryGetValue (culture.Name, out SystemLanguage language)) {
						return language;
					}
				}
				return SystemLanguage.Unknown;
			}
		}

		public static void OpenURL (string url) {
			// Prints the URL where Unity hands it to the system to open; the mail test captures
			// the console to read it.
			Console.WriteLine (url);
		}
	}

	public class WWW {
		public static string EscapeURL (string s) {
			return WebUtility.UrlEncode (s);
		}
	}
}

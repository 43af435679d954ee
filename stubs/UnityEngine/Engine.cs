// Stand-in for Unity: the scene, the frame loop, level loading, the input state and the box physics
// that the player drives. A frame: Start for behaviours new to it, FixedUpdate, Update, physics,
// OnGUI once, due destroys, then a level asked for with LoadLevel.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine {

	public static class Engine {
		// build settings, and the player's part: it builds the objects of the scene at an index
		public static string[] levels = new string[0];
		public static Action<int> buildLevel;
		public static TextWriter log = Console.Out;

		// input for the next frame
		public static Vector2? tapPosition;
		public static KeyCode? keyPressed;
		public static Vector3 tilt;

		// what the last frame's OnGUI drew
		public static List<KeyValuePair<string, Rect>> buttons = new List<KeyValuePair<string, Rect>>();
		public static List<Texture> textures = new List<Texture>();
		internal static List<KeyValuePair<string, Rect>> buttonsDrawn = new List<KeyValuePair<string, Rect>>();
		internal static List<Texture> texturesDrawn = new List<Texture>();

		internal static int level = -1;
		internal static int levelAsked = -1;
		private static float time;
		private static List<GameObject> scene = new List<GameObject>();
		private static Dictionary<GameObject, float> destroys = new Dictionary<GameObject, float>();
		private static List<(Collider, Collider)> touching = new List<(Collider, Collider)>();
		private static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static void add (GameObject root) {
			scene.Add(root);
		}

		// live scene objects with their children; prefabs are templates outside the scene
		public static List<GameObject> all () {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject root in scene) {
				collect(root, found);
			}
			return found;
		}

		private static void collect (GameObject o, List<GameObject> found) {
			found.Add(o);
			foreach (Transform child in o.transform) {
				collect(child.gameObject, found);
			}
		}

		// the old scene's objects go, timeSinceLevelLoad restarts, the player builds the new scene and it wakes
		public static void loadLevel (int index) {
			foreach (GameObject o in all()) {
				o.destroyed = true;
			}
			scene.Clear();
			destroys.Clear();
			touching.Clear();
			level = index;
			Time.timeSinceLevelLoad = 0;
			buildLevel(index);
			foreach (GameObject o in all()) {
				send(o, "Awake", null);
			}
		}

		public static void frame () {
			List<GameObject> objects = all();
			foreach (GameObject o in objects) {
				foreach (Component c in o.components.ToArray()) {
					if (c is Behaviour && !((Behaviour)c).started) {
						((Behaviour)c).started = true;
						call(c, "Start", null);
					}
				}
			}
			sendAll(objects, "FixedUpdate", null);
			sendAll(objects, "Update", null);
			physics();
			GUI.color = Color.white;
			buttonsDrawn.Clear();
			texturesDrawn.Clear();
			sendAll(all(), "OnGUI", null);
			buttons = new List<KeyValuePair<string, Rect>>(buttonsDrawn);
			textures = new List<Texture>(texturesDrawn);
			tapPosition = null;
			keyPressed = null;

			foreach (KeyValuePair<GameObject, float> due in new List<KeyValuePair<GameObject, float>>(destroys)) {
				if (due.Value <= time) {
					destroys.Remove(due.Key);
					remove(due.Key);
				}
			}
			time += Time.frame;
			Time.timeSinceLevelLoad += Time.frame;

			if (levelAsked >= 0) {
				int index = levelAsked;
				levelAsked = -1;
				loadLevel(index);
			}
		}

		// leaving the app
		public static void pause () {
			sendAll(all(), "OnApplicationPause", true);
		}

		internal static void destroy (GameObject o, float delay) {
			float due = time + delay;
			if (!destroys.ContainsKey(o) || destroys[o] > due) {
				destroys[o] = due;
			}
		}

		private static void remove (GameObject o) {
			scene.Remove(o);
			Transform parent = o.transform.parent;
			if (parent != null) {
				parent.children.Remove(o.transform);
			}
			List<GameObject> gone = new List<GameObject>();
			collect(o, gone);
			foreach (GameObject g in gone) {
				g.destroyed = true;
			}
		}

		private static void sendAll (List<GameObject> objects, string methodName, object value) {
			foreach (GameObject o in objects) {
				if (!o.destroyed) {
					send(o, methodName, value);
				}
			}
		}

		// calls the named method, private too, on each of the object's behaviours that has it
		internal static void send (GameObject o, string methodName, object value) {
			foreach (Component c in o.components.ToArray()) {
				if (c is MonoBehaviour) {
					call(c, methodName, value);
				}
			}
		}

		private static void call (Component c, string methodName, object value) {
			(Type, string) key = (c.GetType(), methodName);
			if (!methods.ContainsKey(key)) {
				methods[key] = key.Item1.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			}
			MethodInfo method = methods[key];
			if (method != null) {
				try {
					method.Invoke(c, method.GetParameters().Length == 0 ? null : new object[] { value });
				} catch (TargetInvocationException e) {
					System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
			}
		}

		// an enabled collider is a box around its object's position on x and z
		private static void physics () {
			List<Collider> colliders = new List<Collider>();
			foreach (GameObject o in scene) {
				if (o.collider != null && o.collider.enabled) {
					colliders.Add(o.collider);
				}
			}
			List<(Collider, Collider)> now = new List<(Collider, Collider)>();
			for (int i = 0; i < colliders.Count; i++) {
				for (int j = i + 1; j < colliders.Count; j++) {
					Collider a = colliders[i], b = colliders[j];
					if (!a.enabled || !b.enabled || a.gameObject.destroyed || b.gameObject.destroyed || !overlap(a, b)) {
						continue;
					}
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger) {
						separate(a, b);
					}
					now.Add((a, b));
					if (!touching.Contains((a, b))) {
						send(a.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? b : new Collision(b.gameObject));
						send(b.gameObject, trigger ? "OnTriggerEnter" : "OnCollisionEnter", trigger ? a : new Collision(a.gameObject));
					} else if (!trigger) {
						send(a.gameObject, "OnCollisionStay", new Collision(b.gameObject));
						send(b.gameObject, "OnCollisionStay", new Collision(a.gameObject));
					}
				}
			}
			foreach ((Collider a, Collider b) in touching) {
				if (!now.Contains((a, b)) && a.enabled && b.enabled && !a.gameObject.destroyed && !b.gameObject.destroyed && (a.isTrigger || b.isTrigger)) {
					send(a.gameObject, "OnTriggerExit", b);
					send(b.gameObject, "OnTriggerExit", a);
				}
			}
			touching = now;
		}

		// a moving box that overlaps a static one is pushed out along the shorter way
		private static void separate (Collider a, Collider b) {
			bool aMoves = a.GetComponent(typeof(Rigidbody)) != null;
			if (aMoves == (b.GetComponent(typeof(Rigidbody)) != null)) {
				return;
			}
			Transform m = (aMoves ? a : b).transform, w = (aMoves ? b : a).transform;
			Vector2 d = depth(a, b);
			Vector3 p = m.position;
			if (d.x < d.y) {
				p.x += Math.Sign(p.x - w.position.x) * d.x;
			} else {
				p.z += Math.Sign(p.z - w.position.z) * d.y;
			}
			m.position = p;
		}

		private static bool overlap (Collider a, Collider b) {
			Vector2 d = depth(a, b);
			return d.x > 0 && d.y > 0;
		}

		// how far two boxes reach into each other on x and on z
		private static Vector2 depth (Collider a, Collider b) {
			Transform ta = a.transform, tb = b.transform;
			return new Vector2((ta.localScale.x * a.size.x + tb.localScale.x * b.size.x) / 2 - Math.Abs(ta.position.x - tb.position.x),
				(ta.localScale.z * a.size.z + tb.localScale.z * b.size.z) / 2 - Math.Abs(ta.position.z - tb.position.z));
		}
	}
}

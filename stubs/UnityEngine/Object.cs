// Stand-in for Unity: the object model (Object, GameObject, Component, Behaviour, MonoBehaviour, Transform),
// only the members that the game's scripts call, plus what the player needs to build a scene.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {

	public class Object {
		public virtual string name { get; set; }
		internal bool destroyed;

		// a destroyed object counts as null, as in Unity
		public static implicit operator bool (Object o) {
			return !ReferenceEquals(o, null) && !o.destroyed;
		}

		public static bool operator == (Object x, Object y) {
			return ReferenceEquals(x, y) || (!x && !y);
		}

		public static bool operator != (Object x, Object y) {
			return !(x == y);
		}

		public override bool Equals (object o) {
			return ReferenceEquals(this, o);
		}

		public override int GetHashCode () {
			return base.GetHashCode();
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			// The cast throws for a Component original, whereas Unity clones the component's
			// GameObject and returns the component.
			GameObject copy = ((GameObject)original).copy();
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.add(copy);
			Engine.send(copy, "Awake", null);
			return copy;
		}

		public static void Destroy (Object obj) {
			Destroy(obj, 0f);
		}

		public static void Destroy (Object obj, float t) {
			// A component passed in here destroys its whole GameObject, whereas Unity removes only
			// that component.
			Engine.destroy(obj as GameObject ?? ((Component)obj).gameObject, t);
		}

		public static void DestroyObject (Object obj) {
			Destroy(obj);
		}

		public static Object FindObjectOfType (Type type) {
			foreach (GameObject o in Engine.all()) {
				Component c = o.GetComponent(type);
				if (c != null) {
					return c;
				}
			}
			return null;
		}
	}

	public sealed class GameObject : Object {
		public string tag = "Untagged";
		public Transform transform;
		internal List<Component> components = new List<Component>();

		public GameObject (string name) {
			this.name = name;
			transform = AddComponent<Transform>();
		}

		public GameObject gameObject { get { return this; } }
		public Collider collider { get { return GetComponent(typeof(Collider)) as Collider; } }
		public Renderer renderer { get { return GetComponent(typeof(Renderer)) as Renderer; } }
		public ParticleEmitter particleEmitter { get { return GetComponent(typeof(ParticleEmitter)) as ParticleEmitter; } }

		public T AddComponent<T> () where T : Component {
			return (T)AddComponent(typeof(T));
		}

		// the player wakes a scene's behaviours once it has set their fields
		public Component AddComponent (Type type) {
			// No Awake is sent here, whereas Unity runs Awake inside AddComponent.
			Component c = (Component)Activator.CreateInstance(type);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component GetComponent (Type type) {
			return components.Find(c => type.IsInstanceOfType(c));
		}

		public void SendMessage (string methodName, object value) {
			Engine.send(this, methodName, value);
		}

		public static GameObject Find (string name) {
			foreach (GameObject o in Engine.all()) {
				if (o.name == name) {
					return o;
				}
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag (string tag) {
			GameObject[] found = FindGameObjectsWithTag(tag);
			return found.Length > 0 ? found[0] : null;
		}

		public static GameObject[] FindGameObjectsWithTag (string tag) {
			List<GameObject> found = new List<GameObject>();
			foreach (GameObject o in Engine.all()) {
				if (o.tag == tag) {
					found.Add(o);
				}
			}
			return found.ToArray();
		}

		internal GameObject copy () {
			GameObject copy = (GameObject)MemberwiseClone();
			copy.components = new List<Component>();
			foreach (Component c in components) {
				Component cc = c.copy();
				cc.gameObject = copy;
				copy.components.Add(cc);
				if (cc is Transform) {
					copy.transform = (Transform)cc;
				}
			}
			copy.transform.children = new List<Transform>();
			foreach (Transform child in transform) {
				child.gameObject.copy().transform.parent = copy.transform;
			}
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject;

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public Transform transform { get { return gameObject.transform; } }
		public Collider collider { get { return gameObject.collider; } }
		public Renderer renderer { get { return gameObject.renderer; } }
		public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }

		public Component GetComponent (Type type) {
			return gameObject.GetComponent(type);
		}

		internal virtual Component copy () {
			return (Component)MemberwiseClone();
		}
	}

	public class Behaviour : Component {
		internal bool started;
	}

	public class MonoBehaviour : Behaviour {
	}

	public class Transform : Component, IEnumerable {
		// the scenes here have no nested movement: a position is the same in the world and in the parent
		public Vector3 position;
		public Vector3 localScale = new Vector3(1, 1, 1);
		public Quaternion rotation;
		internal List<Transform> children = new List<Transform>();
		private Transform parentTransform;

		public Vector3 localPosition { get { return position; } set { position = value; } }
		public Quaternion localRotation { get { return rotation; } set { rotation = value; } }

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform = value;
				// The old parent keeps this child in its list, and a null value throws. Unity
				// detaches from the old parent and accepts null.
				value.children.Add(this);
			}
		}

		public IEnumerator GetEnumerator () {
			return children.GetEnumerator();
		}
	}
}
